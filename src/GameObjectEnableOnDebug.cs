using UnityEngine;
using UnityEngine.Events;

public class GameObjectEnableOnDebug : MonoBehaviour
{
    private void Start()
    {
        SetActive(DebugEnabler.DebugMode);
    }

    private void OnEnable()
    {
        // Kept while hidden, so that turning debug on shows the object again; removed first so a
        // re-enable does not add it twice.
        DebugEnabler.OnDebugChange.RemoveListener(SetActive);
        DebugEnabler.OnDebugChange.AddListener(SetActive);
    }

    private void OnDestroy()
    {
        DebugEnabler.OnDebugChange.RemoveListener(SetActive);
    }

    private void SetActive(bool active) => gameObject.SetActive(active);
}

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
        // Subscribing in OnEnable but unsubscribing only on destroy means an object hidden and
        // re-enabled adds the same listener again.
        DebugEnabler.OnDebugChange.AddListener(SetActive);
    }

    private void OnDestroy()
    {
        DebugEnabler.OnDebugChange.RemoveListener(SetActive);
    }

    private void SetActive(bool active) => gameObject.SetActive(active);
}

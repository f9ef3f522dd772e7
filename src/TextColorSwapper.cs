using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class TextColorSwapper : MonoBehaviour {

    private Color unlockedColor;
    public Color Active;
    public Color Inactive;
    public Color Locked;

    public void Set(bool state) {
        // Remembered so Lock(false) restores the last Set colour. Before any Set, it restores the
        // zero Color, which is transparent black.
        unlockedColor = state ? Active : Inactive;
        GetComponent<TMPro.TextMeshProUGUI>().color = unlockedColor;
    }

    public void Lock(bool locked) {
        GetComponent<TMPro.TextMeshProUGUI>().color = locked ? Locked : unlockedColor;
    }


}

/*
 * On each FreezeScreenEvent, sets the Animator's Freeze flag and lets the Image catch raycasts
 * only while frozen, blocking input beneath it.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPLoadingPanel : MonoBehaviour {

    Animator anim;
    Image image;

    void Awake()
    {
        anim = GetComponent<Animator>();
        image = GetComponent<Image>();

        EventManager.Instance.AddListener<FreezeScreenEvent>(OnFreezeScreen);
    }

    void OnFreezeScreen(FreezeScreenEvent e)
    {
        FreezeScreen(e.FreezeScreen);
    }

    public void FreezeScreen(bool freezeScreen)
    {
        anim.SetBool("Freeze", freezeScreen);
        image.raycastTarget = freezeScreen;
    }
}

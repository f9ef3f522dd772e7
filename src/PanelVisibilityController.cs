/*
 * Hides or shows UI panels by setting the Animator's Hide bool when HideUIPanelsEvent or
 * ShowUIPanelsEvent arrives; the animator on the same object plays the transition.
 */
using UnityEngine;

public class PanelVisibilityController : MonoBehaviour
{
    private Animator anim;

    private void Awake()
    {

        anim = GetComponent<Animator>();
        Singleton<EventManager>.Instance.AddListener<HideUIPanelsEvent>(OnHideUIPanels);
        Singleton<EventManager>.Instance.AddListener<ShowUIPanelsEvent>(OnShowUIPanels);
    }

    private void OnHideUIPanels(HideUIPanelsEvent e) {
        anim.SetBool("Hide", true);
    }

    private void OnShowUIPanels(ShowUIPanelsEvent e)
    {
        anim.SetBool("Hide", false);
    }
}

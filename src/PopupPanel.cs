/*
 * Base popup that opens and closes by setting the animator's OneWay bool and registers ClosePanel
 * as the global back-press handler while it is open. NextPage and NextNextPage fire page triggers.
 * NextPage stores the WinPanel that CloseShardPanel later closes, so CloseShardPanel needs
 * NextPage to have been called first.
 */
using UnityEngine;

public class PopupPanel : MonoBehaviour
{
    protected static readonly string OpenAnimatorTriggerName = "Open";
    protected static readonly string CloseAnimatorTriggerName = "Close";

    private Animator animator;
    private WinPanel winPanel;

    /// <summary>
    /// The Animator is fetched from this object on first use and cached for later calls.
    /// </summary>
    protected Animator Animator
    {
        get
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public virtual void OpenPanel()
    {
        Animator.SetBool("OneWay", true);
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = ClosePanel;
    }

    public virtual void NextPage(WinPanel winPanel)
    {
        this.winPanel = winPanel;
        Animator.SetTrigger("NextPage");
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = ClosePanel;
    }

    public virtual void NextNextPage()
    {
        Animator.SetTrigger("NextNextPage");
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = ClosePanel;
    }

    public virtual void CloseShardPanel()
    {
        winPanel.GetComponent<Animator>().SetBool("OneWay", false);
        // Clears the back handler but leaves this panel's own animator untouched.
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = null;
    }

    public virtual void ClosePanel()
    {
        Animator.SetBool("OneWay", false);
        Singleton<GlobalController>.Instance.OverrideOnBackPressed = null;
    }
}

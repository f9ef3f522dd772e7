/*
 * Shows one level entry in the level-select panel, where the started, completed, unlocked, hard
 * and ribbon states are set separately and drive the label, star, lock overlays and click handler.
 * The hard flag must be set before SetUnlocked and SetCompleted, because both read it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour {
    public Button button;
    public Image background;
    public TextMeshProUGUI text;
    public Image star;
    public ImageSpriteSwapper starBackground;
    public Image blocked;
	public TextMeshProUGUI Ribbon;
	public ImageSpriteSwapper RibbonSpriteSwapper;
	public bool completed = false;
    public bool started = false;
    private bool hard = false;

    public void SetOnClick(UnityEngine.Events.UnityAction onClick)
    {
        // Clearing first makes each call replace the handler rather than add to it.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(onClick.Invoke);
    }

    /// <summary>
    /// When started is true, crozzle must be non-null because its topic becomes the label. A click
    /// stores the id, takes one off StarAmount if the level is already completed, and loads that
    /// board.
    /// </summary>
    public void SetStarted(bool started, LevelID id = null, CrozzleBoard crozzle = null)
    {
        this.started = started;
        if (started)
        {
            text.text = crozzle.topic.ToUpper();
            SetOnClick(() =>
            {
                CrossSceneDataReceiver.LevelID = id;
                if(completed){CrossSceneDataReceiver.StarAmount--;}
                Singleton<GlobalController>.Instance.LoadGame(crozzle);
            });
        }
        else
        {
            // A level that is not started shows the localized PLAY label in an enlarged text box.
            text.text = I2.Loc.LocalizationManager.GetTermTranslation("PLAY");
            RectTransform rt = text.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(932,128);
            text.fontSize = 100;
        }
    }
    
	public void SetCompleted(bool completed)
	{
        this.completed = completed;
        if (completed)
        {
            star.color = new Color(1, 1, 1, 1);
            // Completed entries use the Inactive sprite and colour, and open ones use the Active
            // set.
            GetComponent<ImageSpriteSwapper>().Set(false);
            text.GetComponent<TextColorSwapper>().Set(false);
        }
        else
        {
            star.color = new Color(1, 1, 1, 0);
            text.GetComponent<TextColorSwapper>().Set(true);
            GetComponent<ImageSpriteSwapper>().Set(true);
        }
        // On hard levels the star background stays locked until the level is completed.
        if (hard)
        {
            starBackground.Lock(!completed && hard);
        }
    }

    public void SetUnlocked(bool unlocked)
    {
        GetComponent<ImageSpriteSwapper>().Lock(!unlocked);
        starBackground.Lock(!unlocked);
        if (unlocked)
        {
            blocked.gameObject.SetActive(false);
            text.gameObject.SetActive(true);
            button.interactable = true;
        }
        else
        {
            blocked.gameObject.SetActive(true);
            text.gameObject.SetActive(false);
            button.interactable = false;
        }

        // The star background's base sprite always follows the hard flag.
        starBackground.Set(hard);
    }

    public void SetHard(bool isHard)
    {
        hard = isHard;
    }
        
    public bool GetHard()
    {
        return hard;
    }

    public void SetRibbon(int level)
    {
        // The # in the translated text becomes the level. For example, 5 shows the ribbon with the
        // Active sprite and colour, 3 shows it in the Inactive style, and 0, 1 and 9999 hide it.
        Ribbon.text = I2.Loc.LocalizationManager.GetTermTranslation("DIFFICULTY").Replace("#", level.ToString());
        RibbonSpriteSwapper.Set(level > 4);
        Ribbon.GetComponent<TextColorSwapper>().Set(level > 4);
        RibbonSpriteSwapper.gameObject.SetActive(level > 1 && level != 9999);
    }
}

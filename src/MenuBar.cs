/*
 * Drop-down menu bar whose toggle button flips the button animator's Active bool and opens or
 * closes the bar. The Music and Sound buttons toggle the matching settings, and their icons follow
 * setting changes through subscriptions: opaque when on, half transparent when off. Option and
 * Exit are optional; Exit goes back in the Game scene and exits the app elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;

public class MenuBar : MonoBehaviour
{
	/// <summary>
	/// Picks which trigger ToggleBar fires; it is flipped together with the animator's Active bool.
	/// </summary>
	private bool open = false;

	private bool backRequested;

	[Header("Animators")]
	public Animator ButtonAnimator;
	public Animator BarAnimator;

	[Header("Buttons")]
	public Button Menu;
	[Space]
	public Button Sound;
	public Button Music;
	public Button Option;
	public Button Exit;
	
	[Header("Panels")]
	public OptionsController OptionsPanel;

	void Start()
	{
		// The icons take the current settings first, and later changes come through the
		// subscriptions below.
		ToggleButton(Music, Settings.GetBoolSettings("Music"));
		ToggleButton(Sound, Settings.GetBoolSettings("Sound"));

		Settings.SubscribeOnChange("Music", state => {
			ToggleButton(Music, state);
		});
		Settings.SubscribeOnChange("Sound", state => {
			ToggleButton(Sound, state);
		});

		Menu.onClick.AddListener(ToggleAnimationState);

		if (Option != null)
		{
			Option.onClick.AddListener(OptionsClick);
		}
		Music.onClick.AddListener(MusicClick);
		Sound.onClick.AddListener(SoundClick);
		if (Exit != null)
		{
			Exit.onClick.AddListener(ExitClick);
		}
	}

	public void ToggleAnimationState()
	{
		ButtonAnimator.SetBool("Active", !ButtonAnimator.GetBool("Active"));

		open = !open;
		ToggleBar(open);
	}

	public void ToggleBar(bool state)
	{
		if (state)
		{
			BarAnimator.SetTrigger("ToggleOpen");
		}
		else
		{
			BarAnimator.SetTrigger("ToggleClose");
		}
	}

	public void ToggleButton(Button button, bool state)
	{
		if (button == null)
		{
			return;
		}

		// Only the first child's Image is tinted, so each button needs a child at index 0 that has
		// an Image.
		button.transform.GetChild(0).GetComponent<Image>().color = state ? Color.white : new Color(1f, 1f, 1f, 0.5f);
	}

	public void OptionsClick()
	{
		OptionsPanel.OpenPanel();
	}

	public void MusicClick()
	{
		Settings.ToggleSettings("Music");
	}

	public void SoundClick()
	{
		Settings.ToggleSettings("Sound");
	}

	public void ExitClick()
	{
		if (SceneManager.GetActiveScene().name == SceneName.Game)
		{
			Singleton<GlobalController>.Instance.OnBackPressed();
		}
		else
		{
			Singleton<GlobalController>.Instance.Exit();
		}
	}
}

/*
 * Options popup that applies music, sound and language changes at once and takes a snapshot of the
 * old values when opened. Close reverts to that snapshot and Apply keeps the changes; both then
 * close the panel, and listener order makes the revert or apply run before the close. The toggles
 * write settings on each change, and settings subscriptions push changes made elsewhere back to
 * the toggles. Applying a language change while on the Map scene reloads the map.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using I2.Loc;
using UnityEngine.SceneManagement;

public class OptionsController : PopupPanel
{
	[Header("Buttons")]
    public Button Apply;
	public Button Close;

	[Header("Audio")]
	public Toggle Music;
	public Toggle Sound;

	[Header("Language")]
	public TextMeshProUGUI LangText;
	public TextMeshProUGUI LangTextFlat;

	bool rememberLanguage = false;
	bool OldMusicState;
	bool OldSoundState;
	int OldLangIndex;

	public void Start()
	{
		Music.isOn = Settings.GetBoolSettings("Music");
		Sound.isOn = Settings.GetBoolSettings("Sound");

		Settings.SubscribeOnChange("Music", state => {
			// Setting isOn to a new value fires onValueChanged, so this calls SetToggle with the
			// state just received.
			Music.isOn = state;
		});
		Settings.SubscribeOnChange("Sound", state => {
			Sound.isOn = state;
		});

		LangText.text = LocalizationManager.CurrentLanguage.ToUpper();
		LangTextFlat.text = LangText.text;

		Close.onClick.AddListener(RevertChanges);
		Close.onClick.AddListener(ClosePanel);
		Apply.onClick.AddListener(ApplyChanges);
		Apply.onClick.AddListener(ClosePanel);

		Music.onValueChanged.AddListener(MusicToggle);
		Sound.onValueChanged.AddListener(SoundToggle);
	}

	public override void OpenPanel()
	{
		// Records whether a language was saved in prefs before opening, so a revert can clear a
		// language saved only during this visit.
		if (PlayerPrefs.GetString("I2 Language").Length > 0)
		{
			rememberLanguage = true;
		}
		else
		{
			rememberLanguage = false;
		}

		base.OpenPanel();

		// This snapshot is what RevertChanges restores and what ApplyChanges compares the language
		// against.
		OldSoundState = Settings.GetBoolSettings("Sound");
		OldMusicState = Settings.GetBoolSettings("Music");
		OldLangIndex = Settings.GetCurrentLangIndex();
	}

	public void ApplyChanges()
	{
		if (SceneManager.GetActiveScene().name == SceneName.Map && Settings.GetCurrentLangIndex() != OldLangIndex)
		{
			Singleton<GlobalController>.Instance.LoadMap();
			AnalyticsController.LogEventChangedLocale(Settings.GetLangOnIndex(OldLangIndex), Settings.GetCurrentLang());
		}

		// Analytics logs the toggles' final states whether or not they changed.
		string music = Music.isOn ? AnalyticsController.OptionsToggle.ENABLE : AnalyticsController.OptionsToggle.DISABLE;
		string sound = Sound.isOn ? AnalyticsController.OptionsToggle.ENABLE : AnalyticsController.OptionsToggle.DISABLE;
		AnalyticsController.LogEventMenu(music, sound);
	}

	public void SoundToggle(bool state)
	{
		Settings.SetToggle("Sound", state);
	}

	public void MusicToggle(bool state)
	{
		Settings.SetToggle("Music", state);
	}

	public void NextLang()
	{
		LangText.text = Settings.NextLang().ToUpper();
		LangTextFlat.text = LangText.text;
	}

	public void PrevLang()
	{
		LangText.text = Settings.PrevLang().ToUpper();
		LangTextFlat.text = LangText.text;
	}

	public void RevertChanges()
	{
		Settings.SetToggle("Sound", OldSoundState);
		Settings.SetToggle("Music", OldMusicState);
		Settings.SetLangOnIndex(OldLangIndex);
		LangText.text = Settings.GetCurrentLang().ToUpper();
		LangTextFlat.text = LangText.text;

		if (!rememberLanguage)
		{
			// Empties the saved language so that, as before opening, no language choice stays
			// stored.
			PlayerPrefs.SetString("I2 Language", string.Empty);
		}
	}
}

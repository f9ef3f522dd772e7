/*
 * Central audio singleton with one AudioSource for music, one for one-shot sounds, and an
 * AudioMixer whose exposed "SoundVolume" and "MusicVolume" parameters serve as mute switches.
 * Start applies the stored Settings flags and then subscribes to their changes, so toggling a
 * setting mutes or unmutes its group. The static helpers all reach the scene object through
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : Singleton<AudioController>
{
    /// <summary>
    /// Holds whatever clip the music source had at Start; PlayDefaultMusic switches back to it.
    /// </summary>
    public static AudioClip defaultMusic;
    public AudioMixer GameAudioMixer;

    public AudioSource MusicSource;
    public AudioSource SoundSource;

    private void Start()
    {
        defaultMusic = Instance.MusicSource.clip;
        DontDestroyOnLoad(gameObject);

        ChangeSoundMute(Settings.GetBoolSettings("Sound"));
        ChangeMusicMute(Settings.GetBoolSettings("Music"));

        Settings.SubscribeOnChange("Music", ChangeMusicMute);
        Settings.SubscribeOnChange("Sound", ChangeSoundMute);
    }
    public static void PlaySound(AudioClip audioClip)
    {
        Instance.SoundSource.PlayOneShot(audioClip);
    }

    public static void PlayMusic(AudioClip audioClip)
    {
        Instance.MusicSource.clip = audioClip;
        Instance.MusicSource.Play();
    }

    public static void PlayDefaultMusic()
    {
        PlayMusic(defaultMusic);
    }

    public static void PlayRandomFromSounds(List<AudioClip> audioClips)
    {
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can be picked.
        var index = Random.Range(0, audioClips.Count);
        Instance.SoundSource.PlayOneShot(audioClips[index]);
    }

    /// <summary>
    /// Group names other than "Sound" or "Music" do nothing.
    /// </summary>
    public static void ChangeGroupMute(string groupName, bool enabled)
    {
        if (groupName == "Sound")
        {
            ChangeSoundMute(enabled);
        }
        else if (groupName == "Music")
        {
            ChangeMusicMute(enabled);
        }
    }

    public static void ChangeSoundMute(bool enabled)
    {
        // Enabled maps to 100 percent, which GetVolume turns into 0 dB; disabled maps to 0
        // percent, or -80 dB.
        Instance.GameAudioMixer.SetFloat("SoundVolume",
            Settings.GetVolume(enabled ? 100 : 0));
    }

    public static void ChangeMusicMute(bool enabled)
    {
        Instance.GameAudioMixer.SetFloat("MusicVolume",
            Settings.GetVolume(enabled ? 100 : 0));

        if(enabled)
        {
            // Unmuting restarts the current track from its beginning.
            Instance.MusicSource.time = 0f;
        }
    }

}

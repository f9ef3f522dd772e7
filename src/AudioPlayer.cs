/*
 * Per-object front end that forwards clips to the shared AudioController; PlaySoundOneWay plays
 * only while this object's Animator has its "OneWay" bool set.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    private Animator anim;

    public void Start()
    {
        // The Animator is looked up here, so PlaySoundOneWay depends on Start having run and on an
        // Animator on the same GameObject.
        anim = GetComponent<Animator>();
    }

    public void PlaySound(AudioClip clip)
    {
        AudioController.PlaySound(clip);
    }

    public void PlayMusic(AudioClip clip)
    {
        AudioController.PlayMusic(clip);
    }
    public void PlaySoundOneWay(AudioClip clip)
    {
        if (anim.GetBool("OneWay"))
        {
            PlaySound(clip);
        }
    }

    public void PlayRandomFromSounds(List<AudioClip> clips)
    {
        var index = Random.Range(0, clips.Count);
        AudioController.PlaySound(clips[index]);
    }
}

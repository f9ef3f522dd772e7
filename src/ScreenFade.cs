/*
 * FadeIn and FadeOut each call the optional onComplete right away and do nothing else; a null
 * callback is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFade : MonoBehaviour
{
    void Awake()
    {
    }
    
    public void FadeIn(Action onComplete = null)
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void FadeOut(Action onComplete = null)
    {
        if (onComplete != null)
        {
            onComplete();
        }
    }
}

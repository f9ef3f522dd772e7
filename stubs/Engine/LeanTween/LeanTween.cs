// Stand-in for the LeanTween tweening library: move and colorText tweens advanced every frame by the
// engine's player loop, linear in time; onComplete runs when the time is up.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal Action<float> apply;
    internal Func<bool> alive;
    internal float duration, elapsed;
    internal Action onComplete;
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static bool hooked;

    static LTDescr Add(LTDescr d)
    {
        if (!hooked) { hooked = true; Runtime.FrameHooks += Advance; }
        tweens.Add(d);
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var from = gameObject.transform.position;
        return Add(new LTDescr { duration = time, alive = () => gameObject, apply = t => gameObject.transform.position = from + (to - from) * t });
    }

    public static LTDescr colorText(RectTransform rectTransform, Color to, float time)
    {
        var text = rectTransform.GetComponent<UnityEngine.UI.Text>();
        var from = text.color;
        return Add(new LTDescr { duration = time, alive = () => text, apply = t => text.color = Color.Lerp(from, to, t) });
    }

    static void Advance()
    {
        foreach (var d in tweens.ToArray())
        {
            if (!d.alive()) { tweens.Remove(d); continue; }
            d.elapsed += Time.deltaTime;
            float t = d.duration <= 0 ? 1 : Mathf.Clamp01(d.elapsed / d.duration);
            d.apply(t);
            if (t >= 1) { tweens.Remove(d); d.onComplete?.Invoke(); }
        }
    }

    /// <summary>The engine forgets every tween when a run starts over.</summary>
    public static void Reset() { tweens.Clear(); hooked = false; }
}

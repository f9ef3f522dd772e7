/*
 * Holds a static debug flag that Initialize sets once from the build type; tapping the configured
 * number of times switches it on and notifies OnDebugChange listeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class DebugEnabler : MonoBehaviour
{
    public static bool DebugMode = false;
    public static UnityEvent<bool> OnDebugChange = new BoolEvent();

    public int TapToActivate = 5;

    private static bool initialized;

    public void Tap()
    {
        if (DebugMode)
            return;

        TapToActivate--;
        // Equality check: with 5, the fifth tap enables; later taps stop at the DebugMode guard.
        if (TapToActivate == 0)
        {
            Enable();
        }
    }

    public void Enable()
    {
        DebugMode = true;
        OnDebugChange.Invoke(true);
    }

    public static void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

        DebugMode = Debug.isDebugBuild;
    }
}

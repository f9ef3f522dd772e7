/*
 * Marks the selected level by moving this object onto that level's UI.
 */
using UnityEngine;
using UnityEngine.Events;

public class PointerUI : Singleton<PointerUI>
{
    public LevelUI Current;
    public UnityEvent OnPointerSet;
    public void SetPointer(LevelUI level)
    {
        Current = level;
        transform.position = Current.transform.position;
        // Listeners run after Current and position are set, so they see the new level.
        OnPointerSet.Invoke();
    }
}

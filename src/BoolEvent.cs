/*
 * A concrete, serializable UnityEvent that carries one bool, used for debug-mode change notices.
 */
using UnityEngine.Events;

[System.Serializable]
public class BoolEvent : UnityEvent<bool>
{
}

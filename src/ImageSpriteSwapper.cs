/*
 * Switches its Image between two base sprites, and shows a Locked sprite through overrideSprite so
 * that locking never loses the base choice.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageSpriteSwapper : MonoBehaviour
{
    public Sprite Active;
    public Sprite Inactive;
    public Sprite Locked;
    
    public void Set(bool state)
    {
        GetComponent<Image>().sprite = state ? Active : Inactive;
    }

    public void Lock(bool locked)
    {
        GetComponent<Image>().overrideSprite = locked ? Locked : null;
    }
}

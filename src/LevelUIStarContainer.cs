/*
 * Shows up to three stars, filling each of the first three child sprite renderers with a gold or
 * empty sprite from per-position lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUIStarContainer : MonoBehaviour
{
    public List<Sprite> EmptyStars;
    public List<Sprite> GoldStars;
    public List<SpriteRenderer> Stars = new List<SpriteRenderer>(new SpriteRenderer[3]);

    /// <summary>
    /// In the editor, the first three children fill the slots again, so the object needs at least
    /// three children with SpriteRenderers.
    /// </summary>
    void OnValidate()
    {
        Stars[0] = transform.GetChild(0).GetComponent<SpriteRenderer>();
        Stars[1] = transform.GetChild(1).GetComponent<SpriteRenderer>();
        Stars[2] = transform.GetChild(2).GetComponent<SpriteRenderer>();
    }

    public void DisplayContainer(bool show)
    {
        gameObject.SetActive(show);
    }

    public void SetStarAmount(float stars)
    {
        for (int i = 0; i < Stars.Count; i++)
        {
            // Stars can be fractional; for 1.5, positions 0 and 1 are gold and position 2 is
            // empty.
            if (i < stars)
            {
                Stars[i].sprite = GoldStars[i];
            }
            else
            {
                Stars[i].sprite = EmptyStars[i];
            }
        }
    }
}

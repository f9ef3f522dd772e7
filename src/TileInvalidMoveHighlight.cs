/*
 * When an invalid move involves this tile's group, fires the tile's InvalidMovement animator
 * trigger and flashes its text red, fading back over half a second.
 */
using UnityEngine;

public class TileInvalidMoveHighlight : MonoBehaviour
{
    private Tile tile;
    private Animator animator;

    static readonly string InvalidMoveAnimatorParameterName = "InvalidMovement";

    private void Awake()
    {
        this.tile = GetComponent<Tile>();
        this.animator = GetComponent<Animator>();

        Singleton<EventManager>.Instance.AddListener<InvalidMoveExecutedEvent>(OnInvalidMoveExecuted);
    }


    private void OnInvalidMoveExecuted(InvalidMoveExecutedEvent e)
    {
        // Filters the broadcast event down to this tile's own group.
        if (e.TileGroup == this.tile.TileGroup)
        {
            this.StartHighlight();
        }
    }

    private void StartHighlight()
    {
        this.animator.SetTrigger(InvalidMoveAnimatorParameterName);

        // The colour is read before the tint so that LeanTween fades back to it over 0.5 seconds.
        Color originalColor = this.tile.text.color;
        this.tile.text.color = new Color(104.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f, 1);
        LeanTween.colorText(this.tile.text.GetComponent<RectTransform>(), originalColor, 0.5f);
    }
}

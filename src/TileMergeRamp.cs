/*
 * Plays the merge or final-merge animation on this object after a delay based on the tile's place
 * in its merged group, so the animation ripples diagonally across the group. A new merge restarts
 * any pending delay.
 */
using System.Linq;
using UnityEngine;

public class TileMergeRamp : MonoBehaviour
{
    [SerializeField] private float animationOffset = 0.2f;
    [SerializeField] private float finalAnimationOffset = 0.2f;

    private Tile tile;
    private Animator animator;


    static readonly string MergeAnimatorParameterName = "Merge";
    static readonly string FinalMergeAnimatorParameterName = "FinalMerge";

    private void Awake()
    {
        this.tile = GetComponentInParent<Tile>();
        // The Animator comes from this object, the Tile from this object or a parent.
        this.animator = GetComponent<Animator>();

        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
    }

    private void StartHighlight()
    {
        // Cancels an unfinished delay so that a second merge does not fire the trigger twice.
        StopAllCoroutines();
        StartCoroutine(StartHighlightCoroutine());
    }

    private System.Collections.IEnumerator StartHighlightCoroutine()
    {
        if (Singleton<BoardController>.Instance.TileGroups.Count > 1)
        {
            yield return new WaitForSeconds(
                CalculateAnimationOffset(this.animationOffset));
            this.animator.SetTrigger(MergeAnimatorParameterName);
        }
        else
        {
            yield return new WaitForSeconds(
                CalculateAnimationOffset(this.finalAnimationOffset));
            this.animator.SetTrigger(FinalMergeAnimatorParameterName);
        }
    }

    private float CalculateAnimationOffset(float offset)
    {
        var minX = this.tile.TileGroup.Tiles.Min(groupTile => groupTile.DestinationPosition.x);
        var maxY = this.tile.TileGroup.Tiles.Max(groupTile => groupTile.DestinationPosition.y);

        // For tiles (0,0), (1,0) and (0,1), minX is 0, maxY is 1 and distance is 1. Position y-x
        // then gives a delay of 0 for (0,1), offset/2 for (0,0) and offset for (1,0), so
        // upper-left tiles start first.
        var distance = maxY - minX;
        var position = this.tile.DestinationPosition.y - this.tile.DestinationPosition.x;

        return offset * (distance - position) / 2f;
    }

    private void OnTileGroupMerged(TileGroupMergedEvent e)
    {
        if (e.ResultTileGroup == this.tile.TileGroup)
        {
            this.StartHighlight();
        }
    }
}

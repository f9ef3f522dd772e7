/*
 * When a merge produces this tile's group, fires the Merge animator trigger, or FinalMerge if the
 * board has only one tile group left at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileMergeHighlight : MonoBehaviour
{
    [SerializeField] private List<AudioClip> mergeClips;

    private Tile tile;
    private Animator animator;

    static readonly string MergeAnimatorParameterName = "Merge";
    static readonly string FinalMergeAnimatorParameterName = "FinalMerge";

    private void Awake()
    {
        // Looked up on this object or its parents.
        this.tile = GetComponentInParent<Tile>();
        this.animator = GetComponentInParent<Animator>();

        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
    }

    private void StartHighlight()
    {
        // The count is read when this listener runs, so the choice follows whatever the list holds
        // at that moment.
        if (Singleton<BoardController>.Instance.TileGroups.Count > 1)
        {
            this.animator.SetTrigger(MergeAnimatorParameterName);
        }
        else
        {
            this.animator.SetTrigger(FinalMergeAnimatorParameterName);
        }
    }

    private void OnTileGroupMerged(TileGroupMergedEvent e)
    {
        if (e.ResultTileGroup == this.tile.TileGroup)
        {
            this.StartHighlight();
        }
    }
}

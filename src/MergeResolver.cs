/*
 * When a drag ends, compares each tile of the dropped group with tiles of other groups. A tile
 * that sits on the same side of a tile as in the original layout triggers a merge. A tile next to
 * a tile carrying its original neighbour's letter is reported as a close match. Otherwise
 * TileGroupMovedEvent is raised. A merge tweens one group into line with the other, then reparents
 * its tiles, destroys it and raises TileGroupMergedEvent. Magnet boosters merge a random group
 * with an original neighbour, and the super magnet sets extraMergesOwed so that each merge event
 * chains one more random merge.
 */
using System.Collections.Generic;
using UnityEngine;

public class MergeResolver : MonoBehaviour {
    [SerializeField] List<AudioClip> mergeClips;
    /// <summary>
    /// For example, with 9 groups the super magnet sets 9 / 2 = 4, giving four chained merges after
    /// the first.
    /// </summary>
    int extraMergesOwed;

    /// <summary>
    /// Distance tolerance passed to the current-neighbourhood calculation.
    /// </summary>
    [SerializeField] private float mergeDistance = 0.35f;

    private void Awake() {
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);
        
        Singleton<EventManager>.Instance.AddListener<MagnetUsedEvent>(OnMagnetUsed);
        Singleton<EventManager>.Instance.AddListener<SuperMagnetUsedEvent>(OnSuperMagnetUsed);
        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
    }

    /// <summary>
    /// Range with int arguments excludes the maximum, so the index falls in [0, count). If no
    /// neighbour is found, nothing merges, no merge event follows, and any remaining chain stops.
    /// </summary>
    void MergeRandomTileGroups() {
        var count = Singleton<BoardController>.Instance.TileGroups.Count;
        var index = UnityEngine.Random.Range(0, count);
        var tileGroup = Singleton<BoardController>.Instance.TileGroups[index];
        var otherTileGroup = FindMatchingTileGroup(tileGroup);

        if (otherTileGroup != null) {
            MoveTogetherAndMerge(tileGroup, otherTileGroup);
        }
    }

    private TileGroup FindMatchingTileGroup(TileGroup tileGroup) {
        foreach (var tile in tileGroup.Tiles) {
            foreach (var otherTile in Singleton<BoardController>.Instance.Tiles) {
                var offset = tile.OriginalPosition - otherTile.OriginalPosition;
                // Neighbours are tiles whose original XY positions, with z ignored by the cast,
                // are exactly one unit apart under exact float equality.
                if (tile.TileGroup != otherTile.TileGroup && ((Vector2) offset).magnitude == 1f) {
                    return otherTile.TileGroup;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Stops at the first tile that merges or reports a close match, so the move event, and with it
    /// move-collision handling, fires only for plain drops.
    /// </summary>
    private void Resolve(TileGroup tileGroup) {
        var containsMergeCandidate = false;
        foreach (var tile in Singleton<BoardController>.Instance.Tiles) {
            if (tile.TileGroup == tileGroup && Resolve(tile)) {
                containsMergeCandidate = true;
                break;
            }
        }

        if (!containsMergeCandidate) {
            Singleton<EventManager>.Instance.Invoke(new TileGroupMovedEvent(tileGroup));
        }
    }

    private bool Resolve(Tile tile) {
        foreach (var otherTile in Singleton<BoardController>.Instance.Tiles) {
            if (tile.TileGroup != otherTile.TileGroup) {
                if (CanMerge(tile, otherTile)) {
                    MoveTogetherAndMerge(tile.TileGroup, otherTile.TileGroup);
                    return true;
                }

                // Both orders are checked so that either tile's original neighbour can produce the
                // match.
                if (IsCloseMatch(tile, otherTile) || IsCloseMatch(otherTile, tile)) {
                    ReportCloseMatch(tile.TileGroup, otherTile.TileGroup);
                    return true;
                }
            }
        }

        return false;
    }

    private bool CanMerge(Tile tile, Tile otherTile) {
        var originalNeighborhood = TileNeighborhood.CalculateOriginalNeighborhood(tile, otherTile);
        var currentNeighborhood = TileNeighborhood.CalculateCurrentNeighborhood(tile, otherTile, mergeDistance);
        // Merges only when the other tile was an original neighbour and lies on that same side
        // now.
        return originalNeighborhood != TileNeighborhood.None && originalNeighborhood == currentNeighborhood;
    }

    private bool IsCloseMatch(Tile tile, Tile otherTile) {
        var currentNeighborhood = TileNeighborhood.CalculateCurrentNeighborhood(tile, otherTile, mergeDistance);
        var originalNeighbor = TileNeighborhood.FindOriginalNeighbor(tile, currentNeighborhood);
        return originalNeighbor != null && originalNeighbor.Letter == otherTile.Letter;
    }

    /// <summary>
    /// The target shifts otherTileGroup's original position by the result group's displacement from
    /// its own original, so both groups share one offset and the tiles line up as in the original
    /// layout. Merge waits until the tween completes.
    /// </summary>
    private void MoveTogetherAndMerge(TileGroup otherTileGroup, TileGroup resultTileGroup) {
        otherTileGroup.DestinationPosition =
            otherTileGroup.OriginalPosition + resultTileGroup.transform.position - resultTileGroup.OriginalPosition;
        otherTileGroup.MoveSmoothly(() => Merge(otherTileGroup, resultTileGroup));
    }

    private void Merge(TileGroup otherTileGroup, TileGroup resultTileGroup) {
        foreach (var otherTile in otherTileGroup.Tiles) {
            otherTile.TileGroup = resultTileGroup;
            otherTile.transform.SetParent(resultTileGroup.transform);
            // Places each tile with the same offset formula, so the position is exact rather than
            // whatever the tween reached.
            otherTile.transform.position = otherTile.OriginalPosition - resultTileGroup.OriginalPosition +
                                           resultTileGroup.transform.position;
        }

        // Removed from the board list first, because Unity's Destroy takes effect only at the end
        // of the frame and merge-event handlers iterate that list.
        Singleton<BoardController>.Instance.TileGroups.Remove(otherTileGroup);

        Destroy(otherTileGroup.gameObject);

        // Raised after reparenting, so handlers such as OnTileGroupMerged and CollisionResolver
        // see the combined group.
        Singleton<EventManager>.Instance.Invoke(new TileGroupMergedEvent(resultTileGroup));

        foreach (var tile in resultTileGroup.Tiles) {
            // Resets any enlarged scale left from drag highlighting on the merged tiles.
            tile.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    private void ReportCloseMatch(TileGroup tileGroup, TileGroup otherTileGroup) {
        Singleton<EventManager>.Instance.Invoke(new CloseMatchReportedEvent(tileGroup));
    }

    private void OnDragFinished(DragFinishedEvent e) {
        Resolve(e.TileGroup);
    }

    private void OnMagnetUsed(MagnetUsedEvent e) {
        // A regular magnet cancels any chain a super magnet left unfinished.
        extraMergesOwed = 0;
        AnalyticsController.LogEventBoosterUsed("magnet");
        MergeRandomTileGroups();
    }

    private void OnSuperMagnetUsed(SuperMagnetUsedEvent e) {
        extraMergesOwed = Singleton<BoardController>.Instance.TileGroups.Count / 2;
        AnalyticsController.LogEventBoosterUsed("supermagnet");
        MergeRandomTileGroups();
    }

    void OnTileGroupMerged(TileGroupMergedEvent e) {
        if (extraMergesOwed != 0) {
            extraMergesOwed--;
            MergeRandomTileGroups();
        }

        AudioController.PlayRandomFromSounds(mergeClips);
    }
}

/*
 * Keeps tile groups from overlapping on the board, driven by events from the shared EventManager
 * and by Update while a drag is active. Overlap is judged between tiles' destination positions,
 * not their transforms, so a group's DestinationPosition can be nudged one step at a time and
 * retested before any visible movement. When the board is ready, each group is pushed in a random
 * direction until it is free. After a merge, the groups the merged group overlaps are pushed away.
 * After a move or a close match, the moved group is pushed away and then pulled back inside the
 * limit radius. During a drag, Update reports overlaps with the dragged group as they start and
 * finish, and enlarges the nearest overlapping tile; CollidingTiles is filled as a side effect of
 * every overlap test.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionResolver : MonoBehaviour {
    /// <summary>
    /// Tiles whose destination positions are closer than this distance count as overlapping.
    /// </summary>
    [SerializeField] private float margin;

    /// <summary>
    /// Set by DragStartedEvent and cleared by DragFinishedEvent; a non-null value switches Update
    /// into drag-tracking mode.
    /// </summary>
    private TileGroup draggedTileGroup;
    /// <summary>
    /// Groups that overlapped the dragged group on the previous frame, compared with the current
    /// overlaps so that each start or finish raises exactly one event.
    /// </summary>
    private List<TileGroup> dragCollisions;

    /// <summary>
    /// Distance a destination is shifted on each iteration of every search loop; a smaller value
    /// places groups more tightly but costs more FindCollisions calls.
    /// </summary>
    [SerializeField] private float step = 1f;
    /// <summary>
    /// Number of evenly spaced directions that ResolveCollision tries; with 8, the angles are 0,
    /// 45, 90 and so on up to 315 degrees.
    /// </summary>
    [SerializeField] private int directionSamplesCount = 8;
    /// <summary>
    /// Every tile's destination must stay within this distance of the world origin, as checked in
    /// IsWithinLimits.
    /// </summary>
    [SerializeField] private float limitRadius = 15f;

    Vector3 normalScale = new Vector3(1f, 1f, 1f);
    Vector3 enlargedScale = new Vector3(1.3f, 1.3f, 1f);
    /// <summary>
    /// Appended to by every AreColliding call, including those made during resolution searches;
    /// only RaiseLowerTiles and the no-drag branch of Update empty it.
    /// </summary>
    private List<Tile> CollidingTiles = new List<Tile>();

    private void Awake() {
        dragCollisions = new List<TileGroup>();

        Singleton<EventManager>.Instance.AddListener<BoardReadyEvent>(OnBoardReady);
        Singleton<EventManager>.Instance.AddListener<TileGroupMergedEvent>(OnTileGroupMerged);
        Singleton<EventManager>.Instance.AddListener<CloseMatchReportedEvent>(OnCloseMatchReported);
        Singleton<EventManager>.Instance.AddListener<TileGroupMovedEvent>(OnTileGroupMoved);
        Singleton<EventManager>.Instance.AddListener<DragStartedEvent>(OnDragStarted);
        Singleton<EventManager>.Instance.AddListener<DragFinishedEvent>(OnDragFinished);
    }

    private void Update() {
        if (draggedTileGroup != null) {
            DetectDragCollisions();
            RaiseLowerTiles();
        } else {
            // With no drag in progress, any remaining overlaps are reported as finished once,
            // leftover tile records are dropped, and every tile is reset to normal scale on each
            // frame.
            ClearDragCollisions();
            if (CollidingTiles.Count > 0) {
                CollidingTiles.Clear();
            }

            foreach (var tileGroup in Singleton<BoardController>.Instance.TileGroups) {
                foreach (var tile in tileGroup.Tiles) {
                    tile.transform.localScale = normalScale;
                }
            }
        }
    }

    /// <summary>
    /// Runs after DetectDragCollisions in the same frame, so CollidingTiles holds this frame's
    /// overlaps plus anything recorded since the last clear.
    /// </summary>
    void RaiseLowerTiles() {
        if (CollidingTiles.Count >= 1) {
            foreach (var tileGroup in Singleton<BoardController>.Instance.TileGroups) {
                foreach (var tile in tileGroup.Tiles) {
                    // AreColliding appends the dragged group's tile after its partner, so the last
                    // entry is normally a dragged tile, and it is left at its current scale here.
                    if (tile.transform.localScale != normalScale && tile != CollidingTiles[CollidingTiles.Count - 1]) {
                        tile.transform.localScale = normalScale;
                    }
                }
            }

            // find which colliding tile is actually magneted
            float closestDistance = float.PositiveInfinity;
            int closestIndex = 0;
            for (int i = 0; i < CollidingTiles.Count; i++) {
                for (int t = 0; t < draggedTileGroup.Tiles.Length; t++) {
                    var distance =
                        (CollidingTiles[i].transform.position - draggedTileGroup.Tiles[t].transform.position)
                        .magnitude;
                    // Entries belonging to the dragged group itself are skipped, so only tiles of
                    // other groups can win; distance here uses transform positions, not
                    // destinations.
                    if (distance < closestDistance && CollidingTiles[i].TileGroup != draggedTileGroup) {
                        closestDistance = distance;
                        closestIndex = i;
                    }
                }
            }

            // get the index with the lowest distance and raise 
            if (closestDistance != float.PositiveInfinity) {
                var closestTile = CollidingTiles[closestIndex];
                // In Unity UI the last sibling is drawn above the others, so the enlarged tile
                // renders on top.
                closestTile.transform.SetAsLastSibling();
                closestTile.transform.localScale = enlargedScale;
            }

            CollidingTiles.Clear();
        } else {
            foreach (var tileGroup in Singleton<BoardController>.Instance.TileGroups) {
                foreach (var tile in tileGroup.Tiles) {
                    tile.transform.localScale = normalScale;
                }
            }
        }
    }

    /// <summary>
    /// Finished overlaps are reported before new ones within a frame, so listeners see groups leave
    /// before others enter.
    /// </summary>
    private void DetectDragCollisions() {
        var currentCollisions = FindCollisions(draggedTileGroup);
        DetectDragCollisionFinished(currentCollisions);
        DetectDragCollisionStarted(currentCollisions);
    }

    private void DetectDragCollisionFinished(List<TileGroup> currentCollisions) {
        // Iterating over a ToArray snapshot lets dragCollisions be modified inside the loop
        // without invalidating the enumerator.
        foreach (var otherTileGroup in dragCollisions.ToArray()) {
            if (!currentCollisions.Contains(otherTileGroup)) {
                dragCollisions.Remove(otherTileGroup);
                Singleton<EventManager>.Instance.Invoke(new DragCollisionFinishedEvent(otherTileGroup));
            }
        }
    }

    private void DetectDragCollisionStarted(List<TileGroup> currentCollisions) {
        foreach (var otherTileGroup in currentCollisions.ToArray()) {
            if (!dragCollisions.Contains(otherTileGroup)) {
                dragCollisions.Add(otherTileGroup);
                Singleton<EventManager>.Instance.Invoke(new DragCollisionStartedEvent(otherTileGroup));
            }
        }
    }

    /// <summary>
    /// The Count check means frames with nothing to report raise no events and skip the clear.
    /// </summary>
    private void ClearDragCollisions() {
        if (dragCollisions.Count > 0) {
            foreach (var otherTileGroup in dragCollisions) {
                Singleton<EventManager>.Instance.Invoke(new DragCollisionFinishedEvent(otherTileGroup));
            }

            dragCollisions.Clear();
        }
    }

    private void ResolveInitialCollisions() {
        foreach (var tileGroup in Singleton<BoardController>.Instance.TileGroups) {
            ResolveInitialCollision(tileGroup);
        }
    }

    /// <summary>
    /// Only the groups the merged group overlaps are moved; the merged group keeps its own
    /// destination.
    /// </summary>
    private void ResolveAfterMergeCollisions(TileGroup tileGroup) {
        var collisions = FindCollisions(tileGroup);

        foreach (var otherTileGroup in collisions) {
            ResolveCollision(otherTileGroup);
        }
    }

    /// <summary>
    /// The moved group itself is pushed off any overlap, and the invalid-move event is raised only
    /// when the caller asks for it. ResolveLimits then runs whether or not there was an overlap.
    /// </summary>
    private void ResolveAfterMoveCollisions(TileGroup tileGroup, bool shouldReportInvalidMove) {
        var collisions = FindCollisions(tileGroup);

        if (collisions.Count > 0) {
            if (shouldReportInvalidMove) {
                Singleton<EventManager>.Instance.Invoke(new InvalidMoveExecutedEvent(tileGroup));
            }

            ResolveCollision(tileGroup);
        }

        ResolveLimits(tileGroup);
    }

    /// <summary>
    /// Called only during board setup. A single random direction from Random.insideUnitCircle, with
    /// z = 0, is kept for the whole search, and the result is applied with no tween.
    /// </summary>
    private void ResolveInitialCollision(TileGroup tileGroup) {
        var randomDirection = (Vector3) Random.insideUnitCircle;
        while (FindCollisions(tileGroup).Count > 0) {
            tileGroup.DestinationPosition += randomDirection * step;
        }

        tileGroup.MoveInstantly();
    }

    /// <summary>
    /// Samples every direction and keeps the free destination nearest the starting one. For
    /// example, with step 1, if stepping up frees the group after 2 steps and stepping right after
    /// 1, the right sample at distance 1 wins. Because the comparison is strict, ties keep the
    /// earlier angle.
    /// </summary>
    private void ResolveCollision(TileGroup tileGroup) {
        var initialDestinationPosition = tileGroup.DestinationPosition;
        var closestDistance = float.MaxValue;
        var closestDestinationPosition = initialDestinationPosition;
        for (var i = 0; i < directionSamplesCount; i++) {
            var angle = 360f / directionSamplesCount * i;
            // Rotating the up vector about the z axis keeps every direction in the XY plane; angle
            // 90 gives (-1, 0, 0).
            Vector3 direction = Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.up;
            var sampleDestinationPosition = SampleInDirection(tileGroup, direction);
            // DestinationPosition is still the initial value here, because SampleInDirection
            // restores it before returning.
            var distance = Vector3.Distance(tileGroup.DestinationPosition, sampleDestinationPosition);
            if (distance < closestDistance) {
                closestDistance = distance;
                closestDestinationPosition = sampleDestinationPosition;
            }
        }

        tileGroup.DestinationPosition = closestDestinationPosition;
        tileGroup.MoveSmoothly();
    }

    /// <summary>
    /// Moves the group toward the origin in steps until it is inside the limit radius or would
    /// collide; on a collision it settles on the last position that was free of overlaps.
    /// </summary>
    private void ResolveLimits(TileGroup tileGroup) {
        var lastFreeDestinationPosition = tileGroup.DestinationPosition;
        // The direction is fixed from the starting destination, so the group moves along one
        // straight line toward the origin.
        var towardOriginDirection = -lastFreeDestinationPosition.normalized;
        while (!IsWithinLimits(tileGroup) && FindCollisions(tileGroup).Count == 0) {
            lastFreeDestinationPosition = tileGroup.DestinationPosition;
            tileGroup.DestinationPosition += towardOriginDirection * step;
        }

        // If the group already overlaps on entry, the loop never runs and
        // lastFreeDestinationPosition equals the current destination, so the group stays where it
        // is.
        if (FindCollisions(tileGroup).Count != 0) {
            tileGroup.DestinationPosition = lastFreeDestinationPosition;
        }
        tileGroup.MoveSmoothly();
    }

    /// <summary>
    /// Steps along the direction until the group is free and returns that destination, then puts
    /// the original destination back so every sample starts from the same point.
    /// </summary>
    private Vector3 SampleInDirection(TileGroup tileGroup, Vector3 direction) {
        var initialDestinationPosition = tileGroup.DestinationPosition;
        while (FindCollisions(tileGroup).Count > 0) {
            tileGroup.DestinationPosition += direction * step;
        }

        var sampleDestinationPosition = tileGroup.DestinationPosition;
        tileGroup.DestinationPosition = initialDestinationPosition;
        return sampleDestinationPosition;
    }

    /// <summary>
    /// A group is excluded only by reference equality, and every call also feeds CollidingTiles
    /// through AreColliding.
    /// </summary>
    private List<TileGroup> FindCollisions(TileGroup tileGroup) {
        var collisions = new List<TileGroup>();
        foreach (var otherTileGroup in Singleton<BoardController>.Instance.TileGroups) {
            if (tileGroup != otherTileGroup) {
                if (AreColliding(tileGroup, otherTileGroup)) {
                    collisions.Add(otherTileGroup);
                }
            }
        }

        return collisions;
    }

    /// <summary>
    /// The first pass records every overlapping pair, the partner tile first and then this group's
    /// tile, even when both tiles share a group. The second pass decides the result and ignores
    /// pairs from the same group.
    /// </summary>
    private bool AreColliding(TileGroup tileGroup, TileGroup otherTileGroup) {
        foreach (var tile in tileGroup.Tiles) {
            foreach (var otherTile in otherTileGroup.Tiles) {
                if (AreColliding(tile, otherTile)) {
                    CollidingTiles.Add(otherTile);
                    CollidingTiles.Add(tile);
                }
            }
        }

        foreach (var tile in tileGroup.Tiles) {
            foreach (var otherTile in otherTileGroup.Tiles) {
                if (tile.TileGroup != otherTile.TileGroup && AreColliding(tile, otherTile)) {
                    return true;
                }
            }
        }

        return false;
    }

    private bool AreColliding(Tile tile, Tile otherTile) {
        var distance = (tile.DestinationPosition - otherTile.DestinationPosition).magnitude;
        // The comparison is strict, so tiles exactly margin apart do not overlap.
        return distance < margin;
    }

    /// <summary>
    /// Returns true only when every tile of the group lies within limitRadius.
    /// </summary>
    private bool IsWithinLimits(TileGroup tileGroup) {
        // A group with no tiles counts as within limits.
        var isWithinLimits = true;
        foreach (var tile in tileGroup.Tiles) {
            if (tile.DestinationPosition.magnitude > limitRadius) {
                isWithinLimits = false;
                break;
            }
        }

        return isWithinLimits;
    }

    private void OnBoardReady(BoardReadyEvent e) {
        ResolveInitialCollisions();
    }

    private void OnTileGroupMerged(TileGroupMergedEvent e) {
        ResolveAfterMergeCollisions(e.ResultTileGroup);
    }

    private void OnCloseMatchReported(CloseMatchReportedEvent e) {
        // A close match resolves like a move but does not report an invalid move.
        ResolveAfterMoveCollisions(e.TileGroup, false);
    }

    private void OnTileGroupMoved(TileGroupMovedEvent e) {
        ResolveAfterMoveCollisions(e.TileGroup, true);
    }

    private void OnDragStarted(DragStartedEvent e) {
        draggedTileGroup = e.TileGroup;
    }

    private void OnDragFinished(DragFinishedEvent e) {
        draggedTileGroup = null;
    }
}

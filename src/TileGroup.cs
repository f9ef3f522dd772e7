/*
 * Moves a group of tiles to DestinationPosition, which callers set first, either instantly or
 * through a LeanTween tween; IsMoving is true while a tween runs.
 */
using System;
using UnityEngine;

public class TileGroup : MonoBehaviour {
    [SerializeField] private float movementDuration = 0.25f;

    /// <summary>
    /// Queried again on every access, so tiles reparented into the group show up immediately.
    /// </summary>
    public Tile[] Tiles => GetComponentsInChildren<Tile>();
    public Vector3 OriginalPosition { get; set; }
    public Vector3 DestinationPosition { get; set; }
    public bool IsMoving { get; private set; }

    public void MoveInstantly() {
        transform.position = DestinationPosition;
    }

    public void MoveSmoothly(Action onComplete = null) {
        IsMoving = true;
        LeanTween.move(gameObject, DestinationPosition, movementDuration)
            .setOnComplete(() => OnMovementComplete(onComplete));
    }

    private void OnMovementComplete(Action onComplete) {
        IsMoving = false;
        // The callback runs after IsMoving is cleared, so it sees the group as stopped.
        onComplete?.Invoke();
    }
}

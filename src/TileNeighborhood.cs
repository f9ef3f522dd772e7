/*
 * Classifies where one tile lies relative to another as Left, Up, Right, Down or None. It can use
 * original layout positions with an exact match, or current transforms within a margin. It also
 * finds the tile of another group that sits one step away in the original layout.
 */
using UnityEngine;

public static class TileNeighborhood {
    public static readonly Vector2 None = Vector2.zero;
    public static readonly Vector2 Left = Vector2.left;
    public static readonly Vector2 Up = Vector2.up;
    public static readonly Vector2 Right = Vector2.right;
    public static readonly Vector2 Down = Vector2.down;

    public static Vector2 CalculateOriginalNeighborhood(Tile tile, Tile otherTile) {
        // A zero margin requires the offset to equal a unit vector exactly.
        return CalculateNeighborhood(tile.OriginalPosition, otherTile.OriginalPosition, 0f);
    }

    public static Vector2 CalculateCurrentNeighborhood(Tile tile, Tile otherTile, float margin) {
        return CalculateNeighborhood(tile.transform.position, otherTile.transform.position, margin);
    }

    public static Tile FindOriginalNeighbor(Tile tile, Vector2 neighborhood) {

        Vector3 originalNeighborPosition = (tile.OriginalPosition + (Vector3)neighborhood);

        foreach (Tile t in Singleton<BoardController>.Instance.Tiles) {
            // Tiles in the same group are skipped; the first match in Tiles order wins, and null
            // means none.
            if (tile.TileGroup != t.TileGroup && t.OriginalPosition == originalNeighborPosition) {

                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Directions are checked in the order Left, Up, Right, Down, and the first within the margin
    /// wins. For example, an offset of (-0.9, 0.1) with margin 0.2 is about 0.14 from Left, so the
    /// result is Left.
    /// </summary>
    private static Vector2 CalculateNeighborhood(Vector2 position, Vector2 otherPosition, float margin) {
        Vector2 otherRelativePosition = otherPosition - position;

        if (Vector2.Distance(otherRelativePosition, Left) <= margin) {
            return Left;
        }

        if (Vector2.Distance(otherRelativePosition, Up) <= margin) {
            return Up;
        }

        if (Vector2.Distance(otherRelativePosition, Right) <= margin) {
            return Right;
        }

        if (Vector2.Distance(otherRelativePosition, Down) <= margin) {
            return Down;
        }

        return None;
    }
}

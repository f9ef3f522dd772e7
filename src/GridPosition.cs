/*
 * Grid cell coordinates that convert implicitly to Unity vectors with y negated, so grid (2,3)
 * becomes world (2,-3,0).
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class GridPosition : JsonSerializable<GridPosition> {
    public int x;
    public int y;

    public static implicit operator UnityEngine.Vector2(GridPosition gridPosition) {
        return new UnityEngine.Vector2(gridPosition.x, -gridPosition.y);
    }

    public static implicit operator UnityEngine.Vector3(GridPosition gridPosition) {
        return new UnityEngine.Vector3(gridPosition.x, -gridPosition.y, 0);
    }
}

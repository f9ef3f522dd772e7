/*
 * Holds one letter tile's group, its original layout position and its uppercased letter text; its
 * destination is derived from the group's destination.
 */
using TMPro;
using UnityEngine;

public class Tile : MonoBehaviour
{
    public TileGroup TileGroup { get; set; }
    public Vector3 OriginalPosition { get; set; }

    /// <summary>
    /// Keeps the tile's current offset within the group. For example, a tile at (3,0) in a group at
    /// (2,0) whose destination is (5,1) gives (6,1).
    /// </summary>
    public Vector3 DestinationPosition => transform.position - TileGroup.transform.position + TileGroup.DestinationPosition;

    public string Letter
    {
        get { return text.text; }
        set { text.text = value.ToUpper(); }
    }

    public TextMeshProUGUI text;

    void Awake()
    {
        text = GetComponentInChildren<TMPro.TextMeshProUGUI>();
    }
}

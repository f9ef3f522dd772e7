/*
 * Singleton holding the board's shared lists of tiles and tile groups.
 */
using System.Collections.Generic;

public class BoardController : Singleton<BoardController>
{
    public List<Tile> Tiles { get; private set; }
    public List<TileGroup> TileGroups { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // Created in Awake; empty until BoardSpawner fills them.
        this.Tiles = new List<Tile>();
        this.TileGroups = new List<TileGroup>();
    }
}

using UnityEngine;

namespace Game.Tests;

/// <summary>What a player reads off the board: where each tile is and where it belongs.</summary>
public static class Board
{
    public static List<Tile> Tiles => BoardController.Instance.Tiles.Where(t => t).ToList();
    public static int Pieces => BoardController.Instance.TileGroups.Count;

    /// <summary>The name `show` lists the tile's letter under.</summary>
    public static string Letter(Tile t)
    {
        var letters = Runtime.LiveObjects().Where(g => g.activeInHierarchy && g.name == "Letter").ToList();
        return "Letter#" + (letters.IndexOf(t.text.gameObject) + 1);
    }

    public static string DragCommand(Tile t, Vector3 at) => FormattableString.Invariant($"drag {Letter(t)} {at.x} {at.y}");

    /// <summary>Drags t so that it sits where it belongs beside `beside`.</summary>
    public static void PutBeside(Play play, Tile t, Tile beside) =>
        play.Do(DragCommand(t, beside.transform.position + (t.OriginalPosition - beside.OriginalPosition)), "wait 1");

    /// <summary>A pair of tiles of two pieces that were neighbours in the crossword.</summary>
    public static (Tile, Tile) Neighbours() =>
        (from t in Tiles from u in Tiles
         where t.TileGroup != u.TileGroup && ((Vector2)(t.OriginalPosition - u.OriginalPosition)).magnitude == 1f
         select (t, u)).First();

    public static void Solve(Play play)
    {
        while (Pieces > 1)
        {
            var (t, u) = Neighbours();
            PutBeside(play, t, u);
        }
    }

    public static bool Overlapping() =>
        Tiles.Any(t => Tiles.Any(u => t.TileGroup != u.TileGroup && (t.transform.position - u.transform.position).magnitude < 1f));
}

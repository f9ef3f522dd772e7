/*
 * Builds the board when a GameStartedEvent arrives. Each piece of the CrozzleBoard becomes a
 * TileGroup instance, and each of its letters becomes a Tile child placed at the group origin plus
 * the letter's offset. New groups and tiles are registered in BoardController's lists, and the
 * tiles also go into GameplayController's list. After spawning, every registered group gets the
 * zero vector as its destination and is moved there at once, and only then is BoardReadyEvent
 * raised.
 */
using UnityEngine;

public class BoardSpawner : MonoBehaviour
{
    [SerializeField] TileGroup tileGroupPrefab;
    [SerializeField] Tile tilePrefab;

    private void Awake()
    {
        Singleton<EventManager>.Instance.AddListener<GameStartedEvent>(OnGameStarted);
    }

    private void SpawnBoard(CrozzleBoard crozzleBoard)
    {
        this.SpawnPieces(crozzleBoard);
        this.ResetTileGroupPositions();

        // Raised last so that listeners see a board that is fully spawned and positioned.
        Singleton<EventManager>.Instance.Invoke(new BoardReadyEvent());
    }

    private void SpawnPieces(CrozzleBoard crozzleBoard)
    {
        foreach (Piece piece in crozzleBoard.pieces)
        {
            SpawnPiece(piece);
        }
    }

    private void SpawnPiece(Piece piece)
    {
        TileGroup newTileGroup = Instantiate(this.tileGroupPrefab, (Vector3)piece.origin,
            Quaternion.identity, this.transform);
        // Keeps the piece origin; the tiles below are placed from it, not from the group's later
        // position.
        newTileGroup.OriginalPosition = (Vector3)piece.origin;
        Singleton<BoardController>.Instance.TileGroups.Add(newTileGroup);

        foreach (Letter letter in piece.characters)
        {
            SpawnTile(letter, piece, newTileGroup);
        }
    }

    private void SpawnTile(Letter letter, Piece piece, TileGroup tileGroup)
    {
        Tile newTile = Instantiate(this.tilePrefab, tileGroup.OriginalPosition + (Vector3)letter.offset,
            Quaternion.identity, tileGroup.transform);
        Singleton<BoardController>.Instance.Tiles.Add(newTile);

        newTile.OriginalPosition = newTile.transform.position;
        newTile.Letter = letter.character;
        newTile.TileGroup = tileGroup;
        // The theme override applies only when a tile sprite is set; otherwise the prefab's look
        // is kept.
        if (Singleton<GameplayController>.Instance.TileSprite != null)
        {
            newTile.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Singleton<GameplayController>.Instance.TileSprite;
            newTile.GetComponentInChildren<UnityEngine.UI.Text>().color = Singleton<GameplayController>.Instance.TileColor;
        }

        Singleton<GameplayController>.Instance.tiles.Add(newTile);
    }

    private void ResetTileGroupPositions()
    {
        foreach (TileGroup tileGroup in Singleton<BoardController>.Instance.TileGroups)
        {
            tileGroup.DestinationPosition = Vector3.zero;
            tileGroup.MoveInstantly();
        }
    }

    private void OnGameStarted(GameStartedEvent e)
    {
        this.SpawnBoard(e.CrozzleBoard);
    }
}

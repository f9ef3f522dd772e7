/*
 * Asset grouping the sprites, tile colour, theme music, map prefab and per-difficulty overrides
 * that make up one visual skin.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class GameSkin : ScriptableObject {
	[Header("InGame")]
	public Sprite Top;
	public Sprite Bottom;
	public Sprite Tile;
	public Color TileColor;
	public AudioClip Theme;
	public List<GameSkinDifficulty> Difficulties;

	[Header("Extra")]
	public Sprite BlurPlaceHolder;
	public GameObject MapPrefab;
}

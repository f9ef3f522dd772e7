/*
 * Asset holding the bar edge sprites plus the override background and tile for one difficulty of a
 * skin, chosen by Difficult.
 */
using UnityEngine;

[CreateAssetMenu]
public class GameSkinDifficulty : ScriptableObject {
	public enum Difficulty { Easy, Hard };

	public Difficulty Difficult;

	// BULLETBOARD
	public Sprite BarTopLeft;
	public Sprite BarTopCenter;
	public Sprite BarTopRight;
	public Sprite BarBottomLeft;
	public Sprite BarBottomCenter;
	public Sprite BarBottomRight;

	public Sprite OverrideBackground;

	public Sprite OverrideTile;
	public Color OverrideTileColor;
}

/*
 * Static fields hold board, level, skin, progress and audio data, so values set before a scene
 * load stay readable after it. Nothing here resets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossSceneDataReceiver
{
    public static CrozzleBoard CurrentCrozzleBoard;
    public static int StarAmount;
    public static LevelID LevelID;
    public static GameSkin CurrentSkin;
    public static bool ShowHardLevelPopup;
    public static int CompletedLevels;
    public static AudioClip Theme;
    public static bool PlayerJustWonGame;
    public static List<CrozzleBoard> CurrentRerollValvirex;
    public static List<string> CurrentOfferedTopics;
}

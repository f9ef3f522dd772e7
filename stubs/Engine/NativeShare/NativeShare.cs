// Stand-in for the NativeShare plug-in (the device's share sheet): saves a blank screenshot PNG under
// Application.persistentDataPath and prints what would be shared, prefixed [share].
using System.IO;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string text, string url, bool ignoreUI = false)
    {
        var path = Path.Combine(Application.persistentDataPath, "share.png");
        File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG());
        Debug.Log($"[share] text=\"{text}\" url=\"{url}\" image={path}");
    }
}

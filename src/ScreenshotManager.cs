/*
 * Captures a camera view to a PNG file in the persistent data path over two post-render callbacks
 * of the camera this component sits on. GetSpriteFromCamera enables that camera and its first
 * child and arms applySprite. The next OnPostRender redirects MainCam into a render texture. The
 * one after hands that texture to the share image and, in the same call, renders the stored
 * camera, reads its pixels, encodes and writes the file, then disables the camera and child again.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenshotManager : MonoBehaviour
{
    public string screenshotName = "screenshot.png";
    int resWidth = 600;
    int resHeight = 900;
    [SerializeField] private RawImage shareImage;

    bool takeScreen;
    
    [SerializeField] bool applySprite;

    private bool onRT;

    Camera screenshotCamera;
    
    private Texture2D screenTexture;

    private byte[] dataToSave;

    RenderTexture rt;

    [SerializeField] private Camera MainCam;

    /// <summary>
    /// The flags are checked in this order, so the call that clears onRT sets takeScreen and the
    /// capture runs within that same call.
    /// </summary>
    void OnPostRender()
    {
        if (onRT)
        {
            onRT = false;
            // The share image keeps the render texture assigned to MainCam in the previous
            // callback before MainCam goes back to drawing to the screen.
            shareImage.texture = MainCam.targetTexture;
            MainCam.targetTexture = null;
            takeScreen = true;
        }
        
        if (applySprite)
        {
            applySprite = false;
            
            double start = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
            Debug.Log("XOXO Creating Texture2d " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            Debug.Log("XOXO Reading pixels " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            Debug.Log("XOXO Applying " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            Debug.Log("XOXO Creating sprite and applying it to share Image " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            
            MainCam.targetTexture = rt;
            onRT = true;
            Debug.Log("XOXO Created sprite " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
        }
        
        if(takeScreen)
        {
            takeScreen = false;
            
            double start = new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
            Debug.Log("XOXO RenderTexture activation " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            // ReadPixels copies from RenderTexture.active, so the target is made active before
            // rendering and reading.
            screenshotCamera.targetTexture = new RenderTexture(Screen.width, Screen.height, 24);
          
            RenderTexture.active = screenshotCamera.targetTexture;
            
            Debug.Log("XOXO new Texture2d " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            screenTexture = new Texture2D(RenderTexture.active.width, RenderTexture.active.height, TextureFormat.RGB24, true);
            
            Debug.Log("XOXO Camera render " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            screenshotCamera.Render();


            Debug.Log("XOXO Read pixels " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            screenTexture.ReadPixels(new Rect(0, 0, RenderTexture.active.width, RenderTexture.active.height), 0, 0);
           
            Debug.Log("XOXO Apply " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            screenTexture.Apply();

            Debug.Log("XOXO Scaling " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            
            Debug.Log("XOXO Encoding " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            dataToSave = screenTexture.EncodeToPNG();
            // The file name comes from screenshotName, so each capture overwrites the previous
            // file.
            var destination = Path.Combine(Application.persistentDataPath, screenshotName);
           Debug.Log(destination);
            Debug.Log("XOXO Writing " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            File.WriteAllBytes(destination, dataToSave);
            Debug.Log("XOXO Written " + (new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds - start));
            
            GetComponent<Camera>().enabled = false;
            transform.GetChild(0).gameObject.SetActive(false);
            
        }
    }
    

    /// <summary>
    /// Stores the camera to capture and a screen-sized render texture for MainCam; the actual work
    /// happens in later OnPostRender calls.
    /// </summary>
    public void GetSpriteFromCamera(Camera screenshotCamera) {
        this.screenshotCamera = screenshotCamera;
        rt = new RenderTexture(Screen.width, Screen.height, 24);
        GetComponent<Camera>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
        applySprite = true;
    }
}

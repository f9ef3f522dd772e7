// Stand-in for Unity's built-in components and assets: camera math, Animator parameters (no states run),
// particles, audio, sprites, textures (blank pixels, valid PNG), renderers, colliders, canvas groups,
// asset bundles and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        float? aspectField;
        public float aspect { get => aspectField ?? (float)Screen.width / Screen.height; set => aspectField = value; }
        public RenderTexture targetTexture { get; set; }
        public static Camera main => Runtime.FindObjects(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        /// <summary>
        /// Draws nothing in this stub, whereas Unity renders the camera's view into its
        /// targetTexture or the screen.
        /// </summary>
        public void Render() { }
        /// <summary>
        /// Assumes an unrotated orthographic camera, whereas Unity also applies the camera's
        /// rotation and, for a perspective camera, its projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var p = transform.position;
            return new Vector3(p.x + (s.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                p.y + (s.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z + s.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2 * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public struct AnimatorStateInfo { }

    /// <summary>Keeps its parameters; runs no states, so a trigger stays set (GetBool reads it, as in Unity).</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => bools[name] = true;
    }

    /// <summary>
    /// No state ever runs, so these callbacks are never called here, unlike Unity.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, whereas in Unity a non-looping system stops playing
        /// once it finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying and time never change after this, whereas in Unity they follow the clip as it
        /// plays and ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0; }
        public void PlayOneShot(AudioClip c) { }
    }

    public sealed class Sprite : Object { }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>A valid PNG of blank (black) pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 3]); }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height); ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; BE(head, 0, (uint)data.Length);
            var t = System.Text.Encoding.ASCII.GetBytes(type); Array.Copy(t, 0, head, 4, 4);
            s.Write(head); s.Write(data);
            var crcIn = t.Concat(data).ToArray();
            var crc = new byte[4]; BE(crc, 0, Crc32(crcIn)); s.Write(crc);
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public sealed class MeshRenderer : Renderer { }

    public sealed class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// Ignores rotation and any collider offset, both of which Unity's bounds include.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public sealed class AssetBundle : Object
    {
        /// <summary>A bundle is a file at the path; a missing file gives a null bundle, as Unity does.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            var file = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(file)) request.assetBundle = new AssetBundle { name = Path.GetFileName(file) };
            else Debug.LogError($"Unable to open archive file: {path}");
            // The request is complete on return and any existing file counts as a bundle, whereas
            // Unity loads over later frames and rejects files that are not bundles.
            request.Finish();
            return request;
        }
    }
    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>A GET made at once through the engine's web stand-in.</summary>
    public sealed class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            var r = Networking.UnityWebRequest.Get(url);
            r.Send();
            text = r.downloadHandler.text;
            bytesDownloaded = r.downloadHandler.data.Length;
            error = r.error;
        }
        public override bool keepWaiting => false;
        public string text { get; }
        public int bytesDownloaded { get; }
        public string error { get; }
    }
}

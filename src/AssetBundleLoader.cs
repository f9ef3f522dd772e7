/*
 * Loads Unity asset bundles by integer id from files under a base path and caches each one in
 * Bundles, so later requests get it at once. LoadBundle and PreloadBundle check that cache and
 * otherwise start the LoadBundles coroutine. The coroutine records ids in progress in a set, so
 * concurrent requests for one id share a single file read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AssetBundleLoader : Singleton<AssetBundleLoader>
{
    public bool LoadAtStartup = false;
    //Spawn theme packs afterwards 1-9
    public string AssetBundlePath = "Bundles\\Themes\\";
    /// <summary>
    /// An entry is added only when a load completes, so a key here means the bundle is ready to
    /// use.
    /// </summary>
    public Dictionary<int, AssetBundle> Bundles = new Dictionary<int, AssetBundle>();
    /// <summary>
    /// Ids whose load has started; entries are never removed, even after the bundle lands in
    /// Bundles.
    /// </summary>
    private HashSet<int> loading = new HashSet<int>();

    private void Start()
    {
        if (LoadAtStartup)
        {
            for (var i = 1; i <= 9; i++)
            {
                PreloadBundle(i);
            }
        }
    }

    public void LoadBundle(int id, UnityAction<AssetBundle> callback)
    {
        if (Bundles.ContainsKey(id))
        {
            callback.Invoke(Bundles[id]);
            return;
        }

        StartCoroutine(LoadBundles(id, callback));
    }

    public void PreloadBundle(int id)
    {
        if (Bundles.ContainsKey(id))
        {
            return;
        }

        StartCoroutine(LoadBundles(id));
    }

    public IEnumerator LoadBundles(int id, UnityAction<AssetBundle> callback = null)
    {
        // A bundle that is already loading is waited for and handed on, not loaded a second time.
        if (!loading.Add(id))
        {
            // Polls once per frame until the coroutine that claimed this id adds the bundle.
            while (!Bundles.ContainsKey(id))
            {
                yield return null;
            }
            if (callback != null)
            {
                callback.Invoke(Bundles[id]);
            }
            yield break;
        }

        // The file name is the base path, an underscore and the id; id 3 reads Bundles\Themes\_3.
        var op = AssetBundle.LoadFromFileAsync(AssetBundlePath + "_" + id);

        while (!op.isDone)
        {
            yield return null;
        }

        Bundles.Add(id, op.assetBundle);
        if (callback != null)
        {
            callback.Invoke(op.assetBundle);
        }
    }
}

/*
 * Wraps Unity's Resources loading. The path is dir and prefab joined with nothing between them, so
 * dir must end with its own separator: "UI/" and "Button" give "UI/Button". Load returns the asset
 * at once and also passes it to an optional callback. LoadAsync runs a coroutine on this behaviour
 * that reports percentage progress and then hands over the asset. UnloadUnusedAssets frees
 * unreferenced assets and then forces a garbage collection.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;

public class ResourceManager: SingletonBehaviour<ResourceManager> {
    public ResourceManager () {

    }

    public bool Init ()
    {
        return true;
    }
    
    /// <summary>
    /// Assets load operation completed callback.
    /// </summary>
    public delegate void AssetLoadCompletedCallback(string dir, string prefab, UnityEngine.Object asset);

    /// <summary>
    /// Assets load progress callback.
    /// </summary>
    public delegate void AssetLoadProgressCallback(string dir, string prefab, int percentage);

    /// <summary>
    /// Loads the Resources object.
    /// </summary>
    public UnityEngine.Object Load(string dir, string prefab, AssetLoadCompletedCallback completedCallback = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(dir);
        stringBuilder.Append(prefab);
        UnityEngine.Object asset = Resources.Load(stringBuilder.ToString());

        // On failure the error is logged, null is returned and the callback is not called.
        if (asset == null)
        {
            Debug.LogError("ResourceManager, Load: " + dir + prefab + " Failed!");
            return null;
        }

        if (completedCallback != null) { completedCallback(dir, prefab, asset); }

        return asset;
    }

    /// <summary>
    /// Loads the Resources prefab async.
    /// </summary>
    public void LoadAsync(string dir, string prefab, float interval, AssetLoadCompletedCallback completedCallback, AssetLoadProgressCallback progressCallback = null)
    {
        StartCoroutine(InnerLoadAsync(dir, prefab, interval, completedCallback, progressCallback));
    }

    /// <summary>
    /// Inner load prefab.
    /// </summary>
    private IEnumerator InnerLoadAsync(string dir, string prefab, float interval, AssetLoadCompletedCallback completedCallback, AssetLoadProgressCallback progressCallback = null)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(dir);
        stringBuilder.Append(prefab);
        int progress = 0;

        ResourceRequest resourceRequest = Resources.LoadAsync(stringBuilder.ToString());

        // Progress is polled once per wait; an interval of zero or below polls every frame.
        while (!resourceRequest.isDone)
        {
            if (progressCallback != null)
            {
                // Turns the 0 to 1 progress into whole percent, truncating, so 0.957 reports 95.
                progress = (int)(resourceRequest.progress * 100);
                progressCallback(dir, prefab, progress);
            }

            if (interval > 0)
            {
                yield return new WaitForSeconds(interval);
            }
            else
            {
                yield return null;
            }
        }

        // Sends a final 100 if the last report was lower. This includes the case where the request
        // was already done before the loop and nothing had been reported.
        if (progressCallback != null && progress < 100)
        {
            progressCallback(dir, prefab, 100);
        }
        if (completedCallback != null)
        {
            // The completion callback runs even when nothing was found; the asset is then null.
            completedCallback(dir, prefab, resourceRequest.asset);
        }

        yield return null;
    }

    public void UnloadUnusedAssets () {
        Resources.UnloadUnusedAssets();
        GC.Collect ();
    }
}

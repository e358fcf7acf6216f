using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads resources for the game and hands them back on a later frame.
/// </summary>
public class ResLoader : MonoBehaviour
{
    static ResLoader _i;
    /// <summary>
    /// Created on first use on its own object that survives scene loads.
    /// </summary>
    public static ResLoader I
    {
        get
        {
            if (!_i)
            {
                GameObject go = new GameObject("ResLoader");
                DontDestroyOnLoad(go);
                _i = go.AddComponent<ResLoader>();
            }
            return _i;
        }
    }

    /// <summary>
    /// Loads the resource at path (a Resources path) and calls onLoaded with it on the next frame.
    /// </summary>
    public void WithRes<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
    {
        StartCoroutine(Load(path, onLoaded));
    }

    IEnumerator Load<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
    {
        T res = Resources.Load<T>(path);
        yield return null;
        onLoaded(res);
    }

    /// <summary>Releases the assets nothing uses any more.</summary>
    public void GC()
    {
        Resources.UnloadUnusedAssets();
    }
}

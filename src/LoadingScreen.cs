/*
 * Moves between scenes through a scene named "Loading". Go_LoadingScreen stores the target in the
 * static loadingTo, records the scene being left and loads that scene. Its LoadingScreen instance
 * then starts an asynchronous load of the scene named after the target value and shows the load
 * progress on the slider each frame. An ad shown on arrival is hidden when the screen goes away
 * for Home or InGame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Value names double as scene names: ToString of a value is passed straight to the scene
    /// loader and compared against the active scene's name.
    /// </summary>
    public enum LoadingTo
    {
        Empty = 0,
        Home,
        LevelSelector,
        InGame
    }

    public static LoadingTo loadingTo;

    public static LoadingTo comeFrom;
    public static bool loadShipConfig = false;
    private string sceneToLoad = string.Empty;
    private static string scene_Loading_name = "Loading";

    public Texture[] planetBgs;
    public Texture[] menusBgs;

    public RawImage background;
    public Slider loadingBar;

    private AsyncOperation asyncLoad;

    public CheckAds checkAds;

    private void Start()
    {
        checkAds.HidePub();
        checkAds.ShowPub(0);


        ResLoader.I.GC();
        sceneToLoad = loadingTo.ToString();
        loadingBar.value = 0.0f;
        asyncLoad = SceneManager.LoadSceneAsync(sceneToLoad);
        asyncLoad.allowSceneActivation = true;
        background.texture = GetBackground();

        // The reset comes after GetBackground, which still reads loadingTo to pick the image.
        loadingTo = LoadingTo.Empty;
    }

    private void OnDisable()
    {
        if (PluginScript.Instance)
        {
            if (sceneToLoad == LoadingTo.Home.ToString() ||
                sceneToLoad == LoadingTo.InGame.ToString())
            {
                PluginScript.Instance.hidePub(0);
            }
        }
    }

    private void OnDestroy()
    {
        if (PluginScript.Instance)
        {
            if (sceneToLoad == LoadingTo.Home.ToString() ||
                sceneToLoad == LoadingTo.InGame.ToString())
            {
                PluginScript.Instance.hidePub(0);
            }
        }
    }

    private Texture GetBackground()
    {
        switch (loadingTo)
        {
            case LoadingTo.Home:
            case LoadingTo.LevelSelector:
                // The int overload of Range excludes its maximum, so the index falls in
                // 0..Length-1; menusBgs needs at least one entry.
                return menusBgs[UnityEngine.Random.Range(0, menusBgs.Length)];
            case LoadingTo.InGame:
                return planetBgs[Data.I.pref_lastWorld.val];
            default:
                return null;
        }
    }

    private void Update()
    {
        if (asyncLoad == null)
            return;

        loadingBar.value = asyncLoad.progress;
    }

    public static void Go_LoadingScreen(LoadingTo sceneType)
    {
        loadingTo = sceneType;
        string currentSceneName = SceneManager.GetActiveScene().name;

        // Any other active scene, the Loading scene included, leaves comeFrom as Empty.
        if (currentSceneName == LoadingTo.Home.ToString())
            comeFrom = LoadingTo.Home;
        else if (currentSceneName == LoadingTo.LevelSelector.ToString())
            comeFrom = LoadingTo.LevelSelector;
        else if (currentSceneName == LoadingTo.InGame.ToString())
            comeFrom = LoadingTo.InGame;
        else
            comeFrom = LoadingTo.Empty;

        // Music changes only when leaving InGame for LevelSelector.
        if (comeFrom == LoadingTo.InGame && sceneType == LoadingTo.LevelSelector)
        {
            SoundLibrary.instance.PauseMusicTrack();
            SoundLibrary.instance.PauseSlowMusic();
            SoundLibrary.instance.RestartWithPlanetSelectorMusic();
        }

        SceneManager.LoadScene(scene_Loading_name);
    }
}

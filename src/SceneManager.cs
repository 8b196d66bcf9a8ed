/*
 * Loads Unity scenes by enum value, either directly by name or, for scenes that have a bundle
 * entry, by first loading that bundle and its dependencies in a coroutine and then loading the
 * scene asynchronously. Each scene is loaded by its enum name, so member names must match the
 * scene names. The bundle path runs on the static Instance set in Awake. After each level loads,
 * settings are reapplied and the screen fader is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using ValbeLia.Loading;
using ValbeLia.UI;
using UnityEngine;
using SceneMgr = UnityEngine.SceneManagement.SceneManager;
using Shared;

public class SceneManager : MonoBehaviour
{
	/// <summary>
	/// Each member name must match a scene name exactly, because ToString and Enum.Parse both
	/// convert between them.
	/// </summary>
	public enum Scenes {
		
        Login = 0,
        Menu = 1,
        ForestArena_02 = 10,
        FireArena = 11,
        FrozenArena = 12,
        AnimationFitting = 13,
		Preload = 14
	}
	
	public static SceneManager Instance;
    public static bool IsFadeOutEnabled = true; 
    private static Dictionary<Scenes, string> Scene2Bundle = new Dictionary<Scenes, string>
        {
            {Scenes.Menu, "scene.menu"},
            {Scenes.FireArena, "scene.fire"},
            {Scenes.ForestArena_02, "scene.forest"},
            {Scenes.FrozenArena, "scene.frozen"}
        };
    
	// Use this for initialization
	void Awake ()
	{
		Instance = this;
	}

    /// <summary>
    /// Setting IsFadeOutEnabled to false keeps the fader up for just one load, because this handler
    /// sets it back to true.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        Debug.Log("SceneManager OnLevelWasLoaded(" + level + ")");
        SettingsState.ApplySettings();
        if (IsFadeOutEnabled)
            ScreenFader.HideFader(null);
        else
            IsFadeOutEnabled = true;
    }

    public static void LoadScene(Scenes scene, bool reload = true)
    {
        if (!reload && ActiveScene == scene)
            return;

        // Only scenes listed in Scene2Bundle can load from a bundle; any other scene, such as
        // Login, loads by name.
        if (LoadBundle.IsLoadSceneFromBundle && Scene2Bundle.ContainsKey(scene))
            Instance.StartCoroutine(LoadSceneFromBundle((int)scene, reload));
        else
            SceneMgr.LoadScene(scene.ToString());
    }
    
    static IEnumerator LoadSceneFromBundle(int sceneId, bool reload)
    {
        var scene = (Scenes)sceneId;
        Debug.Log("---- Try load scene from bundle: " + scene + ", reload: " + reload);
        
        string bundleName = Scene2Bundle[scene];
        yield return LoadBundle.LoadWithDepencies(bundleName);
        // The active scene is checked again here because it may have changed while the bundle was
        // loading.
        if (reload || ActiveScene != scene)
            yield return SceneMgr.LoadSceneAsync(scene.ToString());
    }
    
    public static void LoadScene(SceneTypes sceneType, bool reload = true)
    {
        LoadScene(GetSceneFromType(sceneType), reload);
    }

    public static Scenes ActiveScene
    {
        // Enum.Parse throws if the active scene's name is not a member of Scenes.
        get { return (Scenes)System.Enum.Parse(typeof(Scenes), SceneMgr.GetActiveScene().name); }
    }

    public static Scenes GetSceneFromType(SceneTypes sceneType)
    {
        switch (sceneType)
        {
            case SceneTypes.Forest:
                return Scenes.ForestArena_02;
            case SceneTypes.Lava:
                return Scenes.FireArena;
            case SceneTypes.Ice:
                return Scenes.FrozenArena;
            // Unknown types fall back to FireArena, the same scene as Lava.
            default:
                return Scenes.FireArena;
        }
    }
}

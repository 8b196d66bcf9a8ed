using System.Collections;
using UnityEngine;

/// <summary>
/// The game client ships its scenes, not asset bundles, so scenes load directly.
/// </summary>
public static class LoadBundle
{
    public static bool IsLoadSceneFromBundle = false;

    public static IEnumerator LoadWithDepencies(string bundleName)
    {
        Debug.Log("No asset bundle " + bundleName + " to load");
        yield break;
    }
}

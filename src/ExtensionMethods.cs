/*
 * Invokes delegates only when a handler is attached, so unset events are skipped; also switches
 * all direct children of a transform on or off and clones an object.
 */
using System;
using UnityEngine;

public static class ExtensionMethods
{
    public static void SafeInvoke(this Action action)
    {
        if (action != null)
            action();
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
            action(arg1, arg2);
    }

    public static void SafeDynamicInvoke(this Delegate action, object arg)
    {
        // DynamicInvoke checks the argument's type at run time, so a mismatch throws instead of
        // failing to compile.
        if (action != null)
            action.DynamicInvoke(arg);
    }

    public static void SetChildActivity(this Transform transform, bool isActive)
    {
        foreach (Transform child in transform)
            child.gameObject.SetActive(isActive);
    }

    public static T Rez<T>(this T original) where T : UnityEngine.Object
    {
        return UnityEngine.Object.Instantiate(original);
    }
}

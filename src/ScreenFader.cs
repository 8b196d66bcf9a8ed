/*
 * Covers the screen with a RawImage that fades in and out, and runs callbacks once the screen is
 * covered and once it is clear again. Awake registers the component as the shared instance and
 * makes it fully opaque, so the scene opens covered. The static entry points start coroutines on
 * that instance and do nothing if no instance exists. IsFaded changes as soon as each fade starts,
 * not when it ends.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    public static bool IsFaded;

    public ScreenFader() { }
    
    private static ScreenFader _instance = null;

    private const float FadeInTime = 0.5f;
    private const float FadeStayTime = 0.2f;
    private const float FadeOutTime = 0.5f;

    private void Awake()
    {
        _instance = this;
        var image = GetComponent<RawImage>();
        image.canvasRenderer.SetAlpha(1.0f);
        image.enabled = true;
        IsFaded = true;
    }
    
    public static void FadeAndExecute(Action fadedAction, Action finishedAction = null)
    {
        if (_instance)
        {
            _instance.StartCoroutine(_instance.FadeAndExecuteCoroutine(fadedAction, finishedAction));
        }
    }

    public static void ShowFader(Action fadedAction)
    {
        if (_instance)
        {
            _instance.StartCoroutine(_instance.ShowFaderCoroutine(fadedAction));
        }
    }

    public static void HideFader(Action finishedAction)
    {
        if (_instance)
        {
            _instance.StartCoroutine(_instance.HideFaderCorotine(finishedAction));
        }
    }

    IEnumerator FadeAndExecuteCoroutine(Action fadedAction, Action finishedAction = null)
    {
        yield return ShowFaderCoroutine(fadedAction);
        // A full FadeAndExecute takes 0.5 + 0.2 + 0.5 = 1.2 seconds of scaled time before
        // finishedAction runs.
        yield return new WaitForSeconds(FadeStayTime);
        yield return HideFaderCorotine(finishedAction);
    }

    IEnumerator ShowFaderCoroutine(Action fadedAction)
    {
        var image = GetComponent<RawImage>();
        // Alpha is reset to 0 first so each fade-in starts from clear, even if the image was left
        // opaque.
        image.canvasRenderer.SetAlpha(0.0f);
        image.enabled = true;
        image.CrossFadeAlpha(1.0f, FadeInTime, false);
        IsFaded = true;
        yield return new WaitForSeconds(FadeInTime);
        fadedAction.SafeInvoke();
    }

    IEnumerator HideFaderCorotine(Action finishedAction)
    {
        var image = GetComponent<RawImage>();
        image.CrossFadeAlpha(0.0f, FadeOutTime, false);
        IsFaded = false;
        yield return new WaitForSeconds(FadeOutTime);
        image.enabled = false;
        finishedAction.SafeInvoke();
    }
}

/*
 * Starts loading when the object is enabled. One frame later, it finds the text and progress bar
 * under the parent's first child and gives the bar, reset to 0, to the Loader on this object.
 * Loader.Load starts only after the screen fader has finished hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.Loading;
using System.Collections;

namespace ValbeLia.UI.Login
{
  public class LoadingState : MonoBehaviour
  {
    public static Text LoadingText;

    public string FillImageName;

    void OnEnable()
    {
      StartCoroutine(InitLoading());
    }

    IEnumerator InitLoading()
    {
      yield return null;

      LoadingText = transform.parent.GetChild(0).GetComponentInChildren<Text>();
      Loader loader = this.GetComponent<Loader>();
      loader.ProgressFill = transform.parent.GetChild(0).GetComponentInChildren<ProgressBar>();
      loader.ProgressFill.Value = 0;

      Debug.Log("Hide feader");
      ScreenFader.HideFader(() =>
      {
        Debug.Log("Start loading");
        loader.StartCoroutine(loader.Load());
      });
    }
  }
}

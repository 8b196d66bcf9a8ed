/*
 * Base behaviour for Unity windows shown over a blurred backdrop. Coroutines fade the blur
 * material's _Size in or out while the window's child objects are switched off and back on at set
 * points. Subclasses start ShowSlowly or HideSlowly as coroutines. ShowForm and HideForm toggle
 * the children and whether blurImage catches raycasts, and _isVisible keeps ShowForm from running
 * twice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace ValbeLia.UI
{
    /// <summary>
    /// Причесы всяки для окон с блюром
    /// </summary>
    public class BluredWindow : MonoBehaviour
    {
        private const float ShowTime = 0.4f;
        protected const float ShowFormAfter = 0.333f;
        private static float HideFormAfter = 0.067f;
        private static float RemoveTimeMult = 1.4f;
        /// <summary>
        /// 0.4 × 1.4 = 0.56 seconds.
        /// </summary>
        public static float HideTime { get { return ShowTime * RemoveTimeMult; } }
        protected static float ButtonDelay = 0.1f;
        private Material EtalonBlur = null;
        public Image blurImage;

        protected bool _isVisible = false;

        protected IEnumerator ShowSlowly(System.Action onShowed = null)
        {
            HideForm();
            StartCoroutine(BlurAnimation(ShowTime, true));
            // Waits 0.333 − 0.1 = 0.233 seconds of scaled game time, while the blur animation runs
            // on real time.
            yield return new WaitForSeconds(ShowFormAfter - ButtonDelay);
            onShowed.SafeInvoke();
            ShowForm();
        }

        protected IEnumerator ShowSlowly(System.Func<IEnumerator> onShowedCoroutine)
        {
            HideForm();
            // Blocks clicks through the backdrop while the callback coroutine runs.
            blurImage.raycastTarget = true;
            StartCoroutine(BlurAnimation(ShowTime, true));
            yield return new WaitForSeconds(ShowFormAfter - ButtonDelay);
            yield return StartCoroutine(onShowedCoroutine());
            ShowForm();
        }

        protected IEnumerator HideSlowly(System.Action onHided = null)
        {
            // HideForm is called by name, so renaming it breaks this call without a compile error.
            // It fires after 0.067 × 1.4 ≈ 0.094 s, early in the 0.56 s fade.
            Invoke("HideForm", HideFormAfter * RemoveTimeMult);
            yield return StartCoroutine(BlurAnimation(HideTime, false));
            onHided.SafeInvoke();
        }

        protected IEnumerator BlurAnimation(float length = ShowTime, bool isShow = true)
        {
            // The first material seen becomes the template. Every run copies it, so the template's
            // _Size stays the full blur target instead of the animated value.
            if (EtalonBlur == null)
                EtalonBlur = blurImage.material;

            Material blurMat = new Material(EtalonBlur);
            blurImage.material = blurMat;
            // Анимация радиуса блюра
            if (blurMat.HasProperty("_Size"))
            {
                // Showing animates from 0 up to the template's size; hiding animates from that
                // size down to 0.
                float startBlurSize = isShow ? 0 : blurMat.GetFloat("_Size");
                float targetBlurSize = isShow ? blurMat.GetFloat("_Size") : 0;
                float startTime = Time.realtimeSinceStartup;
                // Uses unscaled real time, so a timeScale of 0 does not stop the fade; the final
                // set after the loop lands exactly on the target.
                while (startTime + length > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size",
                        Mathf.Lerp(startBlurSize, targetBlurSize, (Time.realtimeSinceStartup - startTime) / length));
                    yield return null;
                }
                blurMat.SetFloat("_Size", targetBlurSize);
            }
        }

        protected void ShowForm()
        {
            // Only the first call after a hide activates the children.
            if (_isVisible == false)
            {
                _isVisible = true;
                blurImage.raycastTarget = true;
                blurImage.transform.SetChildActivity(true);
            }
        }

        protected void HideForm()
        {
            _isVisible = false;
            blurImage.transform.SetChildActivity(false);
            blurImage.raycastTarget = false;
        }

        protected IEnumerator DelayedAction(float delay, System.Action action)
        {
            yield return new WaitForSeconds(delay);
            action.SafeInvoke();
        }
    }
}

/*
 * Drives one inventory slot: its glow, rune picture and an upgrade countdown. ShowTimer either
 * starts the TimerUpdater coroutine or writes the remaining time once. The coroutine refreshes the
 * text every 0.2 real seconds and shrinks the toner sprite for the final minute. When it finishes,
 * it clears the timer and calls OnTimerEneded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Inventory;
using static Inventory.Runes;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory {

    public class InventorySlot : MonoBehaviour {
        public Image            Icon;
        public Image            Glow;
        public Image            LevelBox;
        public Text             ItemLevel;
        public Button           Button;
        public Image            Toner;
        public Sprite           TonerBigSprite;
        public Sprite           TonerSprite;
        public Text             Timer;
        [NonSerialized]
        public Action           OnTimerEneded;
        public Image            RuneImage;

        private static float FadeDuration = 0.5f;

        [NonSerialized]
        public int RuneId = -1;

        public void HideTimer() {
            StopCoroutine("TimerUpdater");
            Toner.gameObject.SetActive(false);
        }

        public void ShowTimer(DateTime endUpgradeTime, bool startTimer = true) {
            // Coroutines started by name can only be stopped by name, so this string must match
            // the StartCoroutine call below.
            StopCoroutine("TimerUpdater");
            Toner.gameObject.SetActive(true);
            Debug.Log("ShowTimer: " + (endUpgradeTime - DateTime.UtcNow));
            if (startTimer)
                StartCoroutine("TimerUpdater", endUpgradeTime);
            else {
                Timer.text = ADHelper.GetTimerString(endUpgradeTime);
                // For a static display the big toner is used only when the formatted text is
                // longer than four characters.
                ShowToner(Timer.text.Length > 4);
            }
        }

        private IEnumerator TimerUpdater(DateTime endUpgradeTime) {
            // Remaining wall-clock seconds are turned into a realtimeSinceStartup deadline, so
            // pausing or time scaling has no effect.
            float waitTime = (float)(endUpgradeTime - DateTime.UtcNow).TotalSeconds;
            float endTimePoint = Time.realtimeSinceStartup + waitTime;

            // With 90 s left, the big toner shows until 60 s remain and the small one until 1 s
            // remains. The countdown therefore ends a second early.
            if (waitTime >= 60) {
                endTimePoint -= 60;
                ShowToner();
                while (Time.realtimeSinceStartup < endTimePoint) {
                    Timer.text = ADHelper.GetTimerString(endUpgradeTime);
                    yield return new WaitForSecondsRealtime(0.2f);
                }
                endTimePoint += 60;
            }

            ShowToner(false);

            endTimePoint -= 1;
            while (Time.realtimeSinceStartup < endTimePoint) {
                Timer.text = ADHelper.GetTimerString(endUpgradeTime);
                yield return new WaitForSecondsRealtime(0.2f);
            }

            // This disables only the Image, while HideTimer deactivates the whole object.
            Toner.enabled = false;
            Timer.text = string.Empty;
            print("---- TimerUpdater was ended.");
            OnTimerEneded.SafeInvoke();
        }

        void ShowToner(bool bigSize = true) {
            Toner.enabled = true;
            if (bigSize)
                Toner.sprite = TonerBigSprite;
            else
                Toner.sprite = TonerSprite;
        }

        public void HideGlow(bool isAnimate) {
            // The true argument ignores time scale, so the fade still runs while the game is
            // paused.
            if (isAnimate)
                Glow.CrossFadeAlpha(0, FadeDuration, true);
            else
                Glow.canvasRenderer.SetAlpha(0.0f);
        }

        public void ShowGlow(bool isAnimate) {
            if (isAnimate)
                Glow.CrossFadeAlpha(1, FadeDuration, true);
            else
                Glow.canvasRenderer.SetAlpha(1.0f);
        }

        public void ShowRune(Rune rune) {
            RuneImage.gameObject.SetActive(true);
            RuneImage.sprite = RunesState.Instance.SpriteMap[rune.Type].ClassList[(int)rune.Class];
        }
    }
}

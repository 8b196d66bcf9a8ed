/*
 * Shows the matchmaking wait overlay: a seconds counter, a blurred background that fades in and
 * out, and a cancel button. Start runs the Timer and ShowSlowly coroutines; CancelMatchmaking
 * sends a Cancel request, and when the server answers Cancel, HideSlowly fades the blur out and
 * activates the parent's OnCancel link. The cancel button is enabled by an Arena message and
 * disabled by the user's cancel or a combat Start message.
 */
using System.Collections;
using static CombatSystem.Encounter;
using static Networking.Message;
using UnityEngine.UI;
using UnityEngine;
using static Networking.Connection;

namespace ValbeLia.UI
{
    public class MatchmakingTimer : MonoBehaviour
    {
        /// <summary>
        /// ShowTime is the blur fade length; the form appears ShowFormAfter into the fade-in and
        /// disappears HideFormAfter (0.4 - 0.333 = about 0.067 s) into the fade-out, so hiding
        /// mirrors showing.
        /// </summary>
        private static float ShowTime = 0.4f;
        private static float ShowFormAfter = 0.333f;
        private static float HideFormAfter = ShowTime - ShowFormAfter;

        /// <summary>
        /// Scales the hide timings; at 1 hiding takes as long as showing.
        /// </summary>
        private static float RemoveTimeMult = 1.0f;

        public Text timerText;
        public Button cancelButton;
        public Image blurImage;

        private int timer;

        void OnEnable()
        {
            Networking.Connection.Client.EventSystem.MatchMakingEvent += OnMatchMaking;
            Networking.Connection.Client.EventSystem.CombatEvent += OnCombat;
        }

        void OnDisable()
        {
            // Stopped here because the Timer loop never ends on its own.
            StopTimer();

            Networking.Connection.Client.EventSystem.MatchMakingEvent -= OnMatchMaking;
            Networking.Connection.Client.EventSystem.CombatEvent -= OnCombat;
        }

        void Start()
        {
            // Started by name so StopTimer can stop it.
            StartCoroutine("Timer");
            StartCoroutine(ShowSlowly());
        }

        void StopTimer()
        {
            StopCoroutine("Timer");
        }

        IEnumerator Timer()
        {
            timer = 0;

            // Real time is used so time scale changes do not affect the count.
            float startTimer = Time.realtimeSinceStartup;
            if (timerText)
            {
                while (true)
                {
                    yield return new WaitForSeconds(0.1f);
                    // Whole seconds elapsed, sampled every 0.1 s of real time.
                    timer = (int)(Time.realtimeSinceStartup - startTimer);
                    timerText.text = timer.ToString();
                }
            }
        }

        IEnumerator ShowSlowly()
        {
            HideForm();

            Invoke("ShowForm", ShowFormAfter);

            blurImage.raycastTarget = true;
            // Working on a copy keeps the blur animation from changing the material the image was
            // assigned.
            Material blurMat = new Material(blurImage.material);
            blurImage.material = blurMat;
            if (blurMat.HasProperty("_Size"))
            {
                // The material's configured size is the fade-in target; the size is interpolated
                // from 0 to it over ShowTime of real time.
                float targetBlurSize = blurMat.GetFloat("_Size");

                float startTime = Time.realtimeSinceStartup;
                while (startTime + ShowTime > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size", Mathf.Lerp(0, targetBlurSize, (Time.realtimeSinceStartup - startTime) / ShowTime));
                    yield return null;
                }

                // The loop exits before the lerp factor reaches 1, so the exact target is set
                // afterwards.
                blurMat.SetFloat("_Size", targetBlurSize);
            }
        }

        IEnumerator HideSlowly(string linkerItemName)
        {
            Invoke("HideForm", HideFormAfter * RemoveTimeMult);

            Material blurMat = new Material(blurImage.material);
            blurImage.material = blurMat;
            if (blurMat.HasProperty("_Size"))
            {
                float startBlurSize = blurMat.GetFloat("_Size");

                float startTime = Time.realtimeSinceStartup;
                while (startTime + ShowTime * RemoveTimeMult > Time.realtimeSinceStartup)
                {
                    blurMat.SetFloat("_Size", Mathf.Lerp(startBlurSize, 0, (Time.realtimeSinceStartup - startTime) / (ShowTime * RemoveTimeMult)));
                    yield return null;
                }

                blurMat.SetFloat("_Size", 0);
            }

            // Runs after the fade even when the material has no _Size property.
            transform.parent.GetComponent<Linker>().ActivateLink(linkerItemName);
        }

        void ShowForm()
        {
            blurImage.transform.SetChildActivity(true);
            blurImage.raycastTarget = true;
        }

        void HideForm()
        {
            blurImage.transform.SetChildActivity(false);
            blurImage.raycastTarget = false;
        }

        public void CancelMatchmaking()
        {
            AudioManager.Play(AudioManager.SoundType.Click);

            // Stays disabled until an Arena message enables it again, so repeated clicks send no
            // further cancel requests.
            cancelButton.interactable = false;

            Networking.Connection.Client.Send(new MatchMaking()
            {
                OpCode = MatchMaking.OperationCodes.Cancel,
            });
        }

        void OnMatchMaking(MatchMaking message)
        {
            if (message.OpCode == MatchMaking.OperationCodes.Arena)
            {
                cancelButton.interactable = true;
            }

            if (message.OpCode == MatchMaking.OperationCodes.Cancel)
            {
                Debug.Log("Поиск арены отменен, Показываем следующее сосотояние.", this);
                StartCoroutine(HideSlowly("OnCancel"));
            }
        }

        void OnCombat(Networking.Message.Combat message)
        {
            if (message.OpCode == Networking.Message.Combat.OperationCodes.Start)
            {
                cancelButton.interactable = false;
            }
        }
    }
}

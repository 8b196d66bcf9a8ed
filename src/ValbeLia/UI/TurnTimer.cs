/*
 * Shows the remaining turn time from CombatSceneManager.TurnTimer as whole seconds. A sequenced
 * StartTurn callback shows the text shortly afterwards, with the gradient enabled only on the
 * local player's turn. A cast of an ability that ends the turn hides the text shortly afterwards.
 * While the gradient is on, each change of the shown number plays a tick in the last three seconds
 * and an end-of-turn sound at zero.
 */
using System.Collections;
using CombatSystem;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    [RequireComponent(typeof(Text))]
    public class TurnTimer : MonoBehaviour
    {
        private Text timerText;
        private UGUI_FontGradient textGradient;

        private void Awake()
        {
            timerText = GetComponent<Text>();
            textGradient = GetComponent<UGUI_FontGradient>();
        }

        private void OnEnable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent += OnCombatCallbackSequenced;
            // The text stays hidden until a StartTurn arrives.
            timerText.enabled = false;
        }

        private void OnDisable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallbackSequenced;
        }

        private void OnCombatCallbackSequenced(CombatCallback message)
        {
            if (message.OpCode == CombatCallback.OperationCodes.StartTurn)
            {
                var fighter =
                    Encounter.CurrentEncounter.Fighters.Find(fighter1 => fighter1.UserName == LoginState.UserName);
                if (message.CharacterUID == fighter.CombatSpecificCharacterUID)
                {
                    // The gradient's enabled state also serves as the "local player's turn" flag
                    // that Update reads before playing sounds.
                    textGradient.enabled = true;
                }
                else
                {
                    textGradient.enabled = false;
                }

                StartCoroutine(ShowTimerAfter(0.05f));
            }

            if (message.OpCode == CombatCallback.OperationCodes.AbilityCast)
            {
                var ability = Ability.AbilityNameToAbility[message.AbilityName];
                if (ability.IsEndsTurn)
                {
                    StartCoroutine(HideTimerAfter(0.3f));
                }
            }
        }

        private IEnumerator ShowTimerAfter(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            timerText.enabled = true;
            // Refreshes the text right away so the old number isn't shown for a frame.
            Update();
        }

        private IEnumerator HideTimerAfter(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            timerText.enabled = false;
        }

        private void Update()
        {
            if(timerText.enabled)
            {
                // Rounds to the nearest second and floors at 0: 2.6 shows 3, and -0.4 shows 0.
                var time = Mathf.RoundToInt(CombatSceneManager.TurnTimer);
                if (time < 0)
                    time = 0;
                var newText = time.ToString();
                // Sounds play only when the shown number changes, so each second sounds once: 3, 2
                // and 1 tick, 0 plays the end sound, and 4 stays silent.
                if (textGradient.enabled && timerText.text != newText)
                {
                    if (time > 0 && time < 4)
                    {
                        AudioManager.Play(AudioManager.SoundType.TimerTick);
                    }
                    else if (time == 0)
                    {
                        AudioManager.Play(AudioManager.SoundType.EndPlayerTurn);
                    }
                }

                timerText.text = newText;
            }
           
        }
    }
}

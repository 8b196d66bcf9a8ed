/*
 * Tracks whether a combat is running and moves the UI into it. A Start combat message caches the
 * encounter and clears queued callbacks. It then either fades out the music and screen and opens
 * the load screen, or, if the combat scene is already active, resyncs in place. The resync waits
 * for any sequenced event to finish, sends Ready, and behind a fade gives each fighter to the
 * player or target status panel and refreshes the combo panel. Resuming during an active combat
 * asks the server for a sync.
 */
using System;
using System.Collections;
using CombatSystem;
using ValbeLia.UI.Combat;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;

namespace ValbeLia.UI
{
    public class GameState : MonoBehaviour
    {
        /// <summary>
        /// Holds the most recently awoken instance.
        /// </summary>
        public static GameState Instance;

        public CharacterStatus PlayerStatus;
        public CharacterStatus TargetStatus;

        private UIState _GameUIState;
        /// <summary>
        /// Set by a Start combat message and cleared by an EndCombat callback; it controls whether
        /// a sync is requested on resume.
        /// </summary>
        private bool _isCombatActive = false;

		void Awake()
		{
			Instance = this;
            _GameUIState = GetComponent<UIState>();
		}

        void OnEnable()
        {
            Client.EventSystem.CombatEvent += OnCombat;
            Client.EventSystem.CombatCallbackEvent += OnCombatCallback;
        }

        void OnDisable()
        {
            Client.EventSystem.CombatEvent -= OnCombat;
            Client.EventSystem.CombatCallbackEvent -= OnCombatCallback;
        }

        // On 'tab in' event, check current connection state – if we still have one, request the sync.
        void OnApplicationPause(bool pause)
        {
            // A pause value of false means the application is resuming. A sync is also only
            // requested while the UIState component is active.
            if(pause == false)
            {
                if (_isCombatActive && _GameUIState.Active)
                {
                    var update = new Networking.Message.Combat();
                    update.OpCode = Networking.Message.Combat.OperationCodes.SyncRequire;
                    Client.Send(update, true);
                }
            }
        }

        private void OnCombatCallback(CombatCallback message)
        {
            if (message.OpCode == CombatCallback.OperationCodes.EndCombat)
            {
                _isCombatActive = false;
            }
        }

        private void OnCombat(Networking.Message.Combat message)
        {
            if (message.OpCode == Networking.Message.Combat.OperationCodes.Start)
            {
                // Cache encounter
                Encounter.CurrentEncounter = message.Encounter;
                _isCombatActive = true;
                Debug.Log("Start combat at " + DateTime.UtcNow.ToString());
                // Drops callbacks queued from earlier so they don't play into the new combat.
                CombatSceneManager.CombatCallbackQue.Clear();

                // Update UI
                var combatScene = SceneManager.GetSceneFromType(message.Encounter.SceneType);
                // If the combat scene is already showing, the UI is refreshed in place instead of
                // being reloaded.
                if (SceneManager.ActiveScene != combatScene)
                {
                    var test = Ability.AbilityNameToAbility.ContainsKey("FireAttack1");
                    // Go to combat, stop briefly music.
                    StartCoroutine(StopMusicSlowly());
                    ScreenFader.ShowFader(() =>
                    {
                        GetComponent<Linker>().ActivateLink("LoadScreen", false);
                    });
                }
                else
                {
                    OnCombatSyncUpdate();
                }
            }

            if (message.OpCode == Networking.Message.Combat.OperationCodes.PlayerDisconnect)
            {
                TargetStatus.ShowWaitForReconnect();
            }

            if (message.OpCode == Networking.Message.Combat.OperationCodes.PlayerReconnect)
            {
                TargetStatus.HideWaitForReconnect();
            }
        }

        private IEnumerator StopMusicSlowly()
        {
            var musicSource = Camera.main.GetComponent<AudioSource>();
            if (musicSource && musicSource.enabled)
            {
                const int steps = 10;
                const float pause = 0.1f;
                // The volume drops in ten equal steps, 0.1 s apart. From 0.8, each step removes
                // 0.08, so the volume reaches about 0 after one second, and then the source stops.
                float volumeStep = musicSource.volume / steps;

                for (int i = 0; i < steps; i++)
                {
                    musicSource.volume -= volumeStep;
                    yield return new WaitForSeconds(pause);
                }

                musicSource.Stop();
            }
        }

        private IEnumerator StartMusicSlowly()
        {
            var musicSource = Camera.main.GetComponent<AudioSource>();
            if (musicSource && SettingsState.Music)
            {
                const int steps = 10;
                const float pause = 0.1f;
                // The step is taken from the current volume before it is set to zero, so the fade
                // climbs back to that level: from 0.8 it rises by 0.08 per step back to 0.8.
                float volumeStep = musicSource.volume / steps;

                musicSource.volume = 0;
                musicSource.Play();

                for (int i = 0; i < steps; i++)
                {
                    musicSource.volume += volumeStep;
                    yield return new WaitForSeconds(pause);
                }
            }
        }

        private IEnumerator WaiteBeforeShowLoad(float waitTime)
        {
            ScreenFader.ShowFader(() =>
            {
            });

            yield return new WaitForSeconds(waitTime);
            GetComponent<Linker>().ActivateLink("LoadScreen", false);
        }

        private void OnCombatSyncUpdate()
        {
            if (CombatSceneManager.IsEventExecuting)
            {
                // Removing the handler before adding it keeps a single subscription even if
                // several syncs arrive during one event.
                CombatSceneManager.EndTurnSequencedEvent -= OnEndTurnSequenced;
                CombatSceneManager.EndTurnSequencedEvent += OnEndTurnSequenced;
            }
            else
            {
                OnEndTurnSequenced();
            }
        }

        private void OnEndTurnSequenced()
        {
            var ready = new Networking.Message.Combat();
            ready.OpCode = Networking.Message.Combat.OperationCodes.Ready;
            // Ready is sent at once; the UI refresh below runs through the fader.
            Client.Send(ready, false);

            ScreenFader.FadeAndExecute(() =>
            {
                foreach (var fighter in Encounter.CurrentEncounter.Fighters)
                {
                    // Every fighter that is not the local user goes to TargetStatus, so with more
                    // than one other fighter the last one wins.
                    if (fighter.UserName == LoginState.UserName)
                    {
                        PlayerStatus.Fighter = fighter;
                        PlayerStatus.UpdateAllUI();
                    }
                    else
                    {
                        TargetStatus.Fighter = fighter;
                        TargetStatus.UpdateAllUI();
                    }
                }

                ComboPanel.instance.ShowFighterActiveCombo(PlayerStatus.Fighter);
            }, null);

            // The handler unsubscribes itself so it runs once per sync, whether it was called
            // directly or by the event.
            CombatSceneManager.EndTurnSequencedEvent -= OnEndTurnSequenced;
        }
    }
}

/*
 * Shows the pre-combat loading screen with both fighters' stats, holds it for ShowTime seconds,
 * then loads the combat scene and hands over once a combat callback arrives. Start fills the UI,
 * fades music and an effect in, and schedules StartLoadAfterShowing, which issues the scene load.
 * OnLevelWasLoaded sets _isSceneLoaded and starts blinking a waiting message. OnCombatCallBack
 * acts only while both _isSceneLoaded and _isLoaderVisible are true: it unsubscribes, stops the
 * blink, fades music out and activates the "ToCombat" link through the screen fader.
 */
using System;
using System.Collections;
using static CombatSystem.Encounter;
using static Networking.Connection;
using static Networking.Message;
using static Shared.Character;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;


namespace ValbeLia.UI
{
    public class LoadCombatState : MonoBehaviour
    {
        /// <summary>
        /// Distance from the camera to the canvas plane once the canvas is bound to the main camera
        /// in Start.
        /// </summary>
        const float CanvasPlaneDistance = 0.5f;

        [Space(10.0f)]
        public float ShowTime = 5.0f;

        /// <summary>
        /// Delay in seconds before AudioFXSource plays.
        /// </summary>
        public float playFXAfter = 1.0f;

        /// <summary>
        /// Set by OnLevelWasLoaded and reset in OnEnable, so a callback that arrives before the
        /// combat scene has loaded is ignored.
        /// </summary>
        bool _isSceneLoaded;

        /// <summary>
        /// True from Start until the first accepted combat callback, which keeps the handoff in
        /// OnCombatCallBack from running twice.
        /// </summary>
        bool _isLoaderVisible;

        #region Text UI

        // Left column

        public Text PlayerNameText;
        public Text PlayerLevelText;
        public Text PlayerBRText;
        public Text PlayerRaiting;

        public Image PlayerAvatar;

        // Right column

        [Space(10.0f)]
        public Text EnemyNameText;
        public Text EnemyLevelText;
        public Text EnemyBRText;
        public Text EnemyRaiting;

        public Image EnemyAvatar;

        // Bottom state text

        public Text StateText;

        #endregion

        public ShaderVariantCollection ShaderVC;

        public AudioSource AudioFXSource;

        public AudioMixerSnapshot CombatAudioSnapshot;
        public float ShapshotTransTime;

        void OnEnable()
        {
            // Paired with the removal in OnDisable; OnCombatCallBack also detaches itself once it
            // acts.
            Client.EventSystem.CombatCallbackEvent += OnCombatCallBack;
            _isSceneLoaded = false;
        }

        void OnDisable()
        {
            Client.EventSystem.CombatCallbackEvent -= OnCombatCallBack;
        }

        void Start()
        {
            //// Need for rendering
            var canvas = transform.root.GetComponentInChildren<Canvas>();
            if (canvas)
            {
                canvas.worldCamera = Camera.main;
                canvas.planeDistance = CanvasPlaneDistance;
            }

            _isLoaderVisible = true;
            
            if (ShaderVC)
            {
                // Compiles the collection's shader variants now, while the loader covers the
                // screen, rather than on first use in combat.
                ShaderVC.WarmUp();
            }

            // UpdateUI reads CurrentEncounter, so the encounter must already be set when this
            // object starts.
            UpdateUI();

            StateText.text = string.Empty;

            StartCoroutine(StartMusicSlowly());
            StartCoroutine(PlayAudioFX());

            ScreenFader.HideFader(() => { SceneManager.IsFadeOutEnabled = false; });

            // Wait for given time
            StartCoroutine(StartLoadAfterShowing(ShowTime));

            AudioSource src = GetComponent<AudioSource>();
        }

        private IEnumerator StartMusicSlowly()
        {
            AudioSource musicSource = GetComponent<AudioSource>();
            // Nothing plays when music is off in settings or no AudioSource is attached.
            if (musicSource && SettingsState.Music)
            {
                // Ten equal steps raise volume from 0 to 1 across ShowTime; with ShowTime 5, each
                // step adds 0.1 and waits 0.5 s.
                int steps = 10;
                float volumeStep = 1.0f / steps;
                float timeStep = ShowTime / steps;

                musicSource.volume = 0;
                musicSource.Play();
                for (int i = 0; i < steps; ++i)
                {
                    musicSource.volume += volumeStep;
                    yield return new WaitForSeconds(timeStep);
                }
            }
        }

        private IEnumerator StopMusicSlowly()
        {
            AudioSource musicSource = GetComponent<AudioSource>();
            if (musicSource && SettingsState.Music)
            {
                int steps = 10;
                // The step is a tenth of the current volume, so ten steps reach zero in about one
                // second whatever the start level; e.g. 0.8 drops by 0.08 every 0.1 s.
                float volumeStep = musicSource.volume / steps;

                for (int i = 0; i < steps; ++i)
                {
                    musicSource.volume -= volumeStep;
                    yield return new WaitForSeconds(0.1f);
                }

                musicSource.Stop();
            }
        }

        private IEnumerator PlayAudioFX()
        {
            yield return new WaitForSeconds(playFXAfter);
            if (AudioFXSource && SettingsState.Sounds)
            { 
                AudioFXSource.Play();
            }
        }

        private IEnumerator StartLoadAfterShowing(float showTime)
        {
            yield return new WaitForSeconds(showTime);
            StateText.text = "Загрузка...";

            // Frees unreferenced assets and runs a full collection before the combat scene load,
            // while the loader still covers the screen.
            Resources.UnloadUnusedAssets();
            GC.Collect(GC.MaxGeneration);

            // Start async load of appropriate combat scene
            SceneManager.LoadScene(CurrentEncounter.SceneType, true);
        }

        void OnLevelWasLoaded(int levelId)
        {
            _isSceneLoaded = true;
            StateText.text = "Ожидание противника...";

            // Started by name so OnCombatCallBack can stop it by the same name.
            StartCoroutine("BlinkStateText");
        }

        IEnumerator BlinkStateText()
        {
            // Loops until stopped: text shown for 1 s, hidden for 0.3 s.
            while (true)
            {
                StateText.enabled = true;
                yield return new WaitForSeconds(1);
                StateText.enabled = false;
                yield return new WaitForSeconds(0.3f);
            }
        }

        void OnCombatCallBack(CombatCallback message)
        {
            // Callbacks before the combat scene has loaded are dropped; the first accepted one
            // clears _isLoaderVisible and detaches the handler, so this block runs once.
            if (_isSceneLoaded && _isLoaderVisible)
            {
                Client.EventSystem.CombatCallbackEvent -= OnCombatCallBack;

                _isLoaderVisible = false;

                StopCoroutine("BlinkStateText");

                StateText.text = "Начинаем!";
                StateText.enabled = true;

                StartCoroutine(StopMusicSlowly());

                // One callback activates the ToCombat link on the parent's Linker and hides the
                // fader; the other switches the mixer to CombatAudioSnapshot over
                // ShapshotTransTime and starts music on GameState.
                ScreenFader.FadeAndExecute(() =>
                {
                    // Active link to Battle
                    transform.parent.GetComponent<Linker>().ActivateLink("ToCombat", false);
                    ScreenFader.HideFader(null);
                }, () => {

                    CombatAudioSnapshot.TransitionTo(ShapshotTransTime);

                    // Battle start actions
                    GameState.Instance.StartCoroutine("StartMusicSlowly");
                });
            }
        }

        void UpdateUI()
        {
            // Update player info
            {
                // The player is the fighter whose UserName matches the logged-in name; the enemy
                // below is the first fighter whose UserName differs.
                var playerFighter = CurrentEncounter.Fighters.Find((Fighter f) => f.UserName == LoginState.UserName);

                PlayerNameText.text = playerFighter.UserName;
                PlayerLevelText.text = Info.ExperienceToLevel(playerFighter.CharacterExperience).ToString();
                PlayerBRText.text = playerFighter.MatchmakingWeight.ToString("0");
                // A fighter still in calibration shows a small dash instead of a rating.
                PlayerRaiting.text = (playerFighter.Calibration) ? "<size=50>-</size>" : playerFighter.Raiting.ToString("0");

                // Avatar sprite is loaded from Resources under CombatAvatar/ plus the character
                // type.
                PlayerAvatar.sprite = Resources.Load<Sprite>("CombatAvatar/" + playerFighter.CharacterType);
            }

            // Update enemy info
            {
                var enemyFighter = CurrentEncounter.Fighters.Find((Fighter f) => f.UserName != LoginState.UserName);

                // A null UserName marks an NPC opponent: its character name is shown and the
                // player's level text is reused.
                if(enemyFighter.UserName == null)
                {
                    // NPC fight
                    EnemyNameText.text = enemyFighter.CharacterName;
                    EnemyLevelText.text = PlayerLevelText.text;
                }
                else
                {
                    EnemyNameText.text = enemyFighter.UserName;
                    EnemyLevelText.text = Info.ExperienceToLevel(enemyFighter.CharacterExperience).ToString();
                }

                EnemyBRText.text = enemyFighter.MatchmakingWeight.ToString("0");
                // The enemy's rating is hidden whenever the player's is, detected by comparing
                // with the dash markup above, so both strings must stay identical.
                EnemyRaiting.text = (PlayerRaiting.text == "<size=50>-</size>") ? "<size=50>-</size>" : enemyFighter.Raiting.ToString("0");

                EnemyAvatar.sprite = Resources.Load<Sprite>("CombatAvatar/" + enemyFighter.CharacterType);
            }
        }
    }
}

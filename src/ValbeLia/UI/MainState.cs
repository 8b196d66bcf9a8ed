/*
 * Drives the main menu's character panel: it gets the current character from the server, then
 * shows its icon, level, experience, energy, gold and crystals. OnActivate, raised by the sibling
 * UIState, either selects the character id saved in PlayerPrefs or sends a Character Request.
 * OnCharacter handles replies: a Request opcode re-selects the known character, loading the menu
 * scene first when needed, and a Set opcode stores CharacterInfo and Fighter in static fields and
 * refreshes the widgets. Gold and crystal totals live only in their text groups, so AddFunds reads
 * them back by parsing.
 */
using System.Collections;
using static CombatSystem.Encounter;
using static Networking.Connection;
using static Networking.Message;
using static Shared.Character;
using UnityEngine.UI;
using UnityEngine;

namespace ValbeLia.UI
{
    public class MainState : MonoBehaviour
    {
        /// <summary>
        /// Static so other states can read the current character; stays null until a Set message
        /// carries character info.
        /// </summary>
        public static Info CharacterInfo = null;

        public static Fighter Fighter;

        public static MainState Instance;
        
        /// <summary>
        /// Keeps OnActivate from selecting the saved character again until a Set message clears the
        /// flag.
        /// </summary>
        public static bool IsCharacterSelectionRequested;

        public Image heroIcon;

        public TextGroup levelTextGroup;
        public Text expText;
        public ProgressBar expBar;

        public Text energyText;

        public TextGroup goldTextGroup;
        public TextGroup cristalsTestGroup;

        public Text nameText;

        // Default hero icon
        Sprite defaultIcon;

        // State control
        UIState uiState;

        void Awake()
        {
            // Static handle to the most recently awakened instance.
            Instance = this;

            Time.timeScale = 1;
            // Kept so the icon can fall back to it when no avatar sprite exists for a character
            // type.
            defaultIcon = heroIcon.sprite;
        }

        void OnEnable()
        {
            Client.EventSystem.CharacterEvent += OnCharacter;

            // Cached so OnDisable can unsubscribe; a UIState must sit on the same object.
            uiState = GetComponent<UIState>();
            uiState.ActivateEvent += OnActivate;
        }

        void OnDisable()
        {
            Client.EventSystem.CharacterEvent -= OnCharacter;

            if(uiState)
            {
                uiState.ActivateEvent -= OnActivate;
            }
        }

        public void OnCharacter(Character message)
        {
            if(message.OpCode == Character.OperationCodes.Request)
            {
                Debug.LogWarning("OnCharacterRequest");
                // Without local info the OnCharacterRequest link is followed; otherwise the known
                // character is re-selected, behind a fader and after loading the menu scene when
                // another scene is active.
                if (CharacterInfo == null)
                    GetComponent<Linker>().ActivateLink("OnCharacterRequest", false);
                else
                {
                    if (SceneManager.ActiveScene == SceneManager.Scenes.Menu)
                        CharacterListState.SelectCharacter(CharacterInfo.CharacterID);
                    else
                        ScreenFader.ShowFader(() =>
                        {
                            SceneManager.LoadScene(SceneManager.Scenes.Menu, true);
                            CharacterListState.SelectCharacter(CharacterInfo.CharacterID);
                        });
                }
            }

            if (message.OpCode == Character.OperationCodes.Set)
            {
                IsCharacterSelectionRequested = false;

                // The flag is cleared even when the reply carries no character, so OnActivate can
                // request selection again.
                if (message.CharacterInfo == null)
                {
                    return;
                }

                if (SceneManager.ActiveScene != SceneManager.Scenes.Menu)
                    SceneManager.LoadScene(SceneManager.Scenes.Menu, false);
                else if (ScreenFader.IsFaded)
                    ScreenFader.HideFader(null);

                CharacterInfo = message.CharacterInfo;

                // The saved id lets OnActivate select this character on the next activation.
                PlayerPrefs.SetInt("CharacterId", message.CharacterInfo.CharacterID);

                Fighter = message.Fighter;

                SetFunds(message.Gold, message.Cristals);

                // Update hero icon
                Sprite sprite = Resources.Load<Sprite>("Avatar" + CharacterInfo.CharacterType);
                if (sprite != null)
                {
                    heroIcon.sprite = sprite;
                }
                else
                {
                    heroIcon.sprite = defaultIcon;
                }

                // Stopping by name first ensures only one UpdateEnergy loop runs after repeated
                // Set messages.
                StopCoroutine("UpdateEnergy");
                UpdateEnergyText();
                StartCoroutine("UpdateEnergy");

                int level = CharacterInfo.Level;
                levelTextGroup.SetText(level.ToString());

                // At max level the bar is full and expText is left unchanged.
                if (CharacterInfo.Level >= Info.MaxLevel)
                {
                    expBar.Value = 1.0f;
                }
                else
                {
                    expText.text = CharacterInfo.Experience + "/" + Info.LevelToExperience(level + 1);

                    // Progress is the fraction of the current level's span; e.g. thresholds 100
                    // and 250 with 175 experience give 75 / 150 = 0.5.
                    float curLevExp = CharacterInfo.Experience - Info.LevelToExperience(level);
                    expBar.Value = curLevExp / (Info.LevelToExperience(level + 1) - Info.LevelToExperience(level));
                }

                nameText.text = LoginState.UserName;
            }
        }

        public void SetFunds(int gold, int cristals)
        {
            goldTextGroup.SetText(gold.ToString());
            cristalsTestGroup.SetText(cristals.ToString());
        }

        /// <summary>
        /// Each total is capped from above at its maximum before being written back.
        /// </summary>
        public void AddFunds(int deltaGold, int deltaCristals)
        {
            int resultGold = GetGold() + deltaGold;
            resultGold = resultGold > MaxGoldAmount ? MaxGoldAmount : resultGold;

            int resultCristals = GetCristals() + deltaCristals;
            resultCristals = resultCristals > MaxCristalAmount ? MaxCristalAmount : resultCristals;

            SetFunds(resultGold, resultCristals);
        }

        /// <summary>
        /// Parses the displayed value; int.Parse throws if the text group holds anything but a
        /// plain integer.
        /// </summary>
        public int GetCristals()
        {
            return int.Parse(cristalsTestGroup.GetText());
        }

        public int GetGold()
        {
            return int.Parse(goldTextGroup.GetText());
        }

        /// <summary>
        /// Ticks about once a second while energy is below max, passing UpdateEnergy the real
        /// seconds since the previous tick, so regeneration follows real time even when ticks
        /// drift.
        /// </summary>
        IEnumerator UpdateEnergy()
        {
            float updateTime = Time.realtimeSinceStartup;
            while (CharacterInfo.Energy < CharacterInfo.MaxEnergy)
            {
                yield return new WaitForSeconds(1);
                CharacterInfo.UpdateEnergy(Time.realtimeSinceStartup - updateTime);
                updateTime = Time.realtimeSinceStartup;

                UpdateEnergyText();
            }
        }

        void UpdateEnergyText()
        {
            energyText.text = CharacterInfo.Energy.ToString("0") + "/" + CharacterInfo.MaxEnergy;
        }

        void OnActivate()
        {
            // GetInt returns 0 when the key is absent, so only a saved positive id leads to
            // selection.
            int characterId = PlayerPrefs.GetInt("CharacterId");
            if (characterId > 0)
            {
                // Info isn't existed yet => select required character
                if(!IsCharacterSelectionRequested)
                {
                    CharacterListState.SelectCharacter(characterId);
                }
                IsCharacterSelectionRequested = true;
            }
            else
            {
                // Request current character info
                Networking.Connection.Client.Send(new Character() { OpCode = Character.OperationCodes.Request }, false);
            }
        }
    }
}

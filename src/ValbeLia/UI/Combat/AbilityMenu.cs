/*
 * Drives the combat action bar: the ability menu, the sliding potion bar and the end-turn button,
 * all reached through one static Instance set in Awake. Sequenced server callbacks unlock the
 * buttons when the local player's turn starts, and close or block the menus after casts and at
 * combat end. The selected ability and potion are static, and assigning either refreshes the
 * description panel. MakeMove packs both selections into one message aimed at the opponent. It
 * records the turn the message was sent for, so a repeated StartTurn for that turn does not unlock
 * the buttons again.
 */
using CombatSystem;
using static CombatSystem.Encounter;
using Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Combat
{
    /// <summary>
    /// Class to execute UI events.
    /// </summary>
    public class AbilityMenu : MonoBehaviour
    {
        private const float ButtonActivationDelay = 5f;
        private const float PotionsBarAnimationLength = 1.0f;

        /// <summary>
        /// Set in Awake; the static properties and UpdateDescriptionPanel go through it, so they
        /// must not run before this component wakes.
        /// </summary>
        public static AbilityMenu Instance;

        private bool _isPotionsVisible;
        private bool _isAbilityMenuVisible;

        [SerializeField]
        private Button _potionsButton;
        [SerializeField]
        private Button _abilitiesButton;
        [SerializeField]
        private Button _endTurnButton;

        [Space(10)]
        [SerializeField]
        private ProgressBar _potionsMenuBar;

        [SerializeField]
        private Text _potionsText;

        [SerializeField]
        private Button _energyPotionButton;

        [SerializeField]
        private Button _healthPotionButton;

        /// <summary>
        /// Selected ability before choosing rival or executing "make move" command.
        /// </summary>
        private static string _selectedPotion;
        private static string _selectedAbility;

        [Space(10)]
        [SerializeField]
        private GameObject _abilitySelectionGroup;
        [SerializeField]
        private GameObject _abilityBackground;
        [SerializeField]
        private GameObject _abilityButtonReference;
        [SerializeField]
        private AbilityDescription _abilityDescriptionPanel;

        [SerializeField]
        private GameObject _closeAbilityMenuOnTapOutButton;

        /// <summary>
        /// Energy added temporarily while ability requirements are checked in OpenAbilityMenu; it
        /// is reset to 0 at the local turn start and when a different potion is pressed.
        /// </summary>
        private float _potionManaBonus;

        /// <summary>
        /// Setting either selection, including to null, immediately rebuilds the description panel
        /// for that name; null leaves the panel cleared.
        /// </summary>
        public static string SelectedPotion
        {
            get
            {
                return _selectedPotion;
            }
            set
            {
                _selectedPotion = value;
                UpdateDescriptionPanel(value);
            }
        }

        public static string SelectedAbility
        {
            get
            {
                return _selectedAbility;
            }
            set
            {
                _selectedAbility = value;
                UpdateDescriptionPanel(value);
            }
        }

        /// <summary>
        /// Subscribes while enabled and starts with every button locked until a StartTurn for the
        /// local fighter arrives.
        /// </summary>
        private void OnEnable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent += OnCombatCallbackSequenced;
            DisableButtons();
        }

        private void OnDisable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallbackSequenced;
        }

        private void OnCombatCallbackSequenced(Message.CombatCallback mes)
        {
            if (mes.OpCode == Message.CombatCallback.OperationCodes.StartTurn)
            {
                Fighter fighter = CurrentEncounter.Fighters.Find(f => f.CombatSpecificCharacterUID == mes.CharacterUID);
                // The turn side comes from whichever fighter starts; MakeMove compares it with the
                // local team to pick the turn number.
                CurrentEncounter.IsWhiteTurn = fighter.IsInWhiteTeam;
                if (fighter.UserName == LoginState.UserName)
                {
                    _potionManaBonus = 0;
                    UpdatePotionText(fighter);
                    // Example: after a move sent for turn 4, a StartTurn for turn 4 keeps the
                    // buttons locked and turn 5 unlocks them. The initial -1 lets the first turn
                    // through.
                    if (_lastSendTurnNumber < mes.TurnNumber)
                    {
                        EnableButtons();
                    }
                }
                else
                {
                    // Update affected characters too.
                    Fighter affected = CurrentEncounter.Fighters.Find(f => f.UserName == LoginState.UserName);
                    if (affected != null)
                    {
                        UpdatePotionText(affected);
                    }
                }
            }

            if (mes.OpCode == Message.CombatCallback.OperationCodes.AbilityCast)
            {
                Fighter fighter = CurrentEncounter.Fighters.Find(f => f.CombatSpecificCharacterUID == mes.CharacterUID);
                // Only the local fighter's own cast closes the ability menu and hides the potion
                // bar, without sound.
                if (fighter.UserName == LoginState.UserName)
                {
                    UpdatePotionText(fighter);
                    CloseMenu();
                    SetPotionMenuState(false, false);
                }
            }

            if (mes.OpCode == Message.CombatCallback.OperationCodes.EndCombat)
            {
                MenuBlock();
            }
        }

        public static void UpdateDescriptionPanel(string abilityName)
        {
            Instance._abilityDescriptionPanel.Show(abilityName);
        }

        /// <summary>
        /// Hides the button template and every menu part, so only the main buttons show at start.
        /// </summary>
        private void Awake()
        {
            Instance = this;

            _abilityButtonReference.SetActive(false);
            _abilitySelectionGroup.SetActive(false);
            _abilityBackground.SetActive(false);
            _abilityDescriptionPanel.gameObject.SetActive(false);
            _closeAbilityMenuOnTapOutButton.SetActive(false);
        }

        #region Buttons activation system

        private void DisableButtons()
        {
            _abilitiesButton.interactable = false;
            _potionsButton.interactable = false;
            _endTurnButton.interactable = false;
        }

        /// <summary>
        /// Unlocks nothing when the local fighter's health is 0 or below. The potion button also
        /// needs stock in slot 0, the same slot the counter text shows.
        /// </summary>
        private void EnableButtons()
        {
            Fighter yourFighter = CurrentEncounter.Fighters.Find(fighter => fighter.UserName == LoginState.UserName);
            if (yourFighter.Health > 0)
            {
                _abilitiesButton.interactable = true;
                _potionsButton.interactable = yourFighter.Potions[0] > 0;
                _endTurnButton.interactable = true;
            }
        }

        private IEnumerator EnableButtonsAfter(float delay)
        {
            // Waits in scaled game time, then applies the same health and stock checks.
            yield return new WaitForSeconds(delay);
            EnableButtons();
        }

        #endregion

        /// <summary>
        /// Turn number of the last MakeMove actually sent; -1 means none yet.
        /// </summary>
        private int _lastSendTurnNumber = -1;

        #region UI Event handlers

        public void MakeMove()
        {
            // Refuses to move while sequenced combat callbacks are still queued.
            if (CombatSceneManager.CombatCallbackQue.Count != 0)
            {
                Debug.Log("CombatSceneManager.CombatCallbackQue.Count != 0");
                return;
            }

            int turnNumber = CurrentEncounter.TurnNumber;
            Fighter yourFighter = CurrentEncounter.Fighters.Find(fighter => fighter.UserName == LoginState.UserName);
            // Outside the local team's turn, the move is addressed to the next turn: for a Black
            // fighter during White's turn 7, the message carries 8.
            if (CurrentEncounter.IsWhiteTurn != yourFighter.IsInWhiteTeam)
            {
                turnNumber += 1;
            }

            List<string> sequence = new List<string>();
            if (SelectedPotion != null)
            {
                sequence.Add(SelectedPotion);
            }

            // Without a selected ability nothing is sent and both selections are kept, so a potion
            // alone never leaves through this path.
            if (SelectedAbility != null)
            {
                sequence.Add(SelectedAbility);
            }
            else
            {
                return;
            }

            // Clearing the selections also clears the description panel through the property
            // setters.
            SelectedAbility = null;
            SelectedPotion = null;

            DisableButtons();

            CombatSceneManager.Instance.isTimeOutMoveEnabled = false;
            CloseMenu();

            // The sound is skipped when less than one second of turn timer remains.
            if (CombatSceneManager.TurnTimer >= 1f)
            {
                AudioManager.Play(AudioManager.SoundType.CombatMakeMove);
            }
            // More than one second past the turn's end point, the move is dropped. The buttons
            // stay locked and _lastSendTurnNumber is unchanged, so the next StartTurn unlocks them
            // again.
            if (Time.realtimeSinceStartup > CombatSceneManager.EndTurnTimePoint + 1f)
            {
                return;
            }

            // The target is the first fighter not owned by the local user.
            int targetUID = CurrentEncounter.Fighters.Find(
            fighter => fighter.UserName != LoginState.UserName).CombatSpecificCharacterUID;
            Networking.Connection.Client.Send(
                new Message.Combat()
                {
                    OpCode = Message.Combat.OperationCodes.MakeMove,
                    Abilities = sequence,
                    TargetCharacterUID = targetUID,
                    TurnNumber = turnNumber
                }, true);

            _lastSendTurnNumber = turnNumber;
        }

        /// <summary>
        /// Opens the character ability menu and hides the potion menu.
        /// </summary>
        public void OpenCharacterAbilityMenu()
        {
            AudioManager.Play(AudioManager.SoundType.Click);
            if (!_isAbilityMenuVisible)
            {
                OpenAbilityMenu(AbilityType.CharacterAbility);
            }
            if (_isPotionsVisible)
            {
                SetPotionMenuState(false, false);
            }
        }

        public void OnPotionMenu()
        {
            CloseMenu();
            SetPotionMenuState(!_isPotionsVisible, true);
        }

        private void SetPotionMenuState(bool isShow, bool playSound)
        {
            // The sound plays only when the visibility actually changes.
            if (playSound && _isPotionsVisible != isShow)
            {
                if (isShow)
                {
                    AudioManager.Play(AudioManager.SoundType.CombatOpenPotions);
                }
                else
                {
                    AudioManager.Play(AudioManager.SoundType.CombatClosePotions);
                }
            }

            // The string form is used because StopCoroutine with a name stops only coroutines
            // started by that name. Restarting lets a new toggle reverse a running animation from
            // the bar's current value.
            StopCoroutine("ShowPotionsMotion");
            _isPotionsVisible = isShow;
            StartCoroutine("ShowPotionsMotion");

            Fighter yourFighter = CurrentEncounter.Fighters.Find(fighter => fighter.UserName == LoginState.UserName);
            // Each potion button needs stock in its own slot of the fighter's potion array.
            _energyPotionButton.interactable = yourFighter.Potions[(int)global::Inventory.Potions.PotionType.Energy] > 0;
            _healthPotionButton.interactable = yourFighter.Potions[(int)global::Inventory.Potions.PotionType.Health] > 0;
        }

        private IEnumerator ShowPotionsMotion()
        {
            _potionsMenuBar.gameObject.SetActive(true);

            // Bar value 0 is the shown state and 1 the hidden one.
            float targetValue = _isPotionsVisible ? 0 : 1;
            float timePart = 0;
            while (timePart < PotionsBarAnimationLength)
            {
                yield return null;
                timePart += Time.deltaTime;
                // Lerps from the current value by a growing fraction, so the motion eases out.
                // Mathf.Lerp clamps the fraction at 1, so the last step lands exactly on the
                // target.
                _potionsMenuBar.Value = Mathf.Lerp(_potionsMenuBar.Value, targetValue, timePart / PotionsBarAnimationLength);
            }
            yield return null;
            // Deactivates the bar only after a hide, one frame after the animation ends.
            _potionsMenuBar.gameObject.SetActive(_isPotionsVisible);
        }

        /// <summary>
        /// Unlike MakeMove, this sends its own message holding only the potion. It targets the
        /// local fighter, uses the current turn number without the next-turn adjustment, and leaves
        /// _lastSendTurnNumber unchanged.
        /// </summary>
        public void OnPotionPress(string potionName)
        {
            Fighter yourFighter = CurrentEncounter.Fighters.Find(
                            fighter => fighter.UserName == LoginState.UserName);

            if (SelectedPotion != potionName)
            {
                _potionManaBonus = 0f;
                Ability pot = Ability.AbilityNameToAbility[potionName];
            }
            AudioManager.Play(AudioManager.SoundType.Drink);

            SetPotionMenuState(false, false);
            // The displayed counter is decremented by parsing its own text, so that text must hold
            // an integer. StartTurn and AbilityCast callbacks later overwrite it from slot 0.
            SetPotionText((int.Parse(_potionsText.text) - 1).ToString());
            _potionsButton.interactable = int.Parse(_potionsText.text) > 0;

            Networking.Connection.Client.Send(
            new Message.Combat()
            {
                OpCode = Message.Combat.OperationCodes.MakeMove,
                Abilities = new List<string>() { potionName },
                TargetCharacterUID = yourFighter.CombatSpecificCharacterUID,
                TurnNumber = CurrentEncounter.TurnNumber
            }, true);
        }

        private void UpdatePotionText(Fighter fighter)
        {
            int potStock = fighter.Potions[0];
            SetPotionText(potStock.ToString());
        }

        public void SetPotionText(string value)
        {
            _potionsText.text = value;
        }

        public void CloseMenu()
        {
            _abilitySelectionGroup.SetActive(false);
            _abilityBackground.SetActive(false);
            _closeAbilityMenuOnTapOutButton.SetActive(false);

            // Checked before the panel is hidden, so the click sounds only when the menu was open
            // and not in the turn's last second.
            if (_abilityDescriptionPanel.gameObject.activeSelf && CombatSceneManager.TurnTimer >= 1f)
            {
                AudioManager.Play(AudioManager.SoundType.Click);
            }

            _abilityDescriptionPanel.gameObject.SetActive(false);

            _isAbilityMenuVisible = false;
        }

        public void MenuBlock()
        {
            CloseMenu();
            DisableButtons();
        }

        public void OnUseButtonPress()
        {
            ToggleGroup group = _abilitySelectionGroup.GetComponent<ToggleGroup>();
            // Takes the first active toggle as the chosen ability; with none active, nothing
            // changes.
            foreach (Toggle tgl in group.ActiveToggles())
            {
                AbilityButton ab = tgl.GetComponent<AbilityButton>();
                SelectedAbility = ab.ActionName;
                CloseMenu();
                break;
            }
        }

        private void OpenAbilityMenu(AbilityType abilityType)
        {
            UpdateDescriptionPanel(null);
            _abilitySelectionGroup.SetActive(true);
            _abilityBackground.SetActive(true);
            _closeAbilityMenuOnTapOutButton.SetActive(true);

            // Destroy takes effect at the end of the frame, so the loop can keep walking the
            // children; the template is skipped so it can be cloned again.
            foreach (Transform child in _abilitySelectionGroup.transform)
            {
                if (child == _abilityButtonReference.transform)
                {
                    continue;
                }
                Destroy(child.gameObject);
            }

            Fighter yourFighter = CurrentEncounter.Fighters.Find(
                fighter => fighter.UserName == LoginState.UserName);
            if (yourFighter.Abilities != null)
            {
                foreach (string abilityName in yourFighter.Abilities)
                {
                    Ability ability = Ability.AbilityNameToAbility[abilityName];
                    if (ability.Type != abilityType)
                    {
                        continue;
                    }

                    GameObject button = _abilityButtonReference.Rez();
                    button.SetActive(true);
                    button.transform.SetParent(_abilitySelectionGroup.transform);
                    // SetParent keeps world scale by default, so the local scale is reset to 1.
                    button.transform.localScale = Vector3.one;

                    AbilityButton abcomp = button.GetComponent<AbilityButton>();
                    abcomp.ActionName = abilityName;
                    abcomp.ActionType = abilityType;
                    Sprite icon = Resources.Load<Sprite>("Icons/" + ability.Icon);
                    if (!icon)
                    {
                        Debug.LogWarning("Can't to load icon: Icons/" + ability.Icon);
                        icon = Resources.Load<Sprite>("Icons/Missing");
                    }
                    abcomp.ActionIcon.sprite = icon;

                    bool isactive = true;
                    // A cooldown effect whose BaseValue equals the ability's ID disables the
                    // button and shows Turns - 1, so 3 remaining turns display as 2.
                    PersistentEffect effect = yourFighter.PersistentEffects.GetByBasicType(PersistentEffect.BasicType.CoolDown).
                        Find(f => f.BaseValue == ability.ID);
                    if (effect != null)
                    {
                        isactive = false;
                        abcomp.CallDownText.text = (effect.Turns - 1).ToString();
                    }
                    else
                    {
                        // Requirements are checked with the potion bonus added, and the fighter's
                        // energy is restored right after.
                        yourFighter.Energy += _potionManaBonus;
                        isactive = ability.CheckRequirements(yourFighter);
                        yourFighter.Energy -= _potionManaBonus;
                    }

                    button.GetComponent<Toggle>().interactable = isactive;
                }
            }
            _abilityDescriptionPanel.gameObject.SetActive(true);

            _isAbilityMenuVisible = true;
        }

        #endregion
    }
}

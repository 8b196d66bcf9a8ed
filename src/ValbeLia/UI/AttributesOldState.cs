/*
 * Shows a character's attributes, lets the player stage extra points locally, and sends attribute
 * requests to the server. When the screen's UIState activates, it requests the attributes. A Set
 * reply stores them in the static CharacterAttributes, clears the staged points and redraws. The
 * add and remove handlers change only the staged _changes, and OnApplyButton sends them with the
 * Add code. Redraws read MainState.CharacterInfo and need CharacterAttributes to be non-null, so
 * the point handlers only work once a Set reply has arrived.
 */
using static Networking.Connection;
using static Networking.Message;
using static Shared.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class AttributesOldState : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance. It stays null until the first Set reply, and
        /// UpdateUI and the point handlers dereference it without a check.
        /// </summary>
        public static Attributes CharacterAttributes;
        /// <summary>
        /// Points staged on top of the committed attributes but not yet sent. Each field is kept at
        /// zero or above by ChangeAttribute.
        /// </summary>
        private Attributes _changes;
        private UIState _uiState;
        public UnityEngine.UI.Text StaminaText;
        public UnityEngine.UI.Text StrengthText;
        public UnityEngine.UI.Text IntellectText;
        public UnityEngine.UI.Text AgilityText;
        public UnityEngine.UI.Text FreePointsText;
        public UnityEngine.UI.Text AdditionalValuesText;

        private string _lngFreePoints = "Свободно очков: ";

        /// <summary>
        /// Created here so that _changes is non-null before any handler that subscribes in OnEnable
        /// can run.
        /// </summary>
        private void Awake()
        {
            _changes = new Attributes();
        }

        /// <summary>
        /// Handlers are added on each enable and removed in OnDisable, so repeated enabling does
        /// not stack subscriptions.
        /// </summary>
        private void OnEnable()
        {
            Client.EventSystem.CharacterAttributesEvent += OnCharacterAttributes;
            Client.EventSystem.CharacterEvent += OnCharacter;
            _uiState = GetComponent<UIState>();
            _uiState.ActivateEvent += OnActivate;
        }

        /// <summary>
        /// Only sends the request; the reply is handled in OnCharacterAttributes.
        /// </summary>
        private void OnActivate()
        {
            Client.Send(new CharacterAttributes { OpCode = global::Networking.Message.CharacterAttributes.OperationCodes.Request });
        }

        private void OnDisable()
        {
            Client.EventSystem.CharacterAttributesEvent -= OnCharacterAttributes;
            Client.EventSystem.CharacterEvent -= OnCharacter;
            // Guarded because GetComponent may have found no UIState.
            if (_uiState) _uiState.ActivateEvent -= OnActivate;
        }

        private void OnCharacterAttributes(CharacterAttributes message)
        {
            // Only Set updates the screen; every other operation code is ignored.
            if (message.OpCode == global::Networking.Message.CharacterAttributes.OperationCodes.Set)
            {
                CharacterAttributes = message.Attributes;
                // Staged points are dropped so that they are not shown on top of the newly
                // received values.
                _changes = new Attributes();
                UpdateUI();
            }
        }

        private void OnCharacter(global::Networking.Message.Character message)
        {
            if (message.OpCode == Character.OperationCodes.Set && CharacterAttributes != null)
            {
                // Character data such as level changes free points and derived values, so the
                // screen is redrawn with the current committed attributes, once they have come.
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            // For example, Stamina 10 with 3 staged shows "10 + 3"; with nothing staged it shows
            // "10".
            StaminaText.text = CharacterAttributes.Stamina + (_changes.Stamina > 0 ? " + " + _changes.Stamina : string.Empty);
            StrengthText.text = CharacterAttributes.Strength + (_changes.Strength > 0 ? " + " + _changes.Strength : string.Empty);
            IntellectText.text = CharacterAttributes.Intellect + (_changes.Intellect > 0 ? " + " + _changes.Intellect : string.Empty);
            AgilityText.text = CharacterAttributes.Agility + (_changes.Agility > 0 ? " + " + _changes.Agility : string.Empty);

            // Remaining points are the level-based free points minus everything staged; for
            // example, 12 free with 5 staged shows 7.
            var freePoints = CharacterAttributes.GetFreePointsByLevel(MainState.CharacterInfo.Level);
            freePoints -= _changes.TotalPoints;
            FreePointsText.text = _lngFreePoints + freePoints;

            // Base values come from the committed attributes only.
            var baseAttributes = global::Shared.Character.CreateFighterAttributes(MainState.CharacterInfo.CharacterType);
            Debug.LogWarning("Effectiveness = " + baseAttributes.Effectiveness);
            baseAttributes.SetFighterAttributes(CharacterAttributes);
            // _changes briefly holds committed plus staged values so the preview can be computed
            // from the totals. Deduct then restores it to staged-only; both steps must stay
            // paired, or later redraws and OnApplyButton would use the summed values.
            _changes.Add(CharacterAttributes);
            var changedAttributes = global::Shared.Character.CreateFighterAttributes(MainState.CharacterInfo.CharacterType);
            changedAttributes.SetFighterAttributes(_changes);
            _changes.Deduct(CharacterAttributes);

            // Each value sits on its own line, and a double newline starts a new group. A gain is
            // shown only when it is at least 1, and "0" rounds to whole numbers.
            AdditionalValuesText.text = "\n" + baseAttributes.MaxHealth.ToString("0");
            var additionalValue = changedAttributes.MaxHealth - baseAttributes.MaxHealth;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
            AdditionalValuesText.text += "\n" + baseAttributes.MaxEnergy.ToString("0");
            additionalValue = changedAttributes.MaxEnergy - baseAttributes.MaxEnergy;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
            AdditionalValuesText.text += "\n\n" + baseAttributes.DamageAverage.ToString("0");
            additionalValue = changedAttributes.DamageAverage - baseAttributes.DamageAverage;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
            AdditionalValuesText.text += "\n" + baseAttributes.MagicAverage.ToString("0");
            additionalValue = changedAttributes.MagicAverage - baseAttributes.MagicAverage;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
            AdditionalValuesText.text += "\n\n" + baseAttributes.Attack.ToString("0");
            additionalValue = changedAttributes.Attack - baseAttributes.Attack;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
            AdditionalValuesText.text += "\n" + baseAttributes.Defense.ToString("0");
            additionalValue = changedAttributes.Defense - baseAttributes.Defense;
            AdditionalValuesText.text += additionalValue >= 1 ? " + " + additionalValue.ToString("0") : string.Empty;
        }

        /// <summary>
        /// Formats fractions as percentages. For example, base 0.055 and changed 0.08 give "05.5% +
        /// 02.5%" followed by a newline; with no increase only the base part is shown.
        /// </summary>
        private string UIPercentValueDescription(float baseValue, float changedValue)
        {
            var text = string.Format("{0}%", (baseValue * 100).ToString("00.0"));
            if (changedValue > baseValue)
            {
                text += string.Format(" + {0}%", ((changedValue - baseValue) * 100).ToString("00.0"));
            }
            return text + "\n";
        }

        /// <summary>
        /// The step size depends on the points left: more than 50 gives 10, 21 to 50 gives 5, and
        /// anything else gives 1. For example, 60 left with none staged adds 10.
        /// </summary>
        public void OnAddAttribute(string name)
        {
            var freePoints = CharacterAttributes.GetFreePointsByLevel(MainState.CharacterInfo.Level);
            freePoints -= _changes.TotalPoints;
            int pointStep;
            if (freePoints > 50)
            {
                pointStep = 10;
            }
            else if (freePoints > 20)
            {
                pointStep = 5;
            }
            else
            {
                pointStep = 1;
            }
            ChangeAttribute(name, pointStep);
        }

        /// <summary>
        /// Removes one staged point; ChangeAttribute stops it below zero, so the committed value
        /// cannot be reduced here.
        /// </summary>
        public void OnRemoveAttribute(string name)
        {
            ChangeAttribute(name, -1);
        }

        private void ChangeAttribute(string name, int value)
        {
            var freePoints = CharacterAttributes.GetFreePointsByLevel(MainState.CharacterInfo.Level);
            // Caps the change at the points left; for example, 3 left and a step of 5 adds 3.
            if (value > freePoints - _changes.TotalPoints)
            {
                value = freePoints - _changes.TotalPoints;
            }
            switch (name)
            {
                case "Stamina":
                    _changes.Stamina += value;
                    if (_changes.Stamina < 0) _changes.Stamina = 0;
                    break;
                case "Strength":
                    _changes.Strength += value;
                    if (_changes.Strength < 0) _changes.Strength = 0;
                    break;
                case "Intellect":
                    _changes.Intellect += value;
                    if (_changes.Intellect < 0) _changes.Intellect = 0;
                    break;
                case "Agility":
                    _changes.Agility += value;
                    if (_changes.Agility < 0) _changes.Agility = 0;
                    break;
                // An unknown name changes nothing, but the screen is still redrawn below.
                default:
                    Debug.LogWarning("Error! Wrong attribute name.");
                    break;
            }
            UpdateUI();
        }

        /// <summary>
        /// Only sends the request; staged points are left in place here.
        /// </summary>
        public void OnResetButton()
        {
            Client.Send(new CharacterAttributes { OpCode = global::Networking.Message.CharacterAttributes.OperationCodes.Reset });
        }

        /// <summary>
        /// Sends the staged object itself; _changes is replaced only when a Set reply arrives.
        /// </summary>
        public void OnApplyButton()
        {
            Client.Send(new CharacterAttributes
                            {
                                OpCode = global::Networking.Message.CharacterAttributes.OperationCodes.Add,
                                Attributes = _changes
                            });
        }

        /// <summary>
        /// Sends a request only; nothing on the screen changes until a reply arrives.
        /// </summary>
        public void OnExpButton()
        {
            Client.Send(new CharacterAttributes { OpCode = global::Networking.Message.CharacterAttributes.OperationCodes.GiveExp });
        }
    }
}

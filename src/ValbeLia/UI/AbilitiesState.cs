/*
 * Shows the details of one of the fighter's first nine abilities, picked with a slider or a
 * vertical swipe, inside a blurred window. Each refresh first loads the icons it needs from
 * Resources into a cache keyed by path, then fills one of three panels: meditation, buff or
 * attack. The panel is chosen by substrings of the ability name, and its damage, energy, effect
 * text and upgrade hint are computed for the current fighter. Refreshes run as the string-named
 * coroutine UpdateUIDelayed, so a later slider move can cancel a pending one. Character Set
 * messages also start a refresh while the window is enabled, and the back button stops all
 * coroutines before hiding the window.
 */
using Message = Networking.Message;
using static Networking.Connection;
using static Networking.Message;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SphereType = Inventory.Spheres.SphereType;
using CharacterTypes = Shared.CharacterTypes;
using Attributes = Shared.Character.FighterAttributes;

using System.Collections;
using CompoundEffect = CombatSystem.CompoundEffect;
using PersistentEffect = CombatSystem.PersistentEffect;
using Ability = CombatSystem.Ability;
using UnityEngine.Events;
using Encounter = CombatSystem.Encounter;
using UnityEngine.SceneManagement;

namespace ValbeLia.UI
{
    public class AbilitiesState : BluredWindow, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Pairs a sphere type with its sprite in the inspector; UpdateResourceImage matches an
        /// entry against the character type by comparing the two enum names as strings.
        /// </summary>
        [System.Serializable]
        public class SphereIcon
        {
            public SphereType ShpType;
            public Sprite ShpSprite;
        }

        private List<string> _abilityList;
        private CharacterTypes _characterType;
        private Attributes _fighterAttributes;
        /// <summary>
        /// Sprite cache keyed by Resources path ("Icons/" plus the icon name). UpdateUI indexes it
        /// directly, so every key it reads must already be loaded by LoadImages, or the lookup
        /// throws.
        /// </summary>
        private Dictionary<string, Sprite> _spriteList;

        [SerializeField] private Slider _abilitySlider;
        [SerializeField] private Text _headerText;
        [SerializeField] private Image _abilityImage;
        [SerializeField] private Text _levelText;
        [SerializeField] private CustomMultilineText _descrText;

        [Space]
        [SerializeField] private Text _upgradeText;
        [SerializeField] private Text _upgradeBonusText;
        [SerializeField] private Text _upgradeCostText;
        [SerializeField] private Text _upgradeButtonText;

        [SerializeField] private Image ResourceImage;
        [SerializeField] private List<SphereIcon> SphereSprites;
        
        [Space]
        [SerializeField] private UIState _attackPanel;
        [SerializeField] private Text _damageText;
        [SerializeField] private Text _energyText;
        
        [SerializeField] private Image _debuff1Image;
        [SerializeField] private CustomMultilineText _debuff1Text;
        [SerializeField] private Image _debuff2Image;
        [SerializeField] private CustomMultilineText _debuff2Text;
        
        [Space]
        [SerializeField] private UIState _buffPanel;
        [SerializeField] private Image _buffImage;
        [SerializeField] private Text _buffEnergyText;
        [SerializeField] private CustomMultilineText _buffText;

        [Space]
        [SerializeField] private UIState _meditationPanel;
        [SerializeField] private Text _meditationText;

        /// <summary>
        /// Vertical drag distance, in pointer-delta units, that a gesture must reach before it
        /// moves the slider.
        /// </summary>
        const int MinSwipe = 50;
        /// <summary>
        /// Drag delta summed since the current drag began; OnEndDrag resets it.
        /// </summary>
        Vector2 _swipeDir;

        private bool isVisible = true;

        private void Start()
        {
            _spriteList = new Dictionary<string, Sprite>();

            _characterType = MainState.CharacterInfo.CharacterType;
            _fighterAttributes = MainState.Fighter.Attributes;
            // Takes entries 0 to 8, so the slider below runs from 0 to 8.
            _abilityList = MainState.Fighter.Abilities.GetRange(0,9);

            UpdateResourceImage();
            _abilitySlider.maxValue = _abilityList.Count - 1;

            StartCoroutine(LoadImages());
            // UpdateUI is handed to ShowSlowly, so the first panel fill goes through the window's
            // show routine.
            StartCoroutine(ShowSlowly(UpdateUI));
         }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps the handler attached only while
        /// the window is enabled.
        /// </summary>
        private void OnEnable()
        {
            Client.EventSystem.CharacterEvent += OnCharacter;
        }

        private void OnDisable()
        {
            Client.EventSystem.CharacterEvent -= OnCharacter;
        }

        void OnCharacter(Character message)
        {
            // Started by name so that OnSliderChanged's StopCoroutine("UpdateUIDelayed") can also
            // cancel this refresh.
            if (message.OpCode == Character.OperationCodes.Set)
                StartCoroutine("UpdateUIDelayed", 0.1f);
        }

        private IEnumerator UpdateUI()
        {
            // Waiting here puts every icon read below into _spriteList first; the dictionary
            // indexer would throw on a missing key.
            yield return LoadImages();

            // The slider value is truncated to an int and used as an index into _abilityList.
            var abilityId = (int) _abilitySlider.value;
            var ability = Ability.AbilityNameToAbility[_abilityList[abilityId]];

            _headerText.text = ability.Title;
            _descrText.text = ability.ArtDescription;
            _abilityImage.sprite = _spriteList["Icons/" + ability.Icon];

            var fighter = MainState.Fighter;

            ShowForm();

            // The branch is picked by a substring of the ability name, and each branch assumes a
            // fixed layout of effects. Meditation expects caster effect 0 to be a Meditation; Buff
            // expects caster effects 0 and 1; attacks expect target effects 0 to 2.
            if (_abilityList[abilityId].Contains("Meditation"))
            {
                _meditationPanel.Activate(false);

                var meditation = (ability.CasterCompoundEffects[0] as CompoundEffect.Meditation);
                _meditationText.text = meditation.GetText(fighter);
                UpdateUpgradeInfo(meditation, fighter);
            }
            else if (_abilityList[abilityId].Contains("Buff"))
            {
                _buffPanel.Activate(false);
                var compoundEffect = ability.CasterCompoundEffects[0];
                // The two cost types are tested separately rather than with else; whichever
                // matches writes the energy text and the upgrade hint.
                if (compoundEffect is CompoundEffect.SpellManaCost)
                {
                    _buffEnergyText.text = "Энергия - " +
                                           (compoundEffect as CompoundEffect.SpellManaCost).GetEnergy(fighter).ToString(
                                               "0");
                    UpdateUpgradeInfo(compoundEffect as CompoundEffect.SpellManaCost, fighter);
                }

                if (compoundEffect is CompoundEffect.LightningSpellManaCost)
                {
                    _buffEnergyText.text = "Энергия - " +
                                           (compoundEffect as CompoundEffect.LightningSpellManaCost).GetEnergy(
                                               fighter).ToString("0");
                    UpdateUpgradeInfo(compoundEffect as CompoundEffect.LightningSpellManaCost, fighter);
                }

                var compoundPE = ability.CasterCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
                _buffText.text = "" + compoundPE.GetText(fighter);

                var pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                _buffImage.sprite = _spriteList["Icons/" + pe.Icon];
                var btn = _buffImage.GetComponent<Button>();
                // Listeners are cleared before one is added, so repeated refreshes leave exactly
                // one handler on the button.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => { OnEffectButton(btn.gameObject, compoundPE.EffectType); });
            }
            else
            {
                _attackPanel.Activate(false);

                if (ability.TargetCompoundEffects[0] is CompoundEffect.MeleeDamage)
                {
                    var meleeDamage = ability.TargetCompoundEffects[0] as CompoundEffect.MeleeDamage;
                    _damageText.text = "Урон - " + meleeDamage.GetDamage(fighter).ToString("0");
                    _energyText.text = "Энергия - " + meleeDamage.GetEnergy(fighter).ToString("0");
                }
                else if (ability.TargetCompoundEffects[0] is CompoundEffect.SpellDamage)
                {
                    var spellDamage = ability.TargetCompoundEffects[0] as CompoundEffect.SpellDamage;
                    _damageText.text = "Урон - " + spellDamage.GetDamage(fighter).ToString("0");
                    _energyText.text = "Энергия - " + spellDamage.GetEnergy(fighter).ToString("0");
                }

                var compoundPE = ability.TargetCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
                var pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                _debuff1Image.sprite = _spriteList["Icons/" + pe.Icon];
                var btn = _debuff1Image.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                // The effect type is copied into its own local because compoundPE is reassigned
                // below. A lambda capturing compoundPE would then open the second debuff's tooltip
                // from the first button.
                var debuff1EffectType = compoundPE.EffectType;
                btn.onClick.AddListener(() => { OnEffectButton(_debuff1Image.gameObject, debuff1EffectType); });
                _debuff1Text.text = "" + compoundPE.GetText(fighter);
                // Only the first debuff feeds the upgrade hint.
                UpdateUpgradeInfo(compoundPE);

                compoundPE = ability.TargetCompoundEffects[2] as CompoundEffect.CompoundPersistentEffect;
                pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                _debuff2Image.sprite = _spriteList["Icons/" + pe.Icon];
                btn = _debuff2Image.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                var debuff2EffectType = compoundPE.EffectType;
                btn.onClick.AddListener(() => { OnEffectButton(_debuff2Image.gameObject, debuff2EffectType); });
                _debuff2Text.text = "" + compoundPE.GetText(fighter);
            }
        }

        /// <summary>
        /// Shows the chance bonus as half of the current apply chance. For example, ApplyChance 0.2
        /// passes 0.1 to GetChanceText, and the result becomes {1} while the effect name becomes
        /// {0}.
        /// </summary>
        private void UpdateUpgradeInfo(CompoundEffect.CompoundPersistentEffect compoundPE)
        {
            _upgradeText.text = string.Format("+{1}% к шансу «{0}»",
                PersistentEffect.Type2Name[compoundPE.EffectType], compoundPE.GetChanceText(compoundPE.ApplyChance * 0.5f));

            _upgradeBonusText.gameObject.SetActive(false);
        }

        /// <summary>
        /// The cost and meditation overloads show fixed upgrade texts (energy cost −5%, energy
        /// restore +10%) and, like the chance overload, hide the bonus line.
        /// </summary>
        private void UpdateUpgradeInfo(CompoundEffect.SpellManaCost spellCost, Encounter.Fighter caster)
        {
            _upgradeText.text = string.Format("-5% к затрате энергии", spellCost.GetEnergy(caster).ToString("0"));

            _upgradeBonusText.gameObject.SetActive(false);
        }

        private void UpdateUpgradeInfo(CompoundEffect.LightningSpellManaCost spellCost, Encounter.Fighter caster)
        {
            _upgradeText.text = string.Format("-5% к затрате энергии", spellCost.GetEnergy(caster).ToString("0"));

            _upgradeBonusText.gameObject.SetActive(false);
        }

        private void UpdateUpgradeInfo(CompoundEffect.Meditation meditation, Encounter.Fighter caster)
        {
            _upgradeText.text = string.Format("+10% к восполнению энергии", meditation.GetEnergy(caster).ToString("0"));

            _upgradeBonusText.gameObject.SetActive(false);
        }

        private void UpdateResourceImage()
        {
            var sphereType = MainState.CharacterInfo.CharacterType.ToString();
            // The sphere type's enum name must equal the character type's name; with no match, the
            // first entry is used, so the list needs at least one element.
            var sphereIcon = SphereSprites.Find((ss) => { return ss.ShpType.ToString() == sphereType; });
            
            if (sphereIcon == null)
                sphereIcon = SphereSprites[0];
            
            ResourceImage.sprite = sphereIcon.ShpSprite;
        }

        /// <summary>
        /// Icons are loaded before the wait, so the UpdateUI call after it finds them cached. Its
        /// own LoadImages then finishes without reloading, because CashSprite skips known paths.
        /// </summary>
        IEnumerator UpdateUIDelayed(float delayTime)
        {
            var delayYI = new WaitForSeconds(delayTime);
            yield return LoadImages();
            yield return delayYI;
            yield return UpdateUI();
        }

        private IEnumerator LoadImages()
        {
            var abilityId = (int) _abilitySlider.value;
            yield return LoadImages(_abilityList[abilityId]);
        }

        /// <summary>
        /// All sprite loads start at once as separate coroutines and are then awaited in turn, so
        /// this finishes only when every one is done. The icons chosen here must mirror the ones
        /// UpdateUI reads for each kind of ability.
        /// </summary>
        private IEnumerator LoadImages(string abilityName)
        {
            var ability = Ability.AbilityNameToAbility[abilityName];

            var awaitList = new List<YieldInstruction>();

            awaitList.Add(StartCoroutine(CashSprite("Icons/" + ability.Icon)));

            if (abilityName.Contains("Buff"))
            {
                var compoundPE = ability.CasterCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
                var pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                awaitList.Add(StartCoroutine(CashSprite("Icons/" + pe.Icon)));
            }
            else if (!abilityName.Contains("Meditation"))
            {
                var compoundPE = ability.TargetCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
                var pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                awaitList.Add(StartCoroutine(CashSprite("Icons/" + pe.Icon)));
                compoundPE = ability.TargetCompoundEffects[2] as CompoundEffect.CompoundPersistentEffect;
                pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
                awaitList.Add(StartCoroutine(CashSprite("Icons/" + pe.Icon)));
            }

            foreach (var yi in awaitList)
            {
                yield return yi;
            }
        }

        /// <summary>
        /// Loads a sprite only if its path is not cached yet. The stored value is the asset cast to
        /// Sprite, which is null when nothing usable was found at that path.
        /// </summary>
        IEnumerator CashSprite(string path)
        {
            if (!_spriteList.ContainsKey(path))
            {
                var request = Resources.LoadAsync<Sprite>(path);
                yield return request;
                _spriteList[path] = request.asset as Sprite;
            }
        }

        public void OnBackButton()
        {
            AudioManager.Play(AudioManager.SoundType.CloseSmall);
            // Stops pending refreshes and icon loads so none of them write to the panels while the
            // window hides.
            StopAllCoroutines();
            StartCoroutine(HideSlowly(() =>
                transform.parent.GetComponent<Linker>().ActivateLink("OnBack", false)));
        }

        /// <summary>
        /// Waits ButtonDelay seconds, then follows the named link on the parent's Linker.
        /// </summary>
        IEnumerator ActivateLinkDelayed(string link)
        {
            yield return new WaitForSeconds(ButtonDelay);
            transform.parent.GetComponent<Linker>().ActivateLink(link, false);
        }

        public void OnSliderChanged()
        {
            AudioManager.Play(AudioManager.SoundType.Slide);
            // Cancels refreshes still pending for earlier positions, so only the latest slider
            // position is drawn; the blur and a closing go on.
            StopCoroutine("UpdateUIDelayed");
            // Passing ButtonDelay as the wait means a fast run of slider changes restarts the
            // countdown each time, and only the last position gets drawn.
            StartCoroutine("UpdateUIDelayed", ButtonDelay);
        }

        public void OnUpgradeButton(GameObject sender)
        {
            // The offset (29, 27) is in the sender's local space; TransformVector turns it into a
            // world offset that follows the button's scale and rotation.
            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(new Vector3(29, 27)),"Улучшение будет доступно\n" +
                    "в ближайшее время."
            );
        }

        private void OnEffectButton(GameObject sender, PersistentEffect.EffectType effectType)
        {
            Debug.Log("OnEffectButton " + effectType);            
            var caster=MainState.Fighter;
            // The tooltip always describes the effect at level 1, with its text worked out for the
            // current fighter.
            var pe=PersistentEffect.GetEffectByType(effectType,1);

            Tooltip.Show(sender.transform.position + sender.transform.TransformVector(
                         new Vector3(20, 19, 0)),
                pe.GetTextForCaster(caster));
        }

        #region Swipe

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            _swipeDir += eventData.delta;
            // The vertical total is truncated to an int and then integer-divided by 50. For
            // example, −130 gives −2 and 40 gives 0.
            var steps = (int) _swipeDir.y / MinSwipe;
            if (steps != 0)
            {
                // Only the sign is used, so a swipe moves the slider by at most one step whatever
                // its length. The slider keeps the value within its own min and max.
                _abilitySlider.value += Mathf.Sign(steps);
            }

            _swipeDir = Vector2.zero;
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            // Deltas are summed over the whole drag so that OnEndDrag judges the total movement,
            // not the last frame's movement.
            _swipeDir += eventData.delta;
        }

        #endregion
    }
}

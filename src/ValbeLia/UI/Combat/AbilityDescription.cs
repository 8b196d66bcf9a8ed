/*
 * Fills the combat description panel for one ability, choosing a layout from the kinds of compound
 * effects the ability carries. Show always clears the panel first. It then tries meditation text,
 * melee damage, spell damage and finally mana-cost spells, in that order, and stops at the first
 * match. Energy and damage figures are tinted by comparing the local fighter's cost or
 * effectiveness attribute with a neutral 100. Each listed persistent effect is a clone of a hidden
 * template row, tracked so the next Clear destroys it.
 */
using CombatSystem;
using static CombatSystem.Encounter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Combat
{
    public class AbilityDescription : MonoBehaviour
    {
        public Text TitleText;
        public CustomMultilineText DescrText;
        public GameObject SplitterObj;

        public Text EnergyValue;
        public Text DamageValue;
        public GameObject PEEtalon;
        public Text MeditationText;

        public Button UseButton;

        /// <summary>
        /// Each pair is the top and bottom of a font gradient. Default is used for a factor of
        /// exactly 100. Positive and Negative mark the favourable and unfavourable side, which is
        /// above 100 for damage but below 100 for cost.
        /// </summary>
        [Space(10)]
        public Color DefaultColor1;
        public Color DefaultColor2;

        public Color PositiveColor1;
        public Color PositiveColor2;

        public Color NegativeColor1;
        public Color NegativeColor2;

        public Color PhysicColor1;
        public Color PhysicColor2;

        public Color MagicColor1;
        public Color MagicColor2;

        /// <summary>
        /// Clones of the effect template made by ShowEffect; Clear destroys and forgets them so
        /// rows never pile up across Show calls.
        /// </summary>
        private List<GameObject> _effectList = new List<GameObject>();

        void Start()
        {
        }

        /// <summary>
        /// Resets the panel each time it becomes active, so rows and text from an earlier opening
        /// are not shown.
        /// </summary>
        void OnEnable()
        {
            Clear();
        }

        /// <summary>
        /// Passing null leaves the panel cleared, which is how the menu hides the description.
        /// Otherwise the name must be a key of Ability.AbilityNameToAbility, and the local user
        /// must have a fighter in the current encounter.
        /// </summary>
        public void Show(string abilityName)
        {
            Clear();
            if (abilityName == null)
            {
                return;
            }

            Ability ability = Ability.AbilityNameToAbility[abilityName];
            CombatSystem.Encounter.Fighter yourFighter = CombatSystem.Encounter.CurrentEncounter.Fighters
                                                    .Find(fighter => fighter.UserName == LoginState.UserName);
            CombatSystem.Encounter.Fighter enemy = CombatSystem.Encounter.CurrentEncounter.Fighters
                                                    .Find(fighter => !(fighter.IsInWhiteTeam == yourFighter.IsInWhiteTeam));

            TitleText.text = ability.Title;
            DescrText.text = ability.ArtDescription;
            SplitterObj.SetActive(true);
            UseButton.gameObject.SetActive(true);

            // A meditation ability shows only its own text: the energy and damage rows stay hidden
            // and no effects are listed.
            CompoundEffect.Meditation meditation =
                ability.CasterCompoundEffects.Find((CompoundEffect ce) => ce is CompoundEffect.Meditation) as CompoundEffect.Meditation;
            if (meditation != null)
            {
                MeditationText.gameObject.SetActive(true);
                MeditationText.text = meditation.GetText(yourFighter);
                return;
            }

            
            // The energy row's container sits two levels above the text and stays visible for
            // every remaining branch.
            EnergyValue.transform.parent.parent.gameObject.SetActive(true);
            CombatSystem.CompoundEffect myMeleeAbility =
            ability.TargetCompoundEffects.Find((CompoundEffect ce) => ce is CompoundEffect.MeleeDamage);
            // Melee is checked before spell damage, so an ability with both uses the melee cost
            // attribute and melee figures; the "0" format rounds values to whole numbers.
            if (myMeleeAbility != null)
            {
                SetCostGradient(EnergyValue, yourFighter.Attributes.MeleeEnergyCost);
                CompoundEffect.MeleeDamage meleeDamage = myMeleeAbility as CompoundEffect.MeleeDamage;
                EnergyValue.text = meleeDamage.GetEnergy(yourFighter).ToString("0");

                DamageValue.transform.parent.gameObject.SetActive(true);
                SetDamageGradient(DamageValue, yourFighter);
                DamageValue.text = meleeDamage.GetDamage(yourFighter).ToString("0");

                ShowDebuffList(ability, yourFighter);
                return;
            }

            CombatSystem.CompoundEffect mySpellAbility =
            ability.TargetCompoundEffects.Find((CompoundEffect ce) => ce is CompoundEffect.SpellDamage);
            if (mySpellAbility != null)
            {
                SetCostGradient(EnergyValue, yourFighter.Attributes.SpellEnergyCost);
                CompoundEffect.SpellDamage spellDamage = mySpellAbility as CompoundEffect.SpellDamage;
                EnergyValue.text = spellDamage.GetEnergy(yourFighter).ToString("0");

                DamageValue.transform.parent.gameObject.SetActive(true);
                SetDamageGradient(DamageValue, yourFighter);
                DamageValue.text = spellDamage.GetDamage(yourFighter).ToString("0");

                ShowDebuffList(ability, yourFighter);
                return;
            }

            // No damage effect was found, so the damage row is hidden and only a mana-cost spell
            // can still add an energy figure and an effect row.
            DamageValue.transform.parent.gameObject.SetActive(false);

            CombatSystem.CompoundEffect.SpellManaCost spellManaCost =
            ability.CasterCompoundEffects.Find((CompoundEffect ce) => ce is CompoundEffect.SpellManaCost) as CompoundEffect.SpellManaCost;

            CombatSystem.CompoundEffect.LightningSpellManaCost lsManaCost =
            ability.CasterCompoundEffects.Find((CompoundEffect ce) => ce is CompoundEffect.LightningSpellManaCost) as CompoundEffect.LightningSpellManaCost;

            if (spellManaCost != null || lsManaCost != null)
            {
                SetCostGradient(EnergyValue, yourFighter.Attributes.SpellEnergyCost);
                if (spellManaCost != null)
                {
                    EnergyValue.text = spellManaCost.GetEnergy(yourFighter).ToString("0");
                }
                else
                {
                    EnergyValue.text = lsManaCost.GetEnergy(yourFighter).ToString("0");
                }

                // The caster effect at index 1 is expected to be the spell's persistent effect and
                // is listed like a debuff.
                CompoundEffect.CompoundPersistentEffect cpe = ability.CasterCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
                ShowEffect(cpe, yourFighter);
            }
        }

        /// <summary>
        /// Hides every optional part of the panel and destroys the cloned effect rows, leaving the
        /// template itself in place.
        /// </summary>
        private void Clear()
        {
            DescrText.text = string.Empty;
            TitleText.text = string.Empty;
            SplitterObj.SetActive(false);
            UseButton.gameObject.SetActive(false);
            EnergyValue.transform.parent.parent.gameObject.SetActive(false);
            MeditationText.gameObject.SetActive(false);

            foreach (GameObject go in _effectList)
            {
                Destroy(go);
            }
            _effectList.Clear();
        }

        /// <summary>
        /// Tints a cost value where 100 is neutral: a factor of 120 is costlier than normal and
        /// gets the negative colors, while 80 gets the positive ones.
        /// </summary>
        private void SetCostGradient(Text text, float costFactor)
        {
            UGUI_FontGradient gr = text.GetComponent<UGUI_FontGradient>();
            if (costFactor > 100)
            {
                gr.SetColors(NegativeColor1, NegativeColor2);
            }
            else if (costFactor < 100)
            {
                gr.SetColors(PositiveColor1, PositiveColor2);
            }
            else
            {
                gr.SetColors(DefaultColor1, DefaultColor2);
            }
        }

        private void SetTextGradient(Text text, Color top, Color bottom)
        {
            UGUI_FontGradient gr = text.GetComponent<UGUI_FontGradient>();
            gr.SetColors(top, bottom);
        }

        /// <summary>
        /// Opposite of the cost rule: effectiveness below 100 weakens damage and gets the negative
        /// colors, and above 100 gets the positive ones.
        /// </summary>
        private void SetDamageGradient(Text text, CombatSystem.Encounter.Fighter caster)
        {
            UGUI_FontGradient gr = text.GetComponent<UGUI_FontGradient>();

            float damageFactor = caster.Attributes.Effectiveness;

            if (damageFactor < 100)
            {
                gr.SetColors(NegativeColor1, NegativeColor2);
            }
            else if (damageFactor > 100)
            {
                gr.SetColors(PositiveColor1, PositiveColor2);
            }
            else
            {
                gr.SetColors(DefaultColor1, DefaultColor2);
            }
        }

        /// <summary>
        /// Lists the second and third target effects; the ability must have persistent effects at
        /// indices 1 and 2, since ShowEffect reads from whatever it is given.
        /// </summary>
        private void ShowDebuffList(Ability ability, CombatSystem.Encounter.Fighter caster)
        {
            CompoundEffect.CompoundPersistentEffect cpe = ability.TargetCompoundEffects[1] as CompoundEffect.CompoundPersistentEffect;
            ShowEffect(cpe, caster);

            cpe = ability.TargetCompoundEffects[2] as CompoundEffect.CompoundPersistentEffect;
            ShowEffect(cpe, caster);
        }

        private void ShowEffect(CompoundEffect.CompoundPersistentEffect compoundPE, CombatSystem.Encounter.Fighter caster)
        {
            CombatSystem.Encounter.Fighter enemy = CombatSystem.Encounter.CurrentEncounter.Fighters
                                                    .Find(f => !(f.IsInWhiteTeam == caster.IsInWhiteTeam));

            float enemyApplyChance = compoundPE.ApplyChance;
            // Worked example: base chance 50, caster intuition 20 and enemy fortitude 10 give 50 *
            // 20 / 10 = 100.
            enemyApplyChance *= caster.Attributes.Intuition / enemy.Attributes.Fortitude;

            GameObject debuffObj = Instantiate(PEEtalon, PEEtalon.transform.parent);
            _effectList.Add(debuffObj);
            debuffObj.SetActive(true);
            Text text = debuffObj.GetComponentInChildren<Text>();
            
            // Passes base chance over scaled chance as a cost-style factor. In the example, 50 /
            // 100 * 100 = 50, which is below 100, so the row is tinted positive; a tougher enemy
            // pushes the factor above 100 and tints it negative.
            SetCostGradient(text, compoundPE.ApplyChance / enemyApplyChance * 100);
            text.text = compoundPE.GetChanceText(enemyApplyChance) + "%";

            PersistentEffect pe = PersistentEffect.GetEffectByType(compoundPE.EffectType, 1);
            debuffObj.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Icons/" + pe.Icon);

            Button btn = debuffObj.GetComponentInChildren<Button>();
            // Clears listeners before adding the tooltip handler so each click opens exactly one
            // tooltip.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                // The offset is converted through the button's transform so the anchor follows the
                // button's scale and rotation; the text describes the effect as it applies to the
                // enemy.
                Tooltip.Show(btn.transform.position + btn.transform.TransformVector(new Vector3(90, 19)),
                            pe.GetTextForFighter(enemy),
                            TextAnchor.LowerRight);
            });
        }
    }
}

/*
 * Shows the local player's current combo as a row of icons cloned from a hidden template in
 * IconGroup. Sequenced combat callbacks drive the panel. When the local player casts an ability,
 * the panel re-reads that fighter's combo effects and then rebuilds or updates the row. When an
 * effects update removes the combo on screen, the panel clears. GameState also calls
 * ShowFighterActiveCombo after a sync. _activeCombo holds the combo on screen, and a reference
 * comparison against it decides between a full rebuild and an in-place update.
 */
using System.Collections;
using CombatSystem;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI
{
    public class ComboPanel : MonoBehaviour
    {
        /// <summary>
        /// Holds the most recently awoken panel; GameState reaches the panel through this field.
        /// </summary>
        public static ComboPanel instance;

        private ComboItem _etalonItem;
        private PersistentEffect.Combo _activeCombo;
        private Image _backImage;
        /// <summary>
        /// Multiplies the cast duration before the redraw. The factor is tiny: a 2-second cast
        /// waits 0.00002 s, which in practice means about one frame.
        /// </summary>
        private const float WaitBeforeUpdate = 0.00001f;

        public Sprite[] BackImages;
        public LayoutGroup IconGroup;

        private bool isInitialized;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            _etalonItem = IconGroup.GetComponentInChildren<ComboItem>();
            _etalonItem.gameObject.SetActive(false);
            _backImage = GetComponent<Image>();
            isInitialized = true;
            // Clear needs _backImage and _etalonItem, which are only set here. OnEnable runs
            // before Start on the first enable, so isInitialized keeps OnEnable from clearing too
            // early.
            Clear();
        }

        private void OnEnable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent += OnCombatCallBack;
            if (isInitialized)
            {
                Clear();
            }
        }

        private void OnDisable()
        {
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallBack;
        }

        private void OnCombatCallBack(CombatCallback message)
        {
            if (message.OpCode == CombatCallback.OperationCodes.AbilityCast)
            {
                var fighter =
                    Encounter.CurrentEncounter.Fighters.Find(fighter1 => fighter1.UserName == LoginState.UserName);
                // Finds the local player's fighter by user name; only that fighter's casts refresh
                // the panel.
                if (message.CharacterUID == fighter.CombatSpecificCharacterUID)
                {
                    StartCoroutine(OnAbilityCast(fighter, message));
                }
            }


            if (message.OpCode == CombatCallback.OperationCodes.EffectsUpdate)
            {
                if (_activeCombo != null)
                {
                    Effect removedEffect = message.Effects
                        .Find(ef => ef is Effect.RemovePersistentEffect &&
                                    ((Effect.RemovePersistentEffect) ef).Id == _activeCombo.Id);
                    if (removedEffect != null)
                    {
                        Debug.Log("--------- Remove active combo on EffectsUpdate.");
                        Clear();
                    }
                }
            }
     
        }

        private IEnumerator OnAbilityCast(Encounter.Fighter fighter, CombatCallback message)
        {
            Ability ability = Ability.AbilityNameToAbility[message.AbilityName];
            if (ability.Type == Ability.TypeOfAbility.Invalid)
                yield break;

            PersistentEffect.Combo activeCombo = GetActiveCombo(fighter);
            if (activeCombo != null)
            {
                yield return new WaitForSeconds(ability.CastDuration * WaitBeforeUpdate);
                ShowCombo(activeCombo);
            }
            else
            {
                Debug.Log("----------- Clear combo panel on ability cast, there are no any active combo.");
                Clear();
            }
        }

        private PersistentEffect.Combo GetActiveCombo(Encounter.Fighter fighter)
        {
            var items = fighter.PersistentEffects.FindAll(pe => pe is PersistentEffect.Combo);
            if (items.Count == 0)
            {
                return null;
            }

            // Sorts by remaining Turns in ascending order, so items[0] is the combo with the
            // fewest turns left.
            items.Sort(
                (pe1, pe2) => pe1.Turns.CompareTo(pe2.Turns));

            int curComboIndex = items.IndexOf(_activeCombo);
            // Keeps the combo on screen while it is still present and ties for the fewest turns.
            // For example, if the shown combo and another both have 3 turns, the shown one stays
            // and the row does not swap. When nothing is shown, IndexOf returns -1.
            if (curComboIndex >= 0 && items[0].Turns == _activeCombo.Turns)
            {
                return _activeCombo;
            }

            return items[0] as PersistentEffect.Combo;
        }

        public void ShowFighterActiveCombo(Encounter.Fighter fighter)
        {
            PersistentEffect.Combo activeCombo = GetActiveCombo(fighter);

            if (activeCombo != null)
            {
                ShowCombo(activeCombo);
            }
            else
            {
                Clear();
            }
        }

        public void Clear()
        {
            _activeCombo = null;
            Debug.Log("---- Clear combo panel");
            _activeCombo = null;
            _backImage.enabled = false;
            foreach (Transform child in IconGroup.transform)
            {
                // The template stays in place; every other child is a clone and is destroyed.
                if (child == _etalonItem.transform)
                {
                    continue;
                }

                Destroy(child.gameObject);
            }
        }

        private void ShowCombo(PersistentEffect.Combo combo)
        {
            _backImage.enabled = true;
            if (_activeCombo != combo)
            {
                print("change current combo");
                PersistentEffect.Combo oldCombo = _activeCombo;
                // Clear resets _activeCombo, so the previous combo is saved first to compare slots
                // against it.
                Clear();

                for (int i = 0; i < combo.ComboList.Count; i++)
                {
                    ComboItem newItem = Instantiate(_etalonItem);
                    newItem.gameObject.SetActive(true);
                    newItem.transform.SetParent(IconGroup.transform);
                    newItem.transform.localScale = Vector3.one;

                    // Backgrounds cycle through BackImages: with 3 sprites, the fourth slot (i =
                    // 3) reuses the first sprite.
                    newItem.Background.sprite = BackImages[i % BackImages.Length];

                    // Only slots below combo.State are filled. A slot that held the same entry,
                    // already filled, in the old combo gets false; every other filled slot gets
                    // true.
                    if (combo.State > i)
                    {
                        if (oldCombo != null && oldCombo.ComboList[i] == combo.ComboList[i] && oldCombo.State > i)
                        {
                            newItem.ShowCreationEffect(combo.ComboList[i], false);
                        }
                        else
                        {
                            newItem.ShowCreationEffect(combo.ComboList[i], true);
                        }
                    }
                }

                _activeCombo = combo;
            }
            else
            {
                print("update current combo");
                for (int i = 0; i < combo.ComboList.Count; i++)
                {
                    // The in-place update expects the row to still hold exactly this combo's
                    // clones, after the template at index 0.
                    var item = IconGroup
                        .transform
                        .GetChild(i + 1) // First child is etalon.
                        .GetComponent<ComboItem>();

                    if (combo.State > i)
                    {
                        // A filled slot whose icon is not plain white is treated as not yet shown
                        // and gets the creation call; unfilled slots are made fully transparent.
                        if (item.Icon.color != Color.white)
                        {
                            item.ShowCreationEffect(combo.ComboList[i], true);
                        }
                    }
                    else
                    {
                        item.Icon.color = new Color(1, 1, 1, 0);
                    }
                }
            }
        }
    }
}

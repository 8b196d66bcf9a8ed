/*
 * Drives one fighter's combat status panel: the name label, health and energy bars, a row of
 * persistent-effect icons, floating damage text, a reconnect notice and an optional debug overlay.
 * While the panel is enabled, combat callbacks are filtered to effects that target this fighter.
 * PrepareHBAnimations splits those effects into cost and delta parts, each a 0–1 fraction of the
 * fighter's maximum. Callers then apply the parts with ShowCost and UpdateBars, which move the
 * front bars at once while the UpdateBarsSlowly coroutine eases the back bars after them.
 * UpdateEffects compares the fighter's persistent effects with the slots already shown, removes
 * stale slots with animation and then reveals new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CombatSystem;
using static CombatSystem.Encounter;
using static Networking.Message;
using ValbeLia.UI;

namespace ValbeLia.UI.Combat
{
	public class CharacterStatus : MonoBehaviour
	{
        /// <summary>
        /// Number of effect slots that fit without scrolling; any count above this turns on the
        /// scroll arrows and the ScrollRect.
        /// </summary>
        private const int PEBarItemCount = 5;
        /// <summary>
        /// Static, so it is shared by every status panel: while one dodge or shield text object
        /// exists, no panel spawns another.
        /// </summary>
        private static GameObject _EffectTextObject;

        [SerializeField]
        private ProgressBar _healthProgressBar;
        [SerializeField]
        private ProgressBar _healthBackBar;
        [SerializeField]
        private Text _healthLogText;
        [SerializeField]
        private ProgressBar _manaProgressBar;
        [SerializeField]
        private ProgressBar _manaBackBar;
        [SerializeField]
        private Text _manaLogText;
        [SerializeField]
        private ScrollRect _effectsScrollRect;
        [SerializeField]
        private Transform _effectsScrollArrows;
        [SerializeField]
        private Transform _effectsgGridLayoutGroup;
        [SerializeField]
        private GameObject _effectSlotReference;
        [SerializeField]
        private Gradient _damageGradient;
        [SerializeField]
        private Gradient _critGradient;

        [SerializeField]
        private Text _userNameText;
        [SerializeField]
        private Text _waitForReconnectText;

        /// <summary>
        /// Grid position captured in Awake and restored whenever scrolling is switched off, which
        /// undoes any offset the ScrollRect left behind.
        /// </summary>
        private Vector3 _startPEGridPos;
        /// <summary>
        /// Last floating damage text spawned for this fighter; it is hidden before a new one is
        /// created so two never overlap.
        /// </summary>
        private GameObject floatingTextObject;
        private int _healthChangeValue;
        private bool _isInnitialized = false;

        /// <summary>
        /// Shown slots keyed by persistent effect Id; UpdateEffects checks this key so the same
        /// effect never gets a second slot.
        /// </summary>
        private Dictionary<int, PersistentEffectSlot> _effectList;
        /// <summary>
        /// Slots already created and registered but still inactive, waiting for AddNewEffects to
        /// reveal them.
        /// </summary>
        private List<PersistentEffectSlot> _newEffects;
        private bool _isShowDebug;
        private CombatSystem.Encounter.Fighter _fighter;

        public CombatSystem.Encounter.Fighter Fighter
        {
            get { return _fighter; }
            set
            {
                _fighter = value;
                // Falls back to the character name when there is no user name.
                _userNameText.text = value.UserName != null ? value.UserName : value.CharacterName;
                // The bars snap to the new fighter's current values with no animation.
                ResetBarsState();
                _updateDebufInfo();
            }
        }

        void Awake ()
        {
            // Captured before any scrolling can move the grid. The template slot is hidden so it
            // never shows itself, and clones made from it start inactive too.
            _startPEGridPos = _effectsgGridLayoutGroup.localPosition;
            _effectSlotReference.gameObject.SetActive(false);
        }
        //--------------------------------------------------------------------------------

        void OnEnable ()
        {
            // The debug flag is read each time the panel is enabled, so a settings change takes
            // effect on the next enable.
            _isShowDebug = SettingsState.ShowDebug;
            UpdateFighterInfoState();
            CleanUpEffects();
            ResetBarsState();
            // Removing before adding keeps a single subscription if OnEnable runs again without an
            // OnDisable in between.
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallbackSequenced;
            CombatSceneManager.CombatCallbackSequencedEvent += OnCombatCallbackSequenced;
        }
        //--------------------------------------------------------------------------------

        void OnDisable ()
        {
            CleanUpEffects();
            CombatSceneManager.CombatCallbackSequencedEvent -= OnCombatCallbackSequenced;
        }
        //--------------------------------------------------------------------------------

        public void OnCombatCallbackSequenced (CombatCallback message)
        {
            // Only effects whose target is this fighter are considered. AbilityCast clears the
            // debug logs first; EffectsUpdate keeps them, so its entries append to the cast's.
            switch (message.OpCode) {
                case CombatCallback.OperationCodes.AbilityCast:
                    _healthChangeValue = 0;
                    _healthLogText.text = string.Empty;
                    _manaLogText.text = string.Empty;
                    PrepareHBAnimations(message.Effects.FindAll((Effect e) => { return e.TargetUID == _fighter.CombatSpecificCharacterUID; }));
                    break;
                //--------------------------------------------------------------------------------
                case CombatCallback.OperationCodes.StartTurn:
                    _healthChangeValue = 0;
                    break;
                //--------------------------------------------------------------------------------
                case CombatCallback.OperationCodes.EffectsUpdate:
                    _healthChangeValue = 0;
                    PrepareHBAnimations(message.Effects.FindAll((Effect e) => { return e.TargetUID == _fighter.CombatSpecificCharacterUID; }));
                    break;
            //--------------------------------------------------------------------------------
            }
        }
        //--------------------------------------------------------------------------------
        private void PrepareHBAnimations (List<Effect> effects)
        {
            // Effects with Reason SpellCost go into the cost totals and all others into the delta
            // totals, kept separately for health and energy.
            _energyDelta = 0;
            _energyCost = 0;
            _healthDelta = 0;
            _healthCost = 0;
            foreach (Effect effect  in effects) {
                if (effect is Effect.HealthChange) {
                    if (((Effect.HealthChange)effect).Reason == Effect.ReasonTypes.SpellCost) {
                        _healthCost += ((Effect.HealthChange)effect).Value;
                    }
                    else {
                        _healthDelta += ((Effect.HealthChange)effect).Value;
                    }
                    // Debug entries read like "+5(Reason) "; negative values carry their own minus
                    // sign, and ToString("0") rounds to whole numbers.
                    if (_isShowDebug) {
                        _healthLogText.text += (((Effect.HealthChange)effect).Value < 0 ? string.Empty : "+") +
                        ((Effect.HealthChange)effect).Value.ToString("0") + "(" + ((Effect.HealthChange)effect).Reason + ") ";
                    }
                }
                if (effect is Effect.EnergyChange) {
                    if (((Effect.EnergyChange)effect).Reason == Effect.ReasonTypes.SpellCost) {
                        _energyCost += ((Effect.EnergyChange)effect).Value;
                    }
                    else {
                        _energyDelta += ((Effect.EnergyChange)effect).Value;
                    }
                    if (_isShowDebug) {
                        _manaLogText.text += (((Effect.EnergyChange)effect).Value < 0 ? string.Empty : "+") +
                        ((Effect.EnergyChange)effect).Value.ToString("0") + "(" + ((Effect.EnergyChange)effect).Reason + ") ";
                    }
                }
            }
            // The fighter already holds the post-effect values, so the start is recovered by
            // subtracting both parts. Example: Health 70, MaxHealth 100, damage -20 and cost -10
            // give a start of 100; after scaling, start is 1.0, delta -0.2 and cost -0.1.
            _energyStart = _fighter.Energy - _energyDelta - _energyCost;
            _healthStart = _fighter.Health - _healthDelta - _healthCost;
			// Dividing by the maximum puts every value on the same 0–1 scale as the bar values,
			// where ResetBarsState uses 1 for full.
			float multiplierEnergy = 1f / _fighter.Attributes.MaxEnergy;
			_energyDelta *= multiplierEnergy;
			_energyCost *= multiplierEnergy;
			_energyStart *= multiplierEnergy;

			float multiplierHealth = 1f / _fighter.Attributes.MaxHealth;
			_healthDelta *= multiplierHealth;
			_healthCost *= multiplierHealth;
			_healthStart *= multiplierHealth;
        }
        //--------------------------------------------------------------------------------

        public void ShowEffects (List<Effect> effects = null)
        {
            // Does nothing when no list is given or when a dodge or shield text already exists in
            // any panel. Dodge takes precedence over shield when both are present.
            if (effects != null &&
            !_EffectTextObject) {
                if (effects.Find((Effect effect)=>{ return effect is Effect.Dodge; }) != null) {
                    _EffectTextObject = EffectText.RezEffectText("Уклонение", _damageGradient);
                }
                else if (effects.Find((Effect effect)=>{ return effect is Effect.Shield; }) != null) {
                    _EffectTextObject = EffectText.RezEffectText("Маг. защита", _damageGradient);
                }
            }
        }
        //--------------------------------------------------------------------------------

        public void ShowCost ()
        {
            // Applies only the spell-cost part. The front bar moves by the cost at once, and the
            // cost is folded into the start value, so a later UpdateBars measures its delta from
            // the post-cost level.
            if (_energyCost == 0 && _healthCost == 0)
                return;
            
            //  Energy  ------------------------------------------------
            if (_energyCost != 0) {
                Debug.Log("_energyCost: " + _energyCost);
                _manaProgressBar.Value += _energyCost;
                _energyStart += _energyCost;
                _energyCost = 0;
                // Resetting the time part restarts the back-bar easing for this bar.
                _energyTimePart = 0;
            }

            //  Health  ------------------------------------------------
            if (_healthCost != 0) {
                Debug.Log("_healthCost: " + _healthCost);
                _healthProgressBar.Value += _healthCost;
                _healthStart += _healthCost;
                _healthCost = 0;
                _healthTimePart = 0;
            }

            // The coroutine is restarted by name so its easing begins again. An inactive object
            // cannot run coroutines, so in that case the back bars are snapped to the front bars
            // instead.
            StopCoroutine("UpdateBarsSlowly");
            if (gameObject.activeInHierarchy) {
                StartCoroutine("UpdateBarsSlowly");
            }
            else {
                _healthBackBar.Value = _healthProgressBar.Value;
                _manaBackBar.Value = _manaProgressBar.Value;
            }
        }
        //--------------------------------------------------------------------------------

        public void UpdateBars (float deltaMultiplier = 1f, bool showFloatingText = true, List<Effect> effects = null)
        {
            //  Energy  ------------------------------------------------
            if (_energyDelta != 0) {
                // deltaMultiplier lets callers show part of the change: with start 1.0, delta -0.2
                // and multiplier 0.5, the bar goes to 0.9.
                _manaProgressBar.Value = _energyStart + _energyDelta * deltaMultiplier;
                _energyTimePart = 0;
            }

            //  Health  ------------------------------------------------
            if (_healthDelta != 0) {
                var health = _healthStart + _healthDelta * deltaMultiplier;
                // Health is clamped at zero; energy is not.
                _healthProgressBar.Value = health > 0 ? health : 0;
                _healthTimePart = 0;

                //  Floating text  -----------------------------------------
                if (showFloatingText) {
                    var floatingTextString = string.Empty;
                    // Only negative values fill the string, so gains produce no text. Delta -0.2
                    // with MaxHealth 100 gives -20 and the text "20"; rounding up makes -19.5
                    // become -19.
                    var value = Mathf.CeilToInt(_healthDelta * deltaMultiplier * _fighter.Attributes.MaxHealth);
                    if (floatingTextObject) {
                        floatingTextObject.GetComponent<FloatingText>().HideText();
                    }
                    _healthChangeValue = value;
                    if (value < 0) {
                        floatingTextString += (value * -1).ToString();
                    }
                    PlayerCharacter player;
                    if (!string.IsNullOrEmpty(floatingTextString) &&
                    CombatSceneManager.Instance.charactersByID.TryGetValue(Fighter.CombatSpecificCharacterUID, out player)) {
                        var gradient = _damageGradient;
                        if (effects != null) {
                            if (effects.Find((Effect ef) => { return ef is Effect.Crit; }) != null) {
                                gradient = _critGradient;
                            }
                        }
                        floatingTextObject = WorldUI.RezFloatingText(player._floatingTextOrigin.position, floatingTextString, deltaMultiplier, gradient);
                    }
                }
            }

            StopCoroutine("UpdateBarsSlowly");
            if (gameObject.activeInHierarchy) {
                // The back bars start easing only on the full step (multiplier 1); partial steps
                // move just the front bars.
                if (deltaMultiplier == 1f) {
                    StartCoroutine("UpdateBarsSlowly");
                }
            }
            else {
                _healthBackBar.Value = _healthProgressBar.Value;
                _manaBackBar.Value = _manaProgressBar.Value;
            }
        }
        //--------------------------------------------------------------------------------
        
        private IEnumerator UpdateBarsSlowly()
        {
            // Runs until both time parts reach ProgressBarAnimationLength seconds, and resetting a
            // time part elsewhere extends the loop. Each frame moves the back bar toward the front
            // bar by a fraction, (time part minus UpdateDelay) over the length, that grows as time
            // passes.
            while (_healthTimePart < ProgressBarAnimationLength ||
                    _energyTimePart < ProgressBarAnimationLength) {
                
                yield return null;
                
                _healthTimePart += Time.deltaTime;
                _energyTimePart += Time.deltaTime;
                _manaBackBar.Value = Mathf.Lerp(_manaBackBar.Value, _manaProgressBar.Value, (_energyTimePart - UpdateDelay) / ProgressBarAnimationLength);
                _healthBackBar.Value = Mathf.Lerp(_healthBackBar.Value, _healthProgressBar.Value, (_healthTimePart - UpdateDelay) / ProgressBarAnimationLength);
            }
        }
        //--------------------------------------------------------------------------------

        private void CleanUpEffects ()
        {
            // Removes every child slot except the template. Deactivating first hides a slot at
            // once, because Destroy only takes effect at the end of the frame.
            foreach (Transform effect in _effectsgGridLayoutGroup.transform) {
                if (effect == _effectSlotReference.transform) {
                    continue;
                }
                effect.gameObject.SetActive(false);
                Destroy(effect.gameObject);
            }

            // New collections replace the ones that referenced the destroyed slots.
            _effectList = new Dictionary<int, PersistentEffectSlot>();
            _newEffects = new List<PersistentEffectSlot>();
        }
        //--------------------------------------------------------------------------------

        private IEnumerator RemoveEffectsWithAnimation ()
        {
            // Ids are gathered first because the dictionary cannot be changed while its keys are
            // enumerated. A slot is removed when its effect is gone from the fighter or has become
            // hidden.
            var removeList = new List<int>();
            foreach (var effectId in _effectList.Keys) {
                var persistentEffect = 
                _fighter.PersistentEffects.Find((PersistentEffect pe) => {
                    return pe.Id == effectId;
                });
                if (persistentEffect == null || persistentEffect.Hidden) {
                    removeList.Add(effectId);
                }
            }
            var removeTime = 0f;
            foreach (var id in removeList) {
                var pe = _effectList[id];
                _effectList.Remove(id);
                removeTime = Mathf.Max(removeTime, pe.RemoveTime);
                pe.Remove();
            }
            // Waits for the longest removal animation plus one more frame before recounting the
            // slots for scroll visibility.
            yield return new WaitForSeconds(removeTime);
            yield return null;

            UpdatePEScrollVisibility(_effectList.Count);
        }
        //--------------------------------------------------------------------------------

        private IEnumerator AddNewEffects ()
        {
            var effectPlayTime = 0f;
            foreach (var pe in _newEffects) {
                // Template clones start inactive, so each slot is activated here before its
                // creation effect plays.
                pe.gameObject.SetActive(true);
                effectPlayTime = Mathf.Max(effectPlayTime, pe.CreateTime);
                pe.ShowCreationEffect();
            }
            _newEffects.Clear();

            // Scroll visibility is set before the wait, using a count that already includes the
            // new slots.
            UpdatePEScrollVisibility(_effectList.Count);
            yield return new WaitForSeconds(effectPlayTime);
        }
        //--------------------------------------------------------------------------------
        
        private PersistentEffectSlot CreateNewPESlot (PersistentEffect persistentEffect)
        {
            // The template is cloned into the grid. SetParent keeps world scale by default, so
            // local scale is reset to one.
            var newEffect = ExtensionMethods.Rez<GameObject>(_effectSlotReference);
            newEffect.transform.SetParent(_effectsgGridLayoutGroup.transform);
            newEffect.transform.localScale = Vector3.one;
            var playerPE = newEffect.GetComponent<PersistentEffectSlot>();
            playerPE.Effect = persistentEffect;
            playerPE.OwnerFighter = Fighter;

            var iconPath = persistentEffect.Icon;
            // Combo icons get a "Right" suffix on every panel other than the one registered as
            // GameState's PlayerStatus.
            if (iconPath == "PersistentEffect/Combo" || iconPath == "PersistentEffect/ComboBuff") {
                if (GameState.Instance.PlayerStatus != this) {
                    iconPath += "Right";
                }
            }
            // Icons load from Resources under Icons/. A missing sprite only logs a warning and
            // leaves the image as it was cloned from the template.
            var icon = Resources.Load<Sprite>("Icons/" + iconPath);
            if (icon) {
                playerPE.EffectImage.sprite = icon;
            }
            else {
                Debug.LogWarning("Can't to load icon: Icons/" + iconPath);
            }
            return playerPE;
        }
        //--------------------------------------------------------------------------------
        
        private IEnumerator UpdateEffectsSlowly ()
        {
            // Yielding the nested coroutines runs them in order, so stale slots finish their
            // removal animation before new slots appear.
            yield return RemoveEffectsWithAnimation();
            yield return AddNewEffects();
        }
        //--------------------------------------------------------------------------------
        
        public void UpdateEffects ()
        {
            // Only visible effects that have no slot yet get one; existing slots are left alone.
            // New slots are registered right away but shown later by the coroutine.
            foreach (PersistentEffect persistentEffect in Fighter.PersistentEffects) {
                if (persistentEffect.Hidden || _effectList.ContainsKey(persistentEffect.Id)) {
                    continue;
                }
                var effectSlot = CreateNewPESlot(persistentEffect);
                _effectList.Add(effectSlot.Effect.Id, effectSlot);
                _newEffects.Add(effectSlot);
            }
            StartCoroutine(UpdateEffectsSlowly());
            _updateDebufInfo();
        }
        //--------------------------------------------------------------------------------

        void UpdatePEScrollVisibility (int totalPECount)
        {
            // Scrolling turns on only above PEBarItemCount: 6 effects enable the arrows and the
            // ScrollRect, while 5 or fewer snap the grid back and re-enable its layout group.
            var isShow = totalPECount > PEBarItemCount;
            _effectsScrollArrows.gameObject.SetActive(isShow);
            _effectsScrollRect.enabled = isShow;
            if (!isShow) {
                _effectsgGridLayoutGroup.localPosition = _startPEGridPos;
                var gridLayoutGroup = _effectsgGridLayoutGroup.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.CalculateLayoutInputHorizontal();
                gridLayoutGroup.useGUILayout = true;
                gridLayoutGroup.enabled = true;
            }
        }
        //--------------------------------------------------------------------------------
        
		private static float ProgressBarAnimationLength = 5f;
        /// <summary>
        /// These fields hold the bar values as 0–1 fractions, while the time parts count seconds
        /// toward ProgressBarAnimationLength.
        /// </summary>
        private float _energyStart;
		private float _energyDelta;
        private float _energyCost;
		private float _energyTimePart;

        private float _healthStart;
		private float _healthDelta;
        private float _healthCost;
		private float _healthTimePart;

		private bool _guiShowInfo;
        private GUIContent _guiInfoContent = new GUIContent();
		private Vector2 _guiScrollPos = new Vector2();
        private float panelWidth = 150f;
        private static float UpdateDelay;

        public void ReduceLengthOfEffects ()
        {
            // Decrements Turns on each of the fighter's persistent effects in place; this method
            // redraws no UI.
            foreach (PersistentEffect pEffect  in Fighter.PersistentEffects) {
                pEffect.Turns--;
            }
        }
        //--------------------------------------------------------------------------------

        public void UpdateAllUI ()
        {
            // Rebuilds the deltas as the difference between what the bars show now and the
            // fighter's current fractions, so it works without a prior PrepareHBAnimations.
            _energyStart = _manaProgressBar.Value;
            _energyDelta = _fighter.EnergyPart - _energyStart;
            _healthStart = _healthProgressBar.Value;
            _healthDelta = _fighter.HealthPart - _healthStart;
            print("_healthStart" + _healthStart + " _healthDelta" + _healthDelta);

            // Floating text is shown only for changes larger than one health point: a change of
            // 0.005 with MaxHealth 100 is 0.5 and shows no text.
            var isFloatingText = Mathf.Abs (_healthDelta * _fighter.Attributes.MaxHealth) > 1;
            UpdateBars(1f, isFloatingText);
            // These are set after UpdateBars, overriding its reset to zero, so the back-bar lerp
            // fraction starts from zero.
            _healthTimePart = UpdateDelay;
            _energyTimePart = UpdateDelay;

            UpdateEffects();
        }
        //--------------------------------------------------------------------------------

		void ResetBarsState ()
		{
			// Without a fighter, both bars show full (1).
			_healthLogText.text = string.Empty;
			_manaLogText.text = string.Empty;
			_manaProgressBar.Value = _fighter != null ? _fighter.EnergyPart : 1f;
			_healthProgressBar.Value = _fighter != null ? _fighter.HealthPart : 1f;
		}
        //--------------------------------------------------------------------------------

		public void ShowWaitForReconnect ()
		{
            // Restarting resets the elapsed-seconds counter shown to the player.
            StopCoroutine("WaitForReconnect");
            StartCoroutine("WaitForReconnect");
		}
        //--------------------------------------------------------------------------------

		public void HideWaitForReconnect ()
		{
            StopCoroutine("WaitForReconnect");
            if (_waitForReconnectText) {
				_waitForReconnectText.text = string.Empty;
			}
		}
        //--------------------------------------------------------------------------------

		IEnumerator WaitForReconnect ()
        {
            // Uses real time, so the counter and the blink ignore Time.timeScale. The message
            // shows for 0.8 s and clears for 0.2 s, a one-second cycle that repeats until the
            // coroutine is stopped.
            var starTime = Time.realtimeSinceStartup;
            if (_waitForReconnectText == null) {
                yield break;
            }
            while (true) {
                _waitForReconnectText.text = "Ожидание подключения " + (Time.realtimeSinceStartup - starTime).ToString("0") + "s";
                yield return new WaitForSecondsRealtime(0.8f);
                _waitForReconnectText.text = string.Empty;
                yield return new WaitForSecondsRealtime(0.2f);
            }
		}
        //--------------------------------------------------------------------------------

        void Start ()
        {
            // Chooses the debug or no-op delegates again once the object has started.
            UpdateFighterInfoState();
        }
        //--------------------------------------------------------------------------------

        void UpdateFighterInfoState ()
        {
            // Swaps delegates instead of checking the flag every frame; with debug off, both OnGUI
            // and the info refresh do nothing.
            if (_isShowDebug) {
                _onGUI = DrawDubugGUI;
                _updateDebufInfo = GUIUpdateInfoContent;
            }
            else {
                _onGUI = () => {};
                _updateDebufInfo = () => {};
            }
        }
        //--------------------------------------------------------------------------------

        Action _updateDebufInfo = () => {};
        /// <summary>
        /// Both delegates start as no-ops, so OnGUI and the Fighter setter can call them before
        /// UpdateFighterInfoState runs.
        /// </summary>
        Action _onGUI = () => {};
        void OnGUI () {
            _onGUI();
        }
        //--------------------------------------------------------------------------------

        void DrawDubugGUI ()
        {
            // Panels whose object name starts with 'E' draw their toggle and info box,
            // right-aligned, at the right edge; all others use the left edge. The box is skipped
            // until the toggle is on.
            var buttonRect = new Rect(name[0] == 'E' ? Screen.width - 20 : 0,
            Screen.height - 20, 20, 20);
            _guiShowInfo = GUI.Toggle(buttonRect, _guiShowInfo, string.Empty);
            if (!_guiShowInfo) {
                return;
            }
            var boxStyle = new GUIStyle(GUI.skin.box);
            // Content height is measured at width 180. The visible area starts 40 px down and
            // widens by a scrollbar's width when the content is taller than it.
            var contentRect = new Rect(0, 0, panelWidth, boxStyle.CalcHeight(_guiInfoContent, 180));
            Rect visibleRect;
                visibleRect = new Rect(0, 40, panelWidth, Screen.height - 40);
            if (visibleRect.height < contentRect.height) {
                visibleRect.width += GUI.skin.verticalScrollbar.fixedWidth + 4;
            }
            if (name[0] == 'E') {
                visibleRect.x = Screen.width - visibleRect.width;
                boxStyle.alignment = TextAnchor.UpperRight;
            }

            _guiScrollPos = GUI.BeginScrollView(visibleRect, _guiScrollPos, contentRect);
            GUILayout.Box(_guiInfoContent);
            GUI.EndScrollView();
        }
        //--------------------------------------------------------------------------------

        void GUIUpdateInfoContent ()
        {
            // Rebuilt on demand, not every frame. The opponent is the first fighter in the current
            // encounter that is not this one.
            _guiInfoContent.text = _fighter.UserName;
            _guiInfoContent.text += "\nHealth: " + _fighter.Health;
            _guiInfoContent.text += "\nEnergy: " + _fighter.Energy;
            _guiInfoContent.text += _fighter.Attributes.ToString();
			Fighter enemyFighter = CurrentEncounter.Fighters.Find((Fighter f) => { return !ReferenceEquals(f, _fighter); });
			var calculatedEffect = new AbilityState {
				Target = _fighter,
				InverseTarget = enemyFighter,
				Caster = enemyFighter
			};
            // Dodge and shield chances are computed with the opponent as caster against this
            // fighter.
            _guiInfoContent.text += "\nDodgeChance: " + (_fighter.Attributes.DodgeChance(calculatedEffect) * 100f).ToString("0.00") + "%";
            _guiInfoContent.text += "\nShieldChance: " + (_fighter.Attributes.MagicShieldChance(calculatedEffect) * 100f).ToString("0.00") + "%";
            // Roles are swapped for the crit chance, so this fighter casts at the opponent.
            calculatedEffect.Target = calculatedEffect.Caster;
            calculatedEffect.Caster = _fighter;
            _guiInfoContent.text += "\nCritChance: " + (_fighter.Attributes.CritChance(calculatedEffect) * 100f).ToString("0.00") + "%";

            _guiInfoContent.text += "\n\n";
        }
        //--------------------------------------------------------------------------------
    }
}

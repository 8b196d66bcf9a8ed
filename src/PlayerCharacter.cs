/*
 * Drives one combatant's model in a turn-based fight, turning sequenced combat callbacks into
 * animations, particle effects and sounds. An AbilityCast callback is cached in _animatedCallback,
 * and the ability state starts on this object's Animator once the current state ends. Animation
 * events from that state then call the public Caster* and Target* methods, which read the cached
 * callback to find the target and to check for a dodge or shield. Effect instances hang off linked
 * avatar parts and stay either until their persistent effect is removed or until the next
 * StartTurn or final bar update. EndAction closes the sequence and clears the cached callback, so
 * the event handlers are only valid between a cast and EndAction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.UI;
using ValbeLia.UI.Combat;
using static Networking.Message;
using UnityEngine;
using Random = UnityEngine.Random;

using CombatSystem;

public class PlayerCharacter : MonoBehaviour
{
    /// <summary>
    /// Maps animator state names to the root motion each state is expected to produce.
    /// PlayAnimation uses an entry to correct the root once the next state starts. For example,
    /// Attack moves 6.616 forward and Return moves 6.616 back, so that pair ends where it began. A
    /// state missing from this table clears LastMatchTargetData, so no correction follows it.
    /// </summary>
    private static Dictionary<string, MatchTargetData> _animationToMatchTargetData = new Dictionary<string, MatchTargetData>()
    {
        {"Attack", new MatchTargetData(){PositionOffset = new Vector3(0,0, 6.616f)}},
        {"AirAttack", new MatchTargetData(){PositionOffset = new Vector3(0,0, 6.616f)}},
        {"Attack1", new MatchTargetData(){PositionOffset = new Vector3(0,0, 6.616f)}},
        {"Attack2", new MatchTargetData(){PositionOffset = new Vector3(0,0, 6.616f)}},
        {"Attack3", new MatchTargetData(){PositionOffset = new Vector3(0,0, 6.616f)}},
        {"Turn", new MatchTargetData(){RotationOffset = new Vector3(0,-90,0)}},
        {"Rotate", new MatchTargetData(){RotationOffset = new Vector3(0,-90,0)}},
        {"FallSide", new MatchTargetData(){PositionOffset = new Vector3(5.5f,0,-1.116f),RotationOffset = new Vector3(0,-90,0)}},
        {"Return", new MatchTargetData(){PositionOffset = new Vector3(0,0, -6.616f)}},
        {"Damage", new MatchTargetData()},
        {"Damage1", new MatchTargetData()},
        {"Damage2", new MatchTargetData()},
        {"Damage3", new MatchTargetData()},
        {"Dodge", new MatchTargetData()},
        {"SwordCast", new MatchTargetData()},
        {"Cast", new MatchTargetData()},
        {"Cast1", new MatchTargetData()},
        {"Cast2", new MatchTargetData()},
        {"Cast3", new MatchTargetData()},
    };

    /// <summary>
    /// PositionOffset is read in the frame of the rotation held when the animation started.
    /// RotationOffset is in Euler degrees and is applied after that start rotation.
    /// </summary>
    public class MatchTargetData
    {
        public Vector3 PositionOffset = Vector3.zero;
        public Vector3 RotationOffset = Vector3.zero;
    }

    /// <summary>
    /// ToString() of these values is used as an animator state name and as an effect-list and clip
    /// name, for example Death in ShowDeath and Idle in ResetAction.
    /// </summary>
    public enum AnimationTypes {
        Attack = 0,
        Attack2 = 1,
        Attack3 = 2,
        Cast = 3,
        SwordCast = 4,
        Cast3 = 5,
        Death = 6,
        Meditation = 7,
        Buff = 8,
        Cast2 = 9,
        Idle = 10,
        Turn = 11,
        Return = 12,
        Dodge = 13,
        FallSide = 21,
        Damage = 22,
        LiftDamage = 23,
        Damage3 = 24,
    }

    /// <summary>
    /// Holds a set of effect names played through an EffectPlayer. StopPersistentEffectById stops
    /// all of those names together when a PersistentFx carries one of these.
    /// </summary>
    private class AnimationFxData
    {
        public readonly string[] FxNames;
        public readonly EffectPlayer EffectPlayer;
        public readonly bool WipeOnEndTurn;

        public AnimationFxData(string[] fxNames, EffectPlayer effectPlayer, bool wipeOnEndTurn = true)
        {
            FxNames = fxNames;
            EffectPlayer = effectPlayer;
            WipeOnEndTurn = wipeOnEndTurn;
        }
    }

    /// <summary>
    /// PlayAnimation uses this as its default cross-fade length. ShowDeath chooses between the two
    /// constants.
    /// </summary>
    private const float FirstAniTransitionDuration = 0.01f;
    private const float DefaultAniTransitionDuration = 0.01f;
    /// <summary>
    /// Set only by ShowComboEffects during a live encounter. The final BarsUpdate reads it to
    /// decide whether to clear the combo panel.
    /// </summary>
    private bool _isCombo;

    /// <summary>
    /// ShowDeath clears this once, so the death animation plays only once. While it is false, the
    /// teleport check and the Idle reset in ResetAction are skipped.
    /// </summary>
    [System.NonSerializedAttribute]
    public bool isAlive = true;

    public Shared.CharacterTypes CharacterType;

    private Dictionary<string, PlayerCharacter.AnimationFxData[]> _animationToFXData = new Dictionary<string, PlayerCharacter.AnimationFxData[]>();
    private Dictionary<string, PlayerCharacter.AnimationFxData[]> _effectNameToFXData = new Dictionary<string, PlayerCharacter.AnimationFxData[]>();

    public Animator VisualPartAnimator;
    public Transform _floatingTextOrigin;

    public ShaderVariantCollection ShaderVC;

    [SerializeField, Tooltip("Avatar part links.")]
    private List<AvatarPartLink> avatarLinks;

    [Tooltip("Effect list")]
    public List<FxDataList> effects;
    /// <summary>
    /// Every AbilityCast callback overwrites this, including casts by other characters, and
    /// EndAction sets it to null. The dodge and shield checks and all Target* methods dereference
    /// it, so they must run between those two points.
    /// </summary>
    private Networking.Message.CombatCallback _animatedCallback;    // cache for future usage inside events
    /// <summary>
    /// Holds the pose at the start of the current chain of match-targeted animations. PlayAnimation
    /// moves it forward by each finished step's offsets.
    /// </summary>
    private Quaternion _lastRotationOnAnimationStart = new Quaternion();
    private Vector3 _lastPositionOnAnimationStart = new Vector3();
    /// <summary>
    /// Compared with Fighter.CombatSpecificCharacterUID and with the character and target UIDs
    /// carried in callbacks.
    /// </summary>
    [System.NonSerializedAttribute]
    public int CharacterUID;
    /// <summary>
    /// This is null when the previous animation had no table entry. ResetAction also sets it to
    /// null.
    /// </summary>
    [System.NonSerializedAttribute]
    public MatchTargetData LastMatchTargetData;    //For events call to full delta matchPos

    /// <summary>
    /// Does a linear search on every access and returns null when no fighter has this UID. It
    /// dereferences Encounter.CurrentEncounter, so it is only usable while an encounter exists.
    /// </summary>
    public CombatSystem.Encounter.Fighter Fighter
    {
        get
        {
            return Encounter.CurrentEncounter.Fighters.Find((fighter) => {return fighter.CombatSpecificCharacterUID == CharacterUID;});
        }

    }

    /// <summary>
    /// Reads the map that InitializeInstance builds. A missing part logs a warning and returns
    /// null, so callers must check the result.
    /// </summary>
    public Transform GetAvatarPart(AvatarPartTypes partType)
    {
        if (_avatarPartToTransform.ContainsKey(partType))
        {
            return _avatarPartToTransform[partType];
        }
        Debug.LogWarning("This avatar does not has link to " + partType);
        return null;
    }

    [System.Serializable]
    public class AvatarPartLink
    {
        public AvatarPartTypes type;
        public Transform partTrans;
    }

    /// <summary>
    /// When two links share the same type, the later one in avatarLinks replaces the earlier one.
    /// </summary>
    private Dictionary<AvatarPartTypes, Transform> _avatarPartToTransform = new Dictionary<AvatarPartTypes, Transform>();

    [SerializeField, Tooltip("Audio list")]
    private List<AudioClip> _audioList;
    private AudioSource _audioSource;
    private Dictionary<string, AudioClip> _audioNameToClip = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Rebuilds the lookups on every enable. Clearing them first lets a second enable run without
    /// hitting the duplicate-key check in Dictionary.Add.
    /// </summary>
    private void InitializeInstance()
    {
        _audioSource = GetComponent<AudioSource> ();

        _audioNameToClip.Clear();
        // Null clips are skipped. Clip names must be unique, because Add throws on a repeated key.
        foreach (AudioClip audioClip in _audioList) {
			if (audioClip)
			{
            	_audioNameToClip.Add(audioClip.name, audioClip);
			}
        }

        _avatarPartToTransform.Clear();
        foreach (AvatarPartLink avatarLink in avatarLinks)
        {
            _avatarPartToTransform[avatarLink.type] = avatarLink.partTrans;
        }

        // Warms up the shader variants once, so later effect spawns don't compile them on first
        // use.
        if (ShaderVC)
        {
            if(!ShaderVC.isWarmedUp)
                ShaderVC.WarmUp();
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means that only enabled characters receive
    /// callbacks. It also stops the handler from being added twice across enable cycles.
    /// </summary>
    private void OnEnable()
    {
        CombatSceneManager.CombatCallbackSequencedEvent += this.OnCombatCallbackSequenced;
        this.InitializeInstance();
    }

    private void OnDisable()
    {
        CombatSceneManager.CombatCallbackSequencedEvent -= this.OnCombatCallbackSequenced;
    }

#region callbacks

    /// <summary>
    /// Every enabled PlayerCharacter receives every callback and branches on OpCode. Only the parts
    /// guarded by a UID check are limited to this character.
    /// </summary>
    public void OnCombatCallbackSequenced(Networking.Message.CombatCallback message)
    {
        if (message.OpCode == Networking.Message.CombatCallback.OperationCodes.AbilityCast)
        {
            _animatedCallback = message;

            if (message.CharacterUID == this.CharacterUID)
            {
                // need for pred callback animation
                var animator = GetComponent<Animator>();
                // This uses the Animator on this object, which plays ability states, not
                // VisualPartAnimator. The time left in the current state is its length times the
                // fraction not yet played. For example, a 2 s state at normalizedTime 0.25 leaves
                // 1.5 s before the cast starts.
                AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

                var animationLeft = state.length * (1f - state.normalizedTime);

                StartCoroutine(CastAbilityAfter(message, animationLeft));
            }
        }
        else if (message.OpCode == Networking.Message.CombatCallback.OperationCodes.StartTurn)
        {
            // Every character, not only the one whose turn starts, stops and destroys the effects
            // it queued for the end of turn.
            foreach (Transform effect in effectsToWipeOnEndTurn)
            {
				if (effect)
				{
                	StopEffect(effect);
				}
            }
            effectsToWipeOnEndTurn.Clear();

            if (message.CharacterUID == this.CharacterUID)
            {
                Debug.Log("Start turn: " + this.Fighter.UserName);
                HideBuffsAtStart();
            }

            if (Encounter.CurrentEncounter != null)
            {
			    // The status is the player panel or the target panel, whichever belongs to this
			    // UID.
			    var status = GetCharStatusByUID(CharacterUID);
			    status.UpdateAllUI();
            }
        }
        else if (message.OpCode == Networking.Message.CombatCallback.OperationCodes.EffectsUpdate)
        {
            // Effect durations are shortened only when the team whose turn it is matches this
            // fighter's team. The UI is refreshed only when CheckForDeadCharacters finds a dead
            // fighter.
            var status = GetCharStatusByUID(CharacterUID);
            if (Encounter.CurrentEncounter.IsWhiteTurn == status.Fighter.IsInWhiteTeam)
                status.ReduceLengthOfEffects();
            RemovePersistentEffects(message);
            if(CheckForDeadCharacters())
                status.UpdateAllUI();
        }
    }

    /// <summary>
    /// Plays the ability state from its start on the first layer that has a state with that name.
    /// The camera state uses the same name plus "Enemy" when another user's fighter casts in an
    /// encounter, or when the fitting flag isFromCaster is false. For example, a cast of Fireball
    /// by an opponent plays FireballEnemy. Because &amp;&amp; binds tighter than ||, the
    /// isFromCaster test applies even during an encounter.
    /// </summary>
    private IEnumerator CastAbilityAfter(CombatCallback message, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        var animator = GetComponent<Animator>();

        animator.Play(message.AbilityName, -1, 0f);
        string cameraAnimationName = message.AbilityName;
        if (Encounter.CurrentEncounter != null && LoginState.UserName != Fighter.UserName || Testing.AnimationFitting.isFromCaster == false)
        {
            cameraAnimationName += "Enemy";
        }
        CameraFollower.PlayAnimation(cameraAnimationName);

        // Combo effects are only considered for abilities registered as CharacterAbility.
        if (Ability.AbilityNameToAbility.ContainsKey(message.AbilityName) &&
            Ability.AbilityNameToAbility[message.AbilityName].Type == AbilityType.CharacterAbility)
        {
            ShowComboEffects();
        }
    }

    /// <summary>
    /// Each RemovePersistentEffect entry in the callback stops the effect instances tied to its Id.
    /// An Id that has no tracked instance does nothing.
    /// </summary>
    void RemovePersistentEffects(Networking.Message.CombatCallback message)
    {
        var persistentEffects = message.Effects.FindAll(effect => effect is Effect.RemovePersistentEffect);

        foreach (var persistentEffect in persistentEffects)
        {
            StopPersistentEffectById(((Effect.RemovePersistentEffect) persistentEffect).Id);
        }
    }

    #endregion

    #region Visual effects

    /// <summary>
    /// During an encounter, _isCombo is true only when this fighter holds a completed Combo
    /// persistent effect. Outside an encounter, the fitting flag decides whether the effect plays,
    /// and _isCombo is left unchanged.
    /// </summary>
    private void ShowComboEffects()
    {
        if (Encounter.CurrentEncounter != null)
        {
            // Animation does not contain combo info in fitting scene
            _isCombo = false;
            if (Fighter.PersistentEffects.Find(pe => pe is PersistentEffect.Combo && (pe as PersistentEffect.Combo).IsCompleted) != null)
            {
                _isCombo = true;
                CasterPlayEffect("Combo");
            }
        }
        else if (Testing.AnimationFitting.IsCombo)
        {
            CasterPlayEffect("Combo");
        }
    }

    /// <summary>
    /// Stops the effect instances of listed defensive buffs that have at most one turn left. Hidden
    /// is set from whether the list maps the buff type to itself.
    /// </summary>
    void HideBuffsAtStart()
    {
        foreach (var persistentEffect in this.Fighter.PersistentEffects)
        {
            if (persistentEffect.Turns <= 1 && PersistentEffect.DefenciveBuffList.ContainsKey(persistentEffect.Type))
            {
                persistentEffect.Hidden = PersistentEffect.DefenciveBuffList[persistentEffect.Type] == persistentEffect.Type;
                StopPersistentEffectById(persistentEffect.Id);
            }
        }
    }

    /// <summary>
    /// In an encounter, each fighter with Health at or below 0 gets ShowDeath on the
    /// PlayerCharacter whose Fighter matches it. The result is true whenever a dead fighter exists,
    /// even if its death was already shown. Outside an encounter, the fitting scene's
    /// deathCharacterID picks the character instead.
    /// </summary>
    public static bool CheckForDeadCharacters()
    {
        if(Encounter.CurrentEncounter != null)
        {
            List<CombatSystem.Encounter.Fighter> deadFighters = Encounter.CurrentEncounter.Fighters.FindAll((fighter) => fighter.Health <= 0);
            foreach (var deadFighter in deadFighters)
            {
                // FindObjectsOfType returns only active objects, so an inactive character is not
                // found and shows no death.
                var deadCharacter =
                    UnityEngine.Object.FindObjectsOfType<PlayerCharacter>().ToList().Find(
                        playerCharacter => (playerCharacter.Fighter == deadFighter));
                if (deadCharacter)
                {
                    deadCharacter.ShowDeath();
                }
            }
            return deadFighters.Count > 0;
        }
        PlayerCharacter testCharacter = UnityEngine.Object.FindObjectsOfType<PlayerCharacter>().ToList().Find(playerCharacter => playerCharacter.CharacterUID == Testing.AnimationFitting.deathCharacterID);
        if (testCharacter)
            testCharacter.ShowDeath();
        return testCharacter != null;
    }

    private void ShowDeath()
    {
        if (!isAlive)
            return;
        isAlive = false;

        Debug.Log("Show death of characterUID " + CharacterUID);
		
        // Both constants are 0.01, so every branch currently gives the same fade length.
        var crossFadeDuration = Debug.isDebugBuild ? (CharacterUID == 0 ? FirstAniTransitionDuration : DefaultAniTransitionDuration) : DefaultAniTransitionDuration;
        VisualPartAnimator.CrossFade(AnimationTypes.Death.ToString(), crossFadeDuration);
        this.PlayEffect(AnimationTypes.Death.ToString());

        CasterPlayAudio(AnimationTypes.Death.ToString());
        AudioManager.Instance.StopMusicSlowly();
    }

    /// <summary>
    /// ORs the check across all active characters and calls TeleportEveryone at most once.
    /// EndAction uses the return value to stop early.
    /// </summary>
    public static bool TeleportIfNeeded()
    {
        bool bNeedToTeleport = false;
        var players = UnityEngine.Object.FindObjectsOfType<PlayerCharacter>();
        foreach (var player in players)
        {
            bNeedToTeleport |= player.IsNeedToTeleport();
        }

        if (bNeedToTeleport)
        {
            CombatSceneManager.TeleportEveryone();
        }

        return bNeedToTeleport;
    }

    private bool IsNeedToTeleport()
    {
        // Compares the squared distance from the world origin with 11², which avoids a square
        // root. For example, a character at (8, 0, 8) gives 128 > 121, so it needs a teleport. A
        // dead character never triggers one.
        return isAlive && base.transform.position.sqrMagnitude > 121;
    }

    /// <summary>
    /// Does the same search as the Fighter property, but for any UID.
    /// </summary>
    private CombatSystem.Encounter.Fighter GetFighterByUID(int combatUID)
    {
        return CombatSystem.Encounter.CurrentEncounter.Fighters.Find((fighter) => fighter.CombatSpecificCharacterUID == combatUID);
    }

    #endregion

    #region GameState

    /// <summary>
    /// Checks the player panel first and then the target panel. It returns null when this UID
    /// belongs to neither.
    /// </summary>
    private static ValbeLia.UI.Combat.CharacterStatus GetCharStatusByUID(int characterUID)
    {
        if (ValbeLia.UI.GameState.Instance.PlayerStatus.Fighter.CombatSpecificCharacterUID ==
            characterUID)
        {
            return ValbeLia.UI.GameState.Instance.PlayerStatus;
        }
        else if (ValbeLia.UI.GameState.Instance.TargetStatus.Fighter.CombatSpecificCharacterUID ==
                 characterUID)
        {
            return ValbeLia.UI.GameState.Instance.TargetStatus;
        }
        return null;
    }

    #endregion

    #region Animation events

    /// <summary>
    /// Called as an animation event. It needs _animatedCallback to be set, because the player panel
    /// shows that callback's effects.
    /// </summary>
    public void ShowSkillCost()
    {
        if (ValbeLia.UI.GameState.Instance != null)
        {
            ValbeLia.UI.GameState.Instance.PlayerStatus.ShowEffects(_animatedCallback.Effects);
            ValbeLia.UI.GameState.Instance.PlayerStatus.ShowCost();
            ValbeLia.UI.GameState.Instance.TargetStatus.ShowCost();
        }
    }

    /// <summary>
    /// deltaMultiplier is passed on to both panels. An event value of exactly 1 marks the final
    /// update, which also refreshes effect icons, wipes end-of-turn effects and may clear the combo
    /// panel.
    /// </summary>
    public void BarsUpdate(float deltaMultiplier)
    {
        if (ValbeLia.UI.GameState.Instance != null)
        {
            ValbeLia.UI.GameState.Instance.PlayerStatus.UpdateBars(deltaMultiplier, true, _animatedCallback.Effects);
            ValbeLia.UI.GameState.Instance.TargetStatus.UpdateBars(deltaMultiplier, true);
            if (deltaMultiplier == 1)
            {
                ValbeLia.UI.GameState.Instance.PlayerStatus.UpdateEffects();
                ValbeLia.UI.GameState.Instance.TargetStatus.UpdateEffects();

                foreach (Transform effect in effectsToWipeOnEndTurn)
                {
					if (effect)
					{
                    	StopEffect(effect);
					}
                }
                effectsToWipeOnEndTurn.Clear();

                // The combo panel is cleared only when this character flagged a combo and the
                // current turn belongs to the team of the player panel's fighter.
                if (_isCombo && Encounter.CurrentEncounter.IsWhiteTurn == ValbeLia.UI.GameState.Instance.PlayerStatus.Fighter.IsInWhiteTeam)
                {
                    Debug.Log("Clear combo at: " + Time.time);
                    ValbeLia.UI.ComboPanel.instance.Clear();
                }
            }
        }
    }

    public void CasterPersistentEffectsUpdate()
    {
        PersistentEffectsUpdate();
    }

    /// <summary>
    /// While GameState exists, it refreshes the effect icons of the status panel for every active
    /// PlayerCharacter. It relies on GetCharStatusByUID finding a panel for each of them.
    /// </summary>
    public void PersistentEffectsUpdate()
    {
        var addPersistentEffects = _animatedCallback.Effects.FindAll(
            effect => effect is Effect.AddPersistentEffect);
        PlayerCharacter[] players = UnityEngine.Object.FindObjectsOfType<PlayerCharacter>();

        foreach (var player in players)
        {
            if (ValbeLia.UI.GameState.Instance != null)
            {
                var stat = GetCharStatusByUID(player.CharacterUID);
                stat.UpdateEffects();
            }
        }
    }

    /// <summary>
    /// Stat potions print BaseValue as it is, for example "+5 Agility". Percentage potions scale it
    /// by 100, so a BaseValue of 0.25 becomes "+25% Shield". Any other type prints its enum name.
    /// </summary>
    private string GetEffectText(PersistentEffect.EffectType effectType, int effectLevel)
    {
        var effect = PersistentEffect.GetEffectByType(effectType, effectLevel);
        string text = string.Empty;
        switch (effectType)
        {
            case PersistentEffect.EffectType.PotionAgility:
                text += "+" + effect.BaseValue + " Agility";
                break;
            case PersistentEffect.EffectType.PotionStrength:
                text += "+" + effect.BaseValue + " Strength";
                break;
            case PersistentEffect.EffectType.PotionStamina:
                text += "+" + effect.BaseValue + " Stamina";
                break;
            case PersistentEffect.EffectType.PotionIntellect:
                text += "+" + effect.BaseValue + " Intellect";
                break;
            case PersistentEffect.EffectType.PotionMagicShield:
                text += "+" + effect.BaseValue * 100 + "% Shield";
                break;
            case PersistentEffect.EffectType.PotionDodge:
                text += "+" + effect.BaseValue * 100 + "% Dodge";
                break;
            case PersistentEffect.EffectType.PotionCrit:
                text += "+" + effect.BaseValue * 100 + "% Crit";
                break;
            default:
                text += effectType.ToString();
                break;
        }
        return text;
    }
#endregion

    #region Audio events

    /// <summary>
    /// A name with no matching clip does nothing, so animation events can pass names that have no
    /// sound.
    /// </summary>
    public void CasterPlayAudio(string clipName)
    {
        AudioClip clip;
        if (_audioNameToClip.TryGetValue(clipName, out clip))
        {
            PlayAudio(clip);
        }
    }

    /// <summary>
    /// Here "success" means the cached callback holds no Dodge effect aimed at the target. The
    /// OnFail variants need such a dodge.
    /// </summary>
    public void CasterPlayAudioOnSuccess(string name)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            CasterPlayAudio(name);
        }
    }

    public void CasterPlayAudioOnFail(string name)
    {
        if (IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            CasterPlayAudio(name);
        }
    }

    /// <summary>
    /// Takes the clip from this character's list but plays it through the target's AudioSource.
    /// TargetPlayAudio, by contrast, looks the name up in the target's own list.
    /// </summary>
    public void TargetPlayMyAudio(string clipName)
    {
        AudioClip clip;
        if (_audioNameToClip.TryGetValue(clipName, out clip))
        {
            PlayerCharacter targetCharacter = GetPlayerCharacterByUID(_animatedCallback.TargetCharacterUID);
            targetCharacter.PlayAudio(clip);
        }
    }

    public void TargetPlayMyAudioOnSuccess(string clipName)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayMyAudio(clipName);
        }
    }

    public void TargetPlayMyAudioOnFail(string clipName)
    {
        if (IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayMyAudio(clipName);
        }
    }

    public void TargetPlayAudio(string clipName)
    {
        PlayerCharacter targetCharacter = GetPlayerCharacterByUID(_animatedCallback.TargetCharacterUID);
        targetCharacter.CasterPlayAudio(clipName);
    }

    public void TargetPlayAudioOnSuccess(string clipName)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayAudio(clipName);
        }
    }

    public void TargetPlayAudioOnFail(string clipName)
    {
        if (IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayAudio(clipName);
        }
    }

    /// <summary>
    /// PlayOneShot lets clips overlap on the one source. Nothing plays while the sound setting is
    /// off.
    /// </summary>
    private void PlayAudio(AudioClip audioClip)
    {
        if (SettingsState.Sounds)
            _audioSource.PlayOneShot (audioClip);
    }
		
    /// <summary>
    /// True when any Dodge effect in the callback is aimed at targetUID.
    /// </summary>
    private static bool IsDodge(int targetUID, CombatCallback animatedCallback)
    {
        return animatedCallback.Effects.Find(effect => effect is Effect.Dodge && effect.TargetUID == targetUID) != null;
    }

    private static bool IsShield(int targetUID, CombatCallback animatedCallback)
    {
        return animatedCallback.Effects.Any(effect => effect is Effect.Shield && effect.TargetUID == targetUID);
    }

#endregion

#region Animation events

    public void CasterPlayAnimation(string name)
    {
        PlayAnimation(name);
    }

    /// <summary>
    /// Passes the enum name to PlayAnimation, which uses its default cross-fade duration.
    /// </summary>
    public void CasterPlayFadedAnimation(AnimationTypes aniType)
    {
        PlayAnimation(aniType.ToString());
    }

    /// <summary>
    /// Uses the first effect list whose name matches and logs a warning when none does.
    /// </summary>
    public void CasterPlayEffect(string name)
    {
        var effectList = effects.FirstOrDefault(fxDataList => fxDataList.name == name);
        if (effectList != null)
        {
            PlayEffectList(effectList);
        }
        else
        {
            Debug.LogWarning("Can't find effect list named: " + name);
        }
    }

    /// <summary>
    /// Each instance takes its prefab's name, so a bound instance of that prefab directly under the
    /// Root part blocks a replay. The Root part must be linked, or the indexer throws.
    /// </summary>
    public void CasterPlayEffectIfAirBuff1NotPersist(string name)
    {
		Transform effectsOffsetTrans = _avatarPartToTransform[AvatarPartTypes.Root];
        if (effectsOffsetTrans.Find("NinjaAir_Baf_PlayerPosition") == null)
        {
            CasterPlayEffect(name);
        }
    }

    /// <summary>
    /// Scans all active characters. When nothing matches it logs a warning and returns null, and
    /// the Target* callers dereference that result.
    /// </summary>
    private static PlayerCharacter GetPlayerCharacterByUID(int combatUID)
    {
        PlayerCharacter[] players = UnityEngine.Object.FindObjectsOfType<PlayerCharacter>();
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].CharacterUID == combatUID)
            {
                return players[i];
            }
        }
        Debug.LogWarning("Can't to find PlayerCharacter by UID:" + combatUID);
        return null;
    }

    public void TargetPlayAnimation(string name)
    {
        PlayerCharacter targetCharacter = GetPlayerCharacterByUID(_animatedCallback.TargetCharacterUID);
        targetCharacter.PlayAnimation(name);
    }

    public void TargetPlayEffect(string name)
    {
        var effectList = effects.FirstOrDefault(fxDataList => fxDataList.name == name);
        if (effectList != null)
        {
            PlayerCharacter targetCharacter = GetPlayerCharacterByUID(_animatedCallback.TargetCharacterUID);
            targetCharacter.PlayEffectList(effectList);
        }
        else
        {
            Debug.LogWarning("Can't find effect list named: " + name);
        }
    }

    public void CasterPlayEffectOnSuccess(string name)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            CasterPlayEffect(name);
        }
    }

    public void CasterPlayAnimationOnSuccess(string name)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            CasterPlayAnimation(name);
        }
    }

    public void CasterPlayAnimationOnFail(string name)
    {
        if (IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            CasterPlayAnimation(name);
        }
    }

    public void TargetPlayAnimationOnSuccess(string name)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayAnimation(name);
        }
    }

    public void TargetPlayEffectOnSuccess(string name)
    {
        if (!IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayEffect(name);
        }
    }

    public void TargetPlayEffectOnShield(string name)
    {
        if (IsShield(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayEffect(name);
        }
    }

    public void TargetPlayAnimationOnFail(string name)
    {
        if (IsDodge(this._animatedCallback.TargetCharacterUID, _animatedCallback))
        {
            TargetPlayAnimation(name);
        }
    }

    /// <summary>
    /// The order matters. Deaths are shown first, then the teleport check. When a teleport starts,
    /// the method returns before it clears the callback and before FinishEventExecution.
    /// </summary>
    public void EndAction()
    {
        CheckForDeadCharacters();

        if (TeleportIfNeeded())
        {
            return;
        }

        Testing.AnimationFitting.IsAction = false;
        Testing.AnimationFitting.NewAnimationState(CharacterUID, "EndActionEvent");
        _animatedCallback = null;
        Debug.Log("EndAction " + Time.time.ToString("0.00"));
	
        CombatSceneManager.FinishEventExecution();
    }

    /// <summary>
    /// Stops every coroutine on this component, including a pending CastAbilityAfter, root
    /// corrections and sound fades. Clearing LastMatchTargetData makes the next PlayAnimation start
    /// a fresh chain from the current transform.
    /// </summary>
    public void ResetAction()
    {
        GetComponent<Animator>().Play(Shared.AbilityNames.Nothing);
        if (this.isAlive)
        {
            VisualPartAnimator.Play(AnimationTypes.Idle.ToString());//reset to avoid repeating
        }

        StopAllCoroutines();
        LastMatchTargetData = null;
    }

#endregion

	/// <summary>
	/// Expects an object that enumerates FxData. Null entries are logged with the list as the
	/// context object, and the other entries still play.
	/// </summary>
	private void PlayEffectList(UnityEngine.Object fxDataListObj)
    {
        var fxDataList = fxDataListObj as IEnumerable<FxData>;
        foreach (FxData fxData in fxDataList)
        {
            if (fxData != null)
            {
                PlayEffectByFxData(fxData);
            }
            else
            {
                Debug.LogWarning("Error! Null reference at " + fxDataListObj.name, fxDataListObj);
            }
        }
    }

    /// <summary>
    /// Effect instances tied to persistent-effect ids. StopPersistentEffectById removes them.
    /// </summary>
    private List<PersistentFx> ActivePersistentFxList = new List<PersistentFx>();
    /// <summary>
    /// Instances stopped at the next StartTurn callback or at the final BarsUpdate, whichever comes
    /// first.
    /// </summary>
    private List<Transform> effectsToWipeOnEndTurn = new List<Transform>();

    /// <summary>
    /// Two gates run before spawning. An effect marked as additional for a persistent type needs
    /// this fighter to hold that type, except during an action in the fitting scene. An effect with
    /// RequiredEnemy needs the cached target to be of that character type.
    /// </summary>
    private void PlayEffectByFxData(Object fxDataObj)
    {
        FxData fxData = fxDataObj as FxData;

        if (fxData.ShowLikeAdditionalFor != PersistentEffect.EffectType.Undefined)
        {
            if(!Testing.AnimationFitting.IsFittingScene || !Testing.AnimationFitting.IsAction)
            {
                var hasEffects = Fighter.PersistentEffects.Find(pe => (pe.Type == fxData.ShowLikeAdditionalFor));
                if (hasEffects == null)
                    return;
            }

        }

	    if (fxData.RequiredEnemy != Shared.CharacterTypes.Undefined)
	    {
		    var enemy = GetPlayerCharacterByUID(_animatedCallback.TargetCharacterUID);
		    if (enemy.CharacterType != fxData.RequiredEnemy)
			    return;
	    }
        
        Transform parentTrans;
        if (_avatarPartToTransform.TryGetValue(fxData.alignWith, out parentTrans)) //Get relevant avatar part
        {
            Transform effectInstTrans = GameObject.Instantiate(fxData.effect);
            effectInstTrans.name = fxData.effect.name;
            // A bound instance follows the avatar part. An unbound one is only placed at the
            // part's pose once.
            if (fxData.isBindingToAvatar)
            {
                effectInstTrans.parent = parentTrans;
                effectInstTrans.localPosition = Vector3.zero;
                effectInstTrans.localRotation = Quaternion.identity;
            }
            else
            {
                effectInstTrans.position = parentTrans.position;
                effectInstTrans.rotation = parentTrans.rotation;
            }

            var isWipingOnEndTurn = fxData.isWipeOnEndTurn;

            // Removals in the callback are handled first. The new instance is then tied to an
            // AddPersistentEffect aimed at this character with the matching type. If no such entry
            // exists, the instance is wiped at the end of turn instead.
            if (fxData.isPersistent)
            {
                RemovePersistentEffects(_animatedCallback);

                var addPersEffect = _animatedCallback.Effects.Find(effect => effect.TargetUID == this.CharacterUID && effect is Effect.AddPersistentEffect && (effect as Effect.AddPersistentEffect).Type == fxData.TargetPersistentType) as Effect.AddPersistentEffect;
                if (addPersEffect != null)
                {
                    isWipingOnEndTurn = false;
                    var persistentFx = new PersistentFx() { tiedPersistentEffectId = addPersEffect.Id, effectTrans = effectInstTrans };
                    ActivePersistentFxList.Add(persistentFx);
                }
                else
                {
                    isWipingOnEndTurn = true;
                }
            }

            if (isWipingOnEndTurn)
            {
                effectsToWipeOnEndTurn.Add(effectInstTrans);
            }

            // A value of 0 or less leaves the instance alive until it is stopped.
            if (fxData.destroyAfter > 0)
            {
                Destroy(effectInstTrans.gameObject, fxData.destroyAfter);
            }

            // Disables the instance's own sound when game sounds are off.
            if (SettingsState.Sounds == false)
            {
                AudioSource source = effectInstTrans.GetComponent<AudioSource>();
                if (source)
                {
                    source.enabled = false;
                }
            }
        }
        else
        {
            Debug.LogWarning("Can't to find parent transform for effect. Check avatart links for " + base.name
            + ". AvatarPartName: " + fxData.alignWith, this.gameObject);
        }
    }

    /// <summary>
    /// FindAll returns a copy, so StopPersistentEffect can remove entries from the live list during
    /// the loop. Entries that carry fxData are stopped by name through their EffectPlayer and are
    /// left in the list.
    /// </summary>
    private void StopPersistentEffectById(int effectId)
    {
        var persistentFXToRemove = ActivePersistentFxList.FindAll(pfx => pfx.tiedPersistentEffectId == effectId);
        foreach (var persistentFx in persistentFXToRemove)
        {
            if (persistentFx.fxData != null)
            {
                persistentFx.fxData.EffectPlayer.StopEffect(persistentFx.fxData.FxNames);
            }
            else
            {
                StopPersistentEffect(persistentFx);
            }
        }
    }

    private void StopPersistentEffect(PersistentFx persistFx)
    {
        ActivePersistentFxList.Remove(persistFx);
        if (persistFx.effectTrans)
        {
            StopEffect(persistFx.effectTrans);
        }
    }

    /// <summary>
    /// Stop(true) also stops child particle systems, and the sound fades over 1 s. The object is
    /// destroyed after 5 s, so live particles can finish.
    /// </summary>
    private void StopEffect(Transform effectTrans)
    {
        ParticleSystem[] particles = effectTrans.GetComponentsInChildren<ParticleSystem>();
        foreach (var particleSystem in particles)
        {
            particleSystem.Stop(true);
        }
        AudioSource audioSource = effectTrans.GetComponent<AudioSource>();
        if (audioSource)
        {
            StartCoroutine(MuffleSoundSmoothly(audioSource, 1f));
        }
        Destroy(effectTrans.gameObject, 5);
    }

    /// <summary>
    /// Lowers the volume every 0.1 s, reaching 0 after about ten steps for a 1 s fade. For example,
    /// a start volume of 0.8 falls to about 0.72 after the first step. Mathf.Lerp clamps its
    /// fraction, so an overshoot still gives 0.
    /// </summary>
    IEnumerator MuffleSoundSmoothly(AudioSource audioSource, float timeToMuffle)
    {
        float time = 0;
        float timeStep = 0.1f;
        float startVolume = audioSource.volume;

        while (time < timeToMuffle)
        {
            time += timeStep;
            audioSource.volume = Mathf.Lerp(startVolume, 0, time / timeToMuffle);
            yield return new WaitForSeconds(timeStep);
        }
    }

    /// <summary>
    /// The code here fills effectTrans. The fxData path in StopPersistentEffectById is used only
    /// when fxData is set.
    /// </summary>
    private class PersistentFx
    {
        public int tiedPersistentEffectId;
        public Transform effectTrans;
        public AnimationFxData fxData;

    }

    /// <summary>
    /// PlayAnimation calls this with the animation name, so every animation looks for an effect
    /// list of the same name. A warning is logged when none exists.
    /// </summary>
    private void PlayEffect(string effectName)
    {
        var effectList = effects.FirstOrDefault(fxDataList => fxDataList.name == effectName);

        if (effectList != null)
        {
            foreach (FxData fxData in effectList)
            {
                if (fxData != null)
                {
                    PlayEffectByFxData(fxData);
                }
                else
                {
                    Debug.LogWarning("Error! Null reference at " + effectList.name, effectList);
                }
            }
        }
        else
        {
            Debug.LogWarning("Error! Can't to find effect list with name: " + effectName);
        }

    }

    /// <summary>
    /// If the previous animation had match data, the root is first eased toward that animation's
    /// expected end pose over 0.3 s. The new state then cross-fades in from its start, with its
    /// same-name effect and clip. For example, from (0,0,0) facing +Z, Attack records start
    /// (0,0,0). A following Return eases the root to (0,0,6.616) and moves the start there. A
    /// following state outside the table eases the root back to (0,0,0) and ends the chain.
    /// </summary>
    private void PlayAnimation(string animationName, float crossFadeDuration = FirstAniTransitionDuration)
    {
        Testing.AnimationFitting.NewAnimationState(CharacterUID, animationName);
        if (LastMatchTargetData != null)
        {
            StartCoroutine(PostMatchTarget(_lastPositionOnAnimationStart + _lastRotationOnAnimationStart * LastMatchTargetData.PositionOffset, _lastRotationOnAnimationStart * Quaternion.Euler(LastMatchTargetData.RotationOffset), 0.3f));
        }

        VisualPartAnimator.CrossFade(animationName, crossFadeDuration, 0, 0);

        this.PlayEffect(animationName);
        CasterPlayAudio(animationName);
        MatchTargetData matchTargetData;
        if (_animationToMatchTargetData.TryGetValue(animationName, out matchTargetData))
        {
            // The first match-targeted animation in a chain starts from the real transform. Later
            // ones start from the previous target pose, so small drift does not build up.
            if(LastMatchTargetData == null)
            {
                _lastPositionOnAnimationStart = transform.position;
                _lastRotationOnAnimationStart = transform.rotation;
            }
            else {
                _lastPositionOnAnimationStart = _lastPositionOnAnimationStart + _lastRotationOnAnimationStart * LastMatchTargetData.PositionOffset;
                _lastRotationOnAnimationStart = _lastRotationOnAnimationStart * Quaternion.Euler(LastMatchTargetData.RotationOffset);
            }

            LastMatchTargetData = matchTargetData;
        }
        else
        {
            LastMatchTargetData = null;
        }
    }

    /// <summary>
    /// The rotation delta is measured by briefly turning the visual part to needRot and comparing
    /// its forward with the root's forward, then restoring the visual part. Each frame applies the
    /// share of the delta that matches the elapsed frame time. The first pass applies nothing, and
    /// the last step makes up the time left until endTime, so the shares add up to roughly the
    /// whole delta.
    /// </summary>
    private IEnumerator PostMatchTarget(Vector3 needPos, Quaternion needRot, float time)
    {
        float endTime = Time.time + time;

        Vector3 deltaPos = needPos - transform.position;
	    // Logs when the root is more than 0.05 units from the expected pose.
	    if (deltaPos.magnitude > 0.05f)
	    {
			UnityEngine.Debug.Log("deltaPos " + deltaPos + " need pos:" + needPos + " current:" + transform.position);
	    }
        Quaternion backRot = VisualPartAnimator.transform.rotation;
        VisualPartAnimator.transform.rotation = needRot;
        Quaternion deltaQuaternion = Quaternion.FromToRotation(this.transform.forward, VisualPartAnimator.transform.forward);
        VisualPartAnimator.transform.rotation = backRot;
        Vector3 deltaRot = deltaQuaternion.eulerAngles;
        float deltaTime = 0;
        float updateTime = Time.time;

        while (Time.time < endTime)
        {
            this.transform.Translate(Vector3.Lerp(Vector3.zero, deltaPos, deltaTime / time), Space.World);
            this.transform.rotation *= Quaternion.Lerp(Quaternion.identity, deltaQuaternion, deltaTime / time);
            updateTime = Time.time;
            yield return null;
            deltaTime = Time.deltaTime;
        }

        this.transform.Translate(Vector3.Lerp( Vector3.zero, deltaPos, (endTime - updateTime) / time), Space.World);
        this.transform.rotation *= Quaternion.Lerp(Quaternion.identity, deltaQuaternion, (endTime - updateTime) / time);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using CombatSystem;
using ValbeLia.UI;
using ValbeLia.UI.Combat;
using static Networking.Connection;
using static Networking.Message;
using UnityEngine;

/// <summary>
/// Plays the server's combat callbacks one at a time: an ability cast holds the queue until its
/// animation calls EndAction, or until its cast time has passed.
/// </summary>
public class CombatSceneManager : MonoBehaviour
{
    public static CombatSceneManager Instance;

    public static event Action<CombatCallback> CombatCallbackSequencedEvent;
    public static event Action EndTurnSequencedEvent;

    public static Queue<CombatCallback> CombatCallbackQue = new Queue<CombatCallback>();
    public static bool IsEventExecuting;
    public static float TurnTimer;
    public static float EndTurnTimePoint;

    // One prefab per character type; the local player stands on PlayerSpot.
    public List<PlayerCharacter> CharacterPrefabs;
    public Transform PlayerSpot;
    public Transform EnemySpot;

    public bool isTimeOutMoveEnabled;
    public Dictionary<int, PlayerCharacter> charactersByID = new Dictionary<int, PlayerCharacter>();

    private bool _isUIReady;
    private float _releaseTime;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        Client.EventSystem.CombatCallbackEvent += OnCombatCallback;
    }

    private void OnDisable()
    {
        Client.EventSystem.CombatCallbackEvent -= OnCombatCallback;
    }

    private void OnCombatCallback(CombatCallback message)
    {
        // The turn's end is taken from the arrival, so time spent in the queue counts.
        message.EndTurnTimePoint = Time.realtimeSinceStartup + message.TurnTime / 1000f;
        CombatCallbackQue.Enqueue(message);
    }

    private IEnumerator Start()
    {
        CameraFollower.FollowedTransforms.Clear();
        foreach (var fighter in Encounter.CurrentEncounter.Fighters)
        {
            var character = Instantiate(CharacterPrefabs.Find(c => c.CharacterType == fighter.CharacterType));
            character.CharacterUID = fighter.CombatSpecificCharacterUID;
            PutOnSpot(character);
            character.gameObject.SetActive(true);
            charactersByID[character.CharacterUID] = character;
            CameraFollower.FollowedTransforms.Add(character.transform);
        }

        Client.Send(new Combat { OpCode = Combat.OperationCodes.Ready }, false);

        // The combat UI comes up behind the fader only after the first callback, so nothing is
        // played before its panels are on.
        while (!GameState.Instance || !GameState.Instance.PlayerStatus.isActiveAndEnabled)
        {
            yield return null;
        }
        foreach (var fighter in Encounter.CurrentEncounter.Fighters)
        {
            if (fighter.UserName == LoginState.UserName)
                GameState.Instance.PlayerStatus.Fighter = fighter;
            else
                GameState.Instance.TargetStatus.Fighter = fighter;
        }
        _isUIReady = true;
    }

    /// <summary>
    /// Plays at most one callback a frame.
    /// </summary>
    private void Update()
    {
        TurnTimer = EndTurnTimePoint - Time.realtimeSinceStartup;
        // At time-out the move chosen so far is sent, as if the player had pressed the button.
        if (isTimeOutMoveEnabled && TurnTimer <= 0)
        {
            isTimeOutMoveEnabled = false;
            AbilityMenu.Instance.MakeMove();
        }

        if (Time.time >= _releaseTime)
            IsEventExecuting = false;
        if (!_isUIReady || IsEventExecuting || CombatCallbackQue.Count == 0)
            return;

        var message = CombatCallbackQue.Dequeue();
        if (message.Effects != null)
            ApplyEffects(Encounter.CurrentEncounter, message.Effects);
        if (message.OpCode == CombatCallback.OperationCodes.StartTurn)
        {
            Encounter.CurrentEncounter.TurnNumber = message.TurnNumber;
            EndTurnTimePoint = message.EndTurnTimePoint;
            isTimeOutMoveEnabled = Encounter.CurrentEncounter.Fighters.Find(
                f => f.CombatSpecificCharacterUID == message.CharacterUID).UserName == LoginState.UserName;
        }
        if (message.OpCode == CombatCallback.OperationCodes.AbilityCast)
        {
            IsEventExecuting = true;
            _releaseTime = Time.time + Ability.AbilityNameToAbility[message.AbilityName].CastDuration / 1000f;
        }

        CombatCallbackSequencedEvent.SafeInvoke(message);
        if (message.OpCode == CombatCallback.OperationCodes.EndTurn)
        {
            EndTurnSequencedEvent.SafeInvoke();
        }
    }

    /// <summary>
    /// Effects are applied before the callback is raised, because the status bars rewind from the
    /// fighters' totals. The server applies them by the same rule.
    /// </summary>
    public static void ApplyEffects(Encounter encounter, IEnumerable<Effect> effects)
    {
        foreach (var effect in effects)
        {
            var fighter = encounter.Fighters.Find(f => f.CombatSpecificCharacterUID == effect.TargetUID);
            if (fighter == null)
                continue;

            switch (effect)
            {
                case Effect.HealthChange health:
                    fighter.Health = Mathf.Clamp(fighter.Health + health.Value, 0, fighter.Attributes.MaxHealth);
                    break;
                case Effect.EnergyChange energy:
                    fighter.Energy = Mathf.Clamp(fighter.Energy + energy.Value, 0, fighter.Attributes.MaxEnergy);
                    break;
                case Effect.PotionsChange potions:
                    // Potions[0] is the total of all kinds.
                    fighter.Potions[(int)potions.PotionType] += potions.Value;
                    fighter.Potions[0] += potions.Value;
                    break;
                case Effect.ArmorChange armor:
                    fighter.Attributes.Armor += armor.Value;
                    break;
                case Effect.AddPersistentEffect add:
                    var added = PersistentEffect.GetEffectByType(add.Type, add.EffectLevel);
                    added.Id = add.Id;
                    fighter.PersistentEffects.Add(added);
                    break;
                case Effect.RemovePersistentEffect remove:
                    fighter.PersistentEffects.RemoveAll(pe => pe.Id == remove.Id);
                    break;
                case Effect.UpdatePersistentEffectTurns turns:
                    fighter.PersistentEffects.Find(pe => pe.Id == turns.Id).Turns = turns.Turns;
                    break;
                case Effect.UpdateComboState combo:
                    ((PersistentEffect.Combo)fighter.PersistentEffects.Find(pe => pe.Id == combo.Id)).State = combo.State;
                    break;
            }
        }
    }

    private void PutOnSpot(PlayerCharacter character)
    {
        var spot = character.Fighter.UserName == LoginState.UserName ? PlayerSpot : EnemySpot;
        character.transform.position = spot.position;
        character.transform.rotation = spot.rotation;
    }

    /// <summary>
    /// Puts every character back on its spot and the camera on its target.
    /// </summary>
    public static void TeleportEveryone()
    {
        foreach (var character in Instance.charactersByID.Values)
        {
            character.ResetAction();
            Instance.PutOnSpot(character);
        }
        CameraFollower.TeleportToTarget();
    }

    public static void FinishEventExecution()
    {
        IsEventExecuting = false;
    }
}

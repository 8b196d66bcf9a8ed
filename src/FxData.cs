using UnityEngine;

/// <summary>
/// One visual effect of an animation: the prefab, where it is placed and how long it lives.
/// </summary>
public class FxData : ScriptableObject
{
    public Transform effect;
    public AvatarPartTypes alignWith;
    public bool isBindingToAvatar;
    public bool isWipeOnEndTurn;
    /// <summary>
    /// Undefined: always shown; otherwise only while the fighter has that persistent effect.
    /// </summary>
    public CombatSystem.PersistentEffect.EffectType ShowLikeAdditionalFor = CombatSystem.PersistentEffect.EffectType.Undefined;
    /// <summary>
    /// Undefined: against any enemy.
    /// </summary>
    public Shared.CharacterTypes RequiredEnemy = Shared.CharacterTypes.Undefined;
    public bool isPersistent;
    public CombatSystem.PersistentEffect.EffectType TargetPersistentType;
    /// <summary>
    /// 0 or less: kept until stopped.
    /// </summary>
    public float destroyAfter;
}

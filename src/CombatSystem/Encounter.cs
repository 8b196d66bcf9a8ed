/*
 * Holds the serializable state of one combat encounter: its fighters, scene, turn counter and
 * which team is to move, plus three events that mark turn and combat boundaries. The nested
 * Fighter type carries per-combatant data. Fields without XmlIgnore are written by XmlSerializer,
 * while those marked XmlIgnore, such as damage tallies, potion bonus and the back-reference to the
 * encounter, are runtime state only. The stacked XmlElement attributes let base-typed members
 * round-trip their concrete subclasses. EndTurn, StartTurn and EndCombat each hand their event to
 * SafeInvoke, so the turn logic lives in the subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Shared;
using static Shared.Character;
using System.Xml.Serialization;

namespace CombatSystem
{
  [Serializable]
  public class Encounter
  {
    /// <summary>
    /// Static, so one value is shared by every Encounter; XmlSerializer does not write static
    /// fields in any case.
    /// </summary>
    [XmlIgnore]
    public static Encounter CurrentEncounter;

    [Serializable]
    public class Fighter
    {
      /// <summary>
      /// Excluded from both binary and XML serialization, so a deserialized Fighter has no
      /// encounter until one is assigned again.
      /// </summary>
      [NonSerialized]
      [XmlIgnore]
      public Encounter Encounter;

      /// <summary>
      /// True while CombatCount is 0 through 9; at the tenth completed count it becomes false.
      /// </summary>
      [XmlIgnore]
      public bool Calibration => CombatCount < 10;

      /// <summary>
      /// A fraction of maximum health, for example 50 / 200 gives 0.25; it is computed on every
      /// read and never stored.
      /// </summary>
      [XmlIgnore]
      public float HealthPart => Health / Attributes.MaxHealth;

      [XmlIgnore]
      public float EnergyPart => Energy / Attributes.MaxEnergy;

      private const int PotionsDefault = 2;

      [XmlIgnore]
      public float TakenDamage;

      [XmlIgnore]
      public float DirectTakenDamage;

      [XmlIgnore]
      public PseudoRandomChecker AbilityChecker = new PseudoRandomChecker();

      [XmlIgnore]
      public int PotionBonus;

      /// <summary>
      /// Three potion slots; only the first starts filled, with PotionsDefault (2) potions.
      /// </summary>
      public int[] Potions = new int[] { PotionsDefault, 0, 0 };

      public int CombatSpecificCharacterUID;

      public bool IsInWhiteTeam;

      public bool AIControlled;

      public string UserName;

      public string CharacterName;

      /// <summary>
      /// With DefaultValue, XmlSerializer omits the element when the value equals 0, and a missing
      /// element leaves the field at 0 on read.
      /// </summary>
      [DefaultValue(0f)]
      public float Raiting;

      [DefaultValue(0)]
      public int CombatCount;

      [DefaultValue(0f)]
      public float MatchmakingWeight;

      [DefaultValue(0)]
      public int CharacterExperience;

      public CharacterTypes CharacterType;

      /// <summary>
      /// One XmlElement per concrete type lets XmlSerializer record which subclass Attributes holds
      /// and recreate it; a new attributes subclass must be listed here to serialize.
      /// </summary>
      [XmlElement(typeof(FighterAttributes))]
      [XmlElement(typeof(FireFighterAttributes))]
      [XmlElement(typeof(AirFighterAttributes))]
      [XmlElement(typeof(ForestFighterAttributes))]
      [XmlElement(typeof(StoneFighterAttributes))]
      [XmlElement(typeof(LightningFighterAttributes))]
      [XmlElement(typeof(WaterFighterAttributes))]
      public FighterAttributes Attributes;

      public float Health;

      public float Energy;

      public List<string> Abilities;

      /// <summary>
      /// As with Attributes, every effect subclass stored in this list must appear here, or
      /// XmlSerializer cannot write it.
      /// </summary>
      [XmlElement(typeof(PersistentEffect))]
      [XmlElement(typeof(PersistentEffect.Extended))]
      [XmlElement(typeof(PersistentEffect.AgilityBuff))]
      [XmlElement(typeof(PersistentEffect.StrengthBuff))]
      [XmlElement(typeof(PersistentEffect.IntellectBuff))]
      [XmlElement(typeof(PersistentEffect.StaminaBuff))]
      [XmlElement(typeof(PersistentEffect.ArmorBuff))]
      [XmlElement(typeof(PersistentEffect.DefenseBuff))]
      [XmlElement(typeof(PersistentEffect.AttackBuff))]
      [XmlElement(typeof(PersistentEffect.EffectivenessBuff))]
      [XmlElement(typeof(PersistentEffect.MeleeCostBuff))]
      [XmlElement(typeof(PersistentEffect.SpellCostBuff))]
      [XmlElement(typeof(PersistentEffect.AbilityCostBuff))]
      [XmlElement(typeof(PersistentEffect.InterestDamage))]
      [XmlElement(typeof(PersistentEffect.InterestEnergy))]
      [XmlElement(typeof(PersistentEffect.PervasionBuff))]
      [XmlElement(typeof(PersistentEffect.VampireBuff))]
      [XmlElement(typeof(PersistentEffect.HarmonyBuff))]
      [XmlElement(typeof(PersistentEffect.SuctionBuff))]
      [XmlElement(typeof(PersistentEffect.BloodLustBuff))]
      [XmlElement(typeof(PersistentEffect.IntuitionBuff))]
      [XmlElement(typeof(PersistentEffect.FortitudeBuff))]
      [XmlElement(typeof(PersistentEffect.AlchemyBuff))]
      [XmlElement(typeof(PersistentEffect.RegenerationBuff))]
      [XmlElement(typeof(PersistentEffect.RestBuff))]
      [XmlElement(typeof(PersistentEffect.BuddistBuff))]
      [XmlElement(typeof(PersistentEffect.AnemiaBuff))]
      [XmlElement(typeof(PersistentEffect.HardeningBuff))]
      [XmlElement(typeof(PersistentEffect.CritChanceBuff))]
      [XmlElement(typeof(PersistentEffect.DodgeChanceBuff))]
      [XmlElement(typeof(PersistentEffect.ShieldChanceBuff))]
      [XmlElement(typeof(PersistentEffect.ReturnDamage))]
      [XmlElement(typeof(PersistentEffect.FireShield))]
      [XmlElement(typeof(PersistentEffect.StoneStrengthBuff))]
      [XmlElement(typeof(PersistentEffect.AirAttackBuff))]
      [XmlElement(typeof(PersistentEffect.Combo))]
      [XmlElement(typeof(PersistentEffect.ImaginaryArmor))]
      [XmlElement(typeof(PersistentEffect.ArmorForEffects))]
      [XmlElement(typeof(PersistentEffect.CombatRush))]
      [XmlElement(typeof(PersistentEffect.EffectEffectivenessBuff))]
      [XmlElement(typeof(PersistentEffect.EnergyShield))]
      [XmlElement(typeof(PersistentEffect.LeachEffect))]
      public PersistentEffectList PersistentEffects = new PersistentEffectList();
    }

    public static int TurnTime = 15499;

    public List<Fighter> Fighters;

    public SceneTypes SceneType;

    public int TurnNumber;

    /// <summary>
    /// A fresh encounter starts with the white team's turn.
    /// </summary>
    public bool IsWhiteTurn = true;

    public static int EnergyForNewEncounter = 5;

    public event Action EndTurnEvent;

    public void EndTurn()
    {
      EndTurnEvent.SafeInvoke();
    }

    public event Action StartTurnEvent;

    public void StartTurn()
    {
      StartTurnEvent.SafeInvoke();
    }

    public event Action EndCombatEvent;

    public void EndCombat()
    {
      EndCombatEvent.SafeInvoke();
    }
  }
}

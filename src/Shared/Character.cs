using System;
using System.Reflection;
using System.ComponentModel;
using CombatSystem;

namespace Shared
{
  public class Character
  {
    #region constants

    // Money

    public const int MaxGoldAmount = 999999;
    public const int MaxCristalAmount = 99999;

    #endregion //constants

    /// <summary>
    /// Character info
    /// </summary>
    public Info CharacterInfo;

    #region Static constants and methods

    /// <summary>
    /// Creates corresponding fighter attributes instance by character type
    /// </summary>
    /// <param name="CharacterType">Character type</param>
    /// <returns>Fighter attributes instance</returns>
    public static FighterAttributes CreateFighterAttributes(CharacterTypes CharacterType)
    {
      // Looks up the nested type by name, e.g. "Shared.Character+FireFighterAttributes"; renaming
      // a nested class or an enum member breaks the match silently.
      var typeName = typeof(Character).ToString() + "+" + CharacterType + "FighterAttributes";
      // Type.GetType with a plain name finds only types in the calling assembly or mscorlib; the
      // false argument returns null instead of throwing.
      var type = Type.GetType(typeName, false);
      if (type == null)
      {
        Console.WriteLine("Warning! Can't find type " + typeName);
        // Fallback to the base class; its StartAttributes/TargetAttributes/GrownCoefAttributes
        // throw NotImplementedException, so GetAttributesByLevel will fail on it.
        type = typeof(FighterAttributes);
      }

      return (FighterAttributes) Activator.CreateInstance(type);
    }

    /// <summary>
    /// Gets account gold required to create new character
    /// </summary>
    public static int NewCharacterCost = 500;

    #endregion //Static constants an methods

    #region Nested classes

    /// <summary>
    /// Character info
    /// </summary>
    [Serializable]
    public class Info
    {
      /// <summary>
      /// Key id
      /// </summary>
      [DefaultValue(0)]
      public int CharacterID;

      /// <summary>
      /// Type of character
      /// </summary>
      [DefaultValue(CharacterTypes.Null)]
      public CharacterTypes CharacterType;

      /// <summary>
      /// Name of character
      /// </summary>
      [DefaultValue(null)]
      public string Name;

      #region Accumulated fields

      private int _exp;

      /// <summary>
      /// Character experience
      /// </summary>
      [DefaultValue(0)]
      public int Experience
      {
        get { return _exp; }
        set
        {
          // Clamps only the upper end; negative values are stored unchanged.
          _exp = value > MaxExperience ? MaxExperience : value;
        }
      }

      /// <summary>
      /// Character current energy
      /// </summary>
      [DefaultValue(0f)]
      public float Energy;

      /// <summary>
      /// Max character energy on last calculation
      /// </summary>
      [DefaultValue(0)]
      public int MaxEnergy;

      /// <summary>
      /// Updates character energyE
      /// </summary>
      /// <param name="elapsedTime">Elapsed time</param>
      public void UpdateEnergy(float elapsedTime)
      {
        // Regeneration is 0.0166 per unit of elapsedTime, about one point per 60 units. Energy is
        // only capped at the top; negative elapsedTime lowers it without a floor.
        Energy += elapsedTime*0.0166f;

        if (Energy > MaxEnergy)
        {
          Energy = MaxEnergy;
        }
      }
      
      #endregion //Accumulated fields

      #region Additional fields

      /// <summary>
      /// Gets character level
      /// </summary>
      public int Level
      {
        get { return ExperienceToLevel(Experience); }
      }

      /// <summary>
      /// Gets absolute experience value for current level
      /// </summary>
      /// <param name="level">Character level</param>
      /// <returns>Absolute experience</returns>
      public static int LevelToExperience(int level)
      {
        // Closed form of the sum ExperienceToLevel walks through. Level 2: (75 + 25*2*0.5)*1 =
        // 100; level 3: (75 + 37.5)*2 = 225 = 100 + 125. Level 1 gives 0.
        return (int) ((FirstLevelExp + ExpGrownByLevel*level*0.5f)*(level - 1));
      }

      /// <summary>
      /// Gets level for current absolute experience
      /// </summary>
      /// <param name="exp">Experience absolute value</param>
      /// <returns>Character level</returns>
      public static int ExperienceToLevel(int exp)
      {
        int level = 1;
        int levelExp = FirstLevelExp + ExpGrownByLevel;
        int expSum = levelExp;
        // Uses >=, so experience exactly equal to a threshold already counts as the next level,
        // matching LevelToExperience.
        while (exp >= expSum)
        {
          level++;
          levelExp += ExpGrownByLevel;
          expSum += levelExp;
        }

        return level;
      }

      public int ExperienceCurrent
      {
        // Progress within the current level, 0 at the moment a new level is reached.
        get { return Experience - LevelToExperience(Level); }
      }

      public const int MaxLevel = 50;
      public const int FirstLevelExp = 75;
      public const int ExpGrownByLevel = 25;
      /// <summary>
      /// Cap is the total experience needed to reach level 50: (75 + 625)*49 = 34300.
      /// </summary>
      public static readonly int MaxExperience = LevelToExperience(MaxLevel);

      #endregion //Additional fields
    }

    /// <summary>
    /// Character attributes
    /// </summary>
    [Serializable]
    public class Attributes
    {
      /// <summary>
      /// Endurance, resilience
      /// </summary>
      [DefaultValue(0)]
      public int Stamina;

      /// <summary>
      /// Stability, persistence
      /// </summary>
      [DefaultValue(0)]
      public int Strength;
      
      /// <summary>
      /// Wisdom, understanding
      /// </summary>
      [DefaultValue(0)]
      public int Intellect;

      /// <summary>
      /// Swiftness
      /// </summary>
      [DefaultValue(0)]
      public int Agility;

      /// <summary>
      /// Gets attibutes total
      /// </summary>
      public int TotalPoints
      {
        get
        {
          return Stamina + Strength + Intellect + Agility;
        }
      }

      /// <summary>
      /// Gets total free attribute points by level
      /// </summary>
      /// <param name="level">Character level</param>
      /// <returns>Total free attribute points</returns>
      public int GetFreePointsByLevel(int level)
      {
        // Budget is 400 at level 1, plus 10 per level after that, plus 2 for each completed tenth
        // level. Level 50: 400 + 490 + 10 = 900, which equals every element's target total.
        // Subtracting TotalPoints makes this the points still unspent.
        return 400 + (level - 1)*10 + (level/10)*2 - TotalPoints;
      }

      /// <summary>
      /// Addsanother attributes
      /// </summary>
      /// <param name="addition">Attributes to add</param>
      public void Add(Attributes addition)
      {
        // Adds each field in place; used by GetAttributesByLevel to copy the shared static
        // start/target instances so they are never changed.
        Strength += addition.Strength;
        Stamina += addition.Stamina;
        Intellect += addition.Intellect;
        Agility += addition.Agility;
      }

      /// <summary>
      /// Deductsanother attributes
      /// </summary>
      /// <param name="subtrahend">Attributes to deduct</param>
      public void Deduct(Attributes subtrahend)
      {
        Strength -= subtrahend.Strength;
        Stamina -= subtrahend.Stamina;
        Intellect -= subtrahend.Intellect;
        Agility -= subtrahend.Agility;
      }

      public void Reset()
      {
        Strength = 100;
        Stamina = 100;
        Intellect = 100;
        Agility = 100;
      }

      public override string ToString()
      {
        return "Attributes(Str:" + Strength + " Sta:" + Stamina + " Int:" + Intellect + " Ag:" + Agility + " Total: " + TotalPoints + ")";
      }
    }

    /// <summary>
    /// Character fight attributes
    /// </summary>
    [Serializable]
    public class FighterAttributes
    {
      #region Constants

      // Common

      /// <summary>
      /// Default attributes effectiveness
      /// </summary>
      protected const float DefEffectiveness = 100;
      /// <summary>
      /// Default critical hit chance attribute
      /// </summary>
      public const float DefCrit = 20;
      /// <summary>
      /// Default dodge chance attribute
      /// </summary>
      public const float DefDodge = 10;
      /// <summary>
      /// Default magic sheld chance attribute
      /// </summary>
      public const float DefShield = 20;

      /// <summary>
      /// Default alchemy effectiveness
      /// </summary>
      protected static float DefAlchemy = 100;
      /// <summary>
      /// Weaponless attacks energy cost
      /// </summary>
      protected static float DefEnergyCost = 100;

      #region Attributes bonuses

      // Strength bonuses to other attributes

      /// <summary>
      /// Energy/Strength
      /// </summary>
      protected const int Strength2Energy = 1;
      /// <summary>
      /// Health/Strength
      /// </summary>
      protected const int Strength2Health = 3;
      /// <summary>
      /// Damage/Strength
      /// </summary>
      protected const int Strength2Damage = 10;
      /// <summary>
      /// MagicDamage/Strength
      /// </summary>
      protected const int Strength2MagDamage = 3;
      /// <summary>
      /// Attack/Strength
      /// </summary>
      protected const int Strength2Attack = 2;
      /// <summary>
      /// Defence/Strength
      /// </summary>
      protected const int Strength2Defence = 0;

      // Stamina bonuses to other attributes

      /// <summary>
      /// Energy/Stamina
      /// </summary>
      protected const int Stamina2Energy = 8;
      /// <summary>
      /// Health/Stamina
      /// </summary>
      protected const int Stamina2Health = 10;
      /// <summary>
      /// Damage/Stamina
      /// </summary>
      protected const int Stamina2Damage = 0;
      /// <summary>
      /// MagicDamage/Stamina
      /// </summary>
      protected const int Stamina2MagDamage = 0;
      /// <summary>
      /// Attack/Stamina
      /// </summary>
      protected const int Stamina2Attack = 0;
      /// <summary>
      /// Defence/Stamina
      /// </summary>
      protected const int Stamina2Defence = 0;

      // Intellect bonuses to other attributes

      /// <summary>
      /// Energy/Intellect
      /// </summary>
      protected const int Intellect2Energy = 3;
      /// <summary>
      /// Health/Intellect
      /// </summary>
      protected const int Intellect2Health = 2;
      /// <summary>
      /// Damage/Intellect
      /// </summary>
      protected const int Intellect2Damage = 3;
      /// <summary>
      /// MagicDamage/Intellect
      /// </summary>
      protected const int Intellect2MagDamage = 10;
      /// <summary>
      /// Attack/Intellect
      /// </summary>
      protected const int Intellect2Attack = 2;
      /// <summary>
      /// Defence/Intellect
      /// </summary>
      protected const int Intellect2Defence = 0;

      // Agility bonuses to other attributes

      /// <summary>
      /// Energy/Agility
      /// </summary>
      protected const int Agility2Energy = 0;
      /// <summary>
      /// Health/Agility
      /// </summary>
      protected const int Agility2Health = 0;
      /// <summary>
      /// Damage/Agility
      /// </summary>
      protected const int Agility2Damage = 0;
      /// <summary>
      /// MagicDamage/Agility
      /// </summary>
      protected const int Agility2MagDamage = 0;
      /// <summary>
      /// Attack/Agility
      /// </summary>
      protected const int Agility2Attack = 1;
      /// <summary>
      /// Defence/Agility
      /// </summary>
      protected const int Agility2Defence = 5;

      // Damage and magic destructions constants
      // Damage before weapon and etc. = (Attributes*Coef)*0.1
      // Weapondamage/10 = Item X2 Damage
      // DamageResult = (DamageBase+Rnd(Min,Max))*WeaponDamage
      
      private const float DamageToEnergyCost = 0.9f;
      /// <summary>
      /// Min damage = DamageBase*1.3
      /// </summary>
      private const float DamageMinCoef = 1.3f;
      /// <summary>
      ///  Max damage = DamageBase*1.4
      /// </summary>
      private const float DamageMaxCoef = 1.4f;
      /// <summary>
      /// Average damage = DamageBase*1.35
      /// </summary>
      private const float DamageAverageCoef = 1.3499999f;
      /// <summary>
      /// Damage rundomizer = (Max-Min)/Min
      /// </summary>
      private const float DamageRandomPart = 0.0769230950f;

      private const float MagicToEnergyCost = 1.4f;
      /// <summary>
      ///  Min magic = MagicDestructionBase*1.6
      /// </summary>
      private const float MagicMinCoef = 1.6f;
      /// <summary>
      /// Max magic = MagicDestructionBase*1.8
      /// </summary>
      private const float MagicMaxCoef = 1.8f;
      /// <summary>
      /// Average magic = MagicDestructionBase*1.7
      /// </summary>
      private const float MagicAverageCoef = 1.7f;
      /// <summary>
      /// Magic rundomizer = (Max-Min)/Min
      /// </summary>
      private const float MagicRandomPart = 0.1249999550f;

      // Attack -> Defense -> Crit and shield

      /// <summary>
      /// If attack is more then defense this is coefficient for defense sum. More value means less damage.
      /// Const = (Attack/Defense - 1)*Coefficient.
      /// </summary>
      private const float DominateNCoef = 60f;
      /// <summary>
      /// If defense is more then attack this is coefficient for defense sum.
      /// Const = (Attack/Defense - 1)*Coefficient.
      /// </summary>
      private const float FailNCoef = 40f;
      /// <summary>
      /// Min critical hit chance
      /// </summary>
      private const float MinCritValue = 0.05f;
      /// <summary>
      /// Max critical hit chance
      /// </summary>
      private const float MaxCritValue = 0.95f;
      /// <summary>
      /// Min magic shield chance
      /// </summary>
      private const float MinShieldValue = 0.05f;
      /// <summary>
      /// Max magic shield chance
      /// </summary>
      private const float MaxShieldValue = 0.95f;

      /// <summary>
      /// If defense is more then attack this is coefficient for dodge sum.
      /// Const = 100/(Attack/Defense - 1)*Coefficient.
      /// </summary>
      private const float DominateDodgeNCoef = 30f;
      /// <summary>
      /// If attack is more then defense this is coefficient for dodge sum. More value means less damage.
      /// Const = 100/(Attack/Defense - 1)*Coefficient.
      /// </summary>
      private const float FailDodgeNCoef = 10f;
      /// <summary>
      /// Min dodge chance
      /// </summary>
      private const float MinDodgeValue = 0.05f;
      /// <summary>
      /// Max dodge chance
      /// </summary>
      private const float MaxDodgeValue = 0.50f;

      #endregion //Attributes bonuses

      #endregion //Constants

      #region Fields

      #region Accumulated fields

      // Strength attributes

      /// <summary>
      /// Strength base
      /// </summary>
      [DefaultValue(0)]
      public int StrengthBase;
      /// <summary>
      /// Strength bonus from items
      /// </summary>
      [DefaultValue(0)]
      public int StrengthBonus;

      // Stamina attributes

      /// <summary>
      /// Stamina base
      /// </summary>
      [DefaultValue(0)]
      public int StaminaBase;
      /// <summary>
      /// Stamina bonus from items
      /// </summary>
      [DefaultValue(0)]
      public int StaminaBonus;

      // Intellect attributes

      /// <summary>
      /// Intellect base
      /// </summary>
      [DefaultValue(0)]
      public int IntellectBase;
      /// <summary>
      /// Intellect bonus from items
      /// </summary>
      [DefaultValue(0)]
      public int IntellectBonus;

      // Agility attributes

      /// <summary>
      /// Agility base
      /// </summary>
      [DefaultValue(0)]
      public int AgilityBase;
      /// <summary>
      /// Agility bonus from items
      /// </summary>
      [DefaultValue(0)]
      public int AgilityBonus;

      // Fight attributes

      /// <summary>
      /// Attributes effectiveness;
      /// Effectiveness attribute is the most heavy - it inceses weightfromitems two or more times for other attributes.
      /// </summary>
      [DefaultValue(DefEffectiveness)]
      public float Effectiveness = DefEffectiveness;

      /// <summary>
      /// Fortitude attribute
      /// </summary>
      [DefaultValue(100f)]
      public float Fortitude = 100f;

      /// <summary>
      /// Intuition attribute
      /// </summary>
      [DefaultValue(100f)]
      public float Intuition = 100f;

      /// <summary>
      /// Critical hit chance attribute
      /// </summary>
      [DefaultValue(DefCrit)]
      public float Crit = DefCrit;

      /// <summary>
      /// Dodge chance attribute
      /// </summary>
      [DefaultValue(DefDodge)]
      public float Dodge = DefDodge;

      /// <summary>
      /// Magic sheld chance attribute
      /// </summary>
      [DefaultValue(DefShield)]
      public float Shield = DefShield;

      /// <summary>
      /// readonly with no DefaultValue attribute; every instance gets 2 unless a constructor sets
      /// it.
      /// </summary>
      public readonly float CritMultiplier = 2f;

      // Energy attributes
      
      /// <summary>
      /// Max health bonus from items
      /// </summary>
      [DefaultValue(0f)]
      public float MaxHealthBonus;

      /// <summary>
      /// Max energy bonus from items
      /// </summary>
      [DefaultValue(0f)]
      public float MaxEnergyBonus;

      /// <summary>
      /// Energy cost of weaponless attacks
      /// </summary>
      [DefaultValue(100f)]
      public float MeleeEnergyCost = DefEnergyCost;

      /// <summary>
      /// Energy cost of magical attacks
      /// </summary>
      [DefaultValue(100f)]
      public float SpellEnergyCost = DefEnergyCost;

      #endregion //Accumulated fields

      #region Additional fields

      #region Absorption

      /// <summary>
      /// Armor absorbs damage.
      /// </summary>
      [DefaultValue(0f)]
      public float Armor;
      /// <summary>
      /// Armor absorbs damage bonus.
      /// </summary>
      [DefaultValue(0f)]
      public float ArmorBonus;
      
      #endregion //Absorption
      
      #region Attack bonuses

      /// <summary>
      /// Attack bonus.
      /// </summary>
      [DefaultValue(0f)]
      public float AttackBonus;

      /// <summary>
      /// Defense bonus.
      /// </summary>
      [DefaultValue(0f)]
      public float DefenseBonus;

      #endregion //Attack bonuses

      #region Energy, dodge and alchemy bonuses

      /// <summary>
      /// Alchemy bonus.
      /// </summary>
      [DefaultValue(100f)]
      public float Alchemy = DefAlchemy;
      #endregion //Energy, dodge and alchemy bonuses

      #region For effects and battle bonuses

      /// <summary>
      /// Armor resistance on each hit
      /// </summary>
      [DefaultValue(0f)]
      public float Hardening;

      /// <summary>
      /// Attack all ennemy team
      /// </summary>
      [DefaultValue(0f)]
      public float Pervasion;

      /// <summary>
      /// Give poison if melee attack hit
      /// </summary>
      [DefaultValue(0f)]
      public float Poisoner;

      /// <summary>
      /// Attack bonus if health part less Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Adrenaline;

      /// <summary>
      /// Melee damage bonus if health part less Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Rage;

      /// <summary>
      /// Magic damage bonus if health part less Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Concentration;

      /// <summary>
      /// Absorption bonus if health part less Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Buddist;

      /// <summary>
      /// Health restore if magic attacks ennemy
      /// </summary>
      [DefaultValue(0f)]
      public float Harmony;

      /// <summary>
      /// Energy restore if health attacks ennemy
      /// </summary>
      [DefaultValue(0f)]
      public float Suction;

      /// <summary>
      /// Health restore if melee attack hit
      /// </summary>
      [DefaultValue(0f)]
      public float Vampire;

      /// <summary>
      /// Melee damage bonus if ennemy health part less 50%
      /// </summary>
      [DefaultValue(0f)]
      public float BloodLust;

      /// <summary>
      /// Magic damage bonus if ennemy health part less 50%
      /// </summary>
      [DefaultValue(0f)]
      public float Anemia;

      /// <summary>
      /// Health restore each round per party Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Regeneration;

      /// <summary>
      /// Heal on healing
      /// </summary>
      [DefaultValue(0f)]
      public float Grown;

      /// <summary>
      /// Energy restore each round per party Caster
      /// </summary>
      [DefaultValue(0f)]
      public float Rest;

      /// <summary>
      /// Attack bonus if energy part less 50%
      /// </summary>
      [DefaultValue(0f)]
      public float Metabolism;

      #endregion // For effects and battle bonuses

      #endregion //Additional fields

      #endregion //Fields

      #region Properties

      #region Aggregated properties

      /// <summary>
      /// Gets total strength attribute
      /// </summary>
      public int Strength
      {
        get { return StrengthBase + StrengthBonus; }
      }

      /// <summary>
      /// Gets total stamina attribute
      /// </summary>
      public int Stamina
      {
        get { return StaminaBase + StaminaBonus; }
      }

      /// <summary>
      /// Gets total intellect attribute
      /// </summary>
      public int Intellect
      {
        get { return IntellectBase + IntellectBonus; }
      }

      /// <summary>
      /// Gets total agility attribute
      /// </summary>
      public int Agility
      {
        get { return AgilityBase + AgilityBonus; }
      }

      #endregion //Aggregated properties

      #region Additional properties

      /// <summary>
      /// Start character attributes
      /// </summary>
      protected virtual Attributes StartAttributes
      {
        get { throw new NotImplementedException(); }
      }

      /// <summary>
      /// Target character apttributes
      /// </summary>
      protected virtual Attributes TargetAttributes
      {
        get { throw new NotImplementedException(); }
      }

      /// <summary>
      /// Grow coef character attributes
      /// </summary>
      protected virtual Attributes GrownCoefAttributes
      {
        get { throw new NotImplementedException(); }
      }

      #endregion

      #region Weight calculation

      /// <summary>
      /// Gets total weight
      /// </summary>
      public virtual float TotalWeight
      {
        get
        {
          float totalWeight = Stamina + Strength + Intellect + Agility;
          float bonusWeight;

          // Effectiveness attribute is the most heavy - it inceses weightfromitems two or more times for other attributes.

          bonusWeight = (Effectiveness - DefEffectiveness)/DefEffectiveness/Bonus.BonusType2Weight[typeof (Bonus.Effectiveness)];
          // Health and energy bonuses are weighted relative to the value without the bonus; if
          // MaxHealth equals MaxHealthBonus this divides by zero and gives Infinity or NaN.
          bonusWeight += (MaxHealthBonus)/(MaxHealth - MaxHealthBonus)/Bonus.BonusType2Weight[typeof(Bonus.MaxHealth)];
          bonusWeight += (MaxEnergyBonus)/(MaxEnergy - MaxEnergyBonus)/Bonus.BonusType2Weight[typeof (Bonus.MaxEnergy)];
          // Averages the two energy costs and compares them with the default of 100.
          bonusWeight += ((MeleeEnergyCost + SpellEnergyCost)*0.5f - DefEnergyCost)/DefEnergyCost/Bonus.BonusType2Weight[typeof (Bonus.EnergyCost)];
          bonusWeight += (Crit - DefCrit)/DefCrit/Bonus.BonusType2Weight[typeof (Bonus.Crit)];
          bonusWeight += (Dodge - DefDodge)/DefDodge/Bonus.BonusType2Weight[typeof (Bonus.Dodge)];
          bonusWeight += (Shield - DefShield)/DefShield/Bonus.BonusType2Weight[typeof (Bonus.Shield)];

          // Bonus contributions scale a quarter of the raw attribute weight, so a bonusWeight of 1
          // adds 25%.
          float weightForBonus = totalWeight*0.25f;
          totalWeight += weightForBonus*bonusWeight;

          // Applied after the bonus adjustment, so it scales attributes and bonuses alike.
          totalWeight *= WeightMultiplier;

          return totalWeight;
        }
      }

      /// <summary>
      /// Weight multiplier for every fight attribute
      /// </summary>
      [NonSerialized]
      public float WeightMultiplier = 1;

      #endregion //Weight calculation

      #region Health and energy limits calculation

      /// <summary>
      /// Gets max health total value
      /// </summary>
      public virtual float MaxHealth
      {
        get { return Strength*Strength2Health + Stamina*Stamina2Health + Intellect*Intellect2Health + Agility*Agility2Health + MaxHealthBonus; }
      }

      /// <summary>
      /// Gets max energy total value
      /// </summary>
      public virtual float MaxEnergy
      {
        get { return Strength*Strength2Energy + Stamina*Stamina2Energy + Intellect*Intellect2Energy + Agility*Agility2Energy + MaxEnergyBonus; }
      }

      #endregion //Health and energy limits calculation

      #region Attack calculation

      /// <summary>
      /// Gets armor value plus armor bonus
      /// </summary>
      public float ArmorTotal
      {
        get { return Armor + ArmorBonus; }
      }

      /// <summary>
      /// Gets minimum weapon damage
      /// </summary>
      public virtual float GetDamageBase()
      {
        return (Strength*Strength2Damage + Stamina*Stamina2Damage + Intellect*Intellect2Damage + Agility*Agility2Damage)*0.1f;
      }

      /// <summary>
      /// Gets minimum damage of weaponless attack
      /// </summary>
      public float DamageMin
      {
        get { return GetDamageBase()*DamageMinCoef; }
      }
      
      /// <summary>
      /// Gets maximum damage of weaponless attack
      /// </summary>
      public float DamageMax
      {
        get { return GetDamageBase()*DamageMaxCoef; }
      }

      /// <summary>
      /// Gets average damage of weaponless attack
      /// </summary>
      public float DamageAverage
      {
        get { return GetDamageBase()*DamageAverageCoef; }
      }

      /// <summary>
      /// Gets energy cost of weaponless attack
      /// </summary>
      /// <param name="Caster">Caster</param>
      /// <returns>Energy cost</returns>
      public float GetDamageEnergyCost(Encounter.Fighter Caster)
      {
        // Cost is 0.9 times the base damage, scaled by MeleeEnergyCost as a percentage (100 leaves
        // it unchanged). The Caster argument is not read.
        var cost = GetDamageBase()*DamageToEnergyCost;
        cost *= MeleeEnergyCost*0.01f;

        return cost;
      }

      /// <summary>
      /// Gets weaponless attack damage
      /// </summary>
      /// <param name="random">Random value [0-1].</param>
      /// <returns>Damage</returns>
      public float GetDamage(float random)
      {
        // Random part is (1.4 - 1.3)/1.3, so random 0 gives DamageMin and random 1 gives DamageMin
        // * 1.0769 = DamageMax.
        return DamageMin*(1f + DamageRandomPart*random);
      }

      /// <summary>
      /// Gets minimum damage of magic attack
      /// </summary>
      public virtual float GetMagicBase()
      {
        return (Strength*Strength2MagDamage + Stamina*Stamina2MagDamage + Intellect*Intellect2MagDamage + Agility*Agility2MagDamage)*0.1f;
      }

      /// <summary>
      /// Gets minimum damage of magic attack
      /// </summary>
      public float MagicMin
      {
        get { return GetMagicBase()*MagicMinCoef; }
      }

      /// <summary>
      /// Gets maximum damage of magic attack
      /// </summary>
      public float MagicMax
      {
        get { return GetMagicBase()*MagicMaxCoef; }
      }

      /// <summary>
      /// Gets average damage of magical attack
      /// </summary>
      public float MagicAverage
      {
        get { return GetMagicBase()*MagicAverageCoef; }
      }

      /// <summary>
      /// Gets energy cost of magic attack
      /// </summary>
      /// <param name="Caster">Caster</param>
      /// <returns>Energy cost</returns>
      public float GetMagicEnergyCost(Encounter.Fighter Caster)
      {
        // Cost is 1.4 times the magic base, scaled by SpellEnergyCost as a percentage. The Caster
        // argument is not read.
        var cost = GetMagicBase()*MagicToEnergyCost;

        cost *= SpellEnergyCost*0.01f;

        return cost;
      }

      /// <summary>
      /// Gets damage of magic attack
      /// </summary>
      /// <param name="random">Random value [0-1].</param>
      /// <returns>Damage</returns>
      public float GetMagic(float random)
      {
        // Random part is (1.8 - 1.6)/1.6 = 0.125, so random 1 gives MagicMin * 1.125 = MagicMax.
        return MagicMin*(1f + MagicRandomPart*random);
      }

      /// <summary>
      /// Gets total defense value
      /// </summary>
      public float Defense
      {
        get { return (Strength*Strength2Defence + Stamina*Stamina2Defence + Intellect*Intellect2Defence + Agility*Agility2Defence)*0.1f + DefenseBonus; }
      }

      /// <summary>
      /// Gets total attack value
      /// </summary>
      public float Attack
      {
        get { return (Strength*Strength2Attack + Stamina*Stamina2Attack + Intellect*Intellect2Attack + Agility*Agility2Attack)*0.1f + AttackBonus; }
      }

      /// <summary>
      /// Gets critical hit chance
      /// </summary>
      /// <param name="state">Ability state</param>
      /// <returns>Crit chance</returns>
      public float CritChance(AbilityState state)
      {
        // Critical chance calculating
        var crit = Attack + Rage*(1f - state.Caster.HealthPart);
        // Ratio of attack to the target's defense minus 1: equal values give 0, so the chance is
        // just Crit/100. A target defense of 0 gives Infinity, which the clamp turns into the
        // maximum.
        crit = crit/state.Target.Attributes.Defense - 1;
        // Losing side (below 0) uses 40, winning side uses 60. Example: attack 30 against defense
        // 20 gives 0.5*60 = 30, plus Crit 20 gives 0.50.
        crit *= (crit < 0) ? FailNCoef : DominateNCoef;
        crit = (crit + Crit)*0.01f;

        // Result is always within 0.05..0.95; a NaN ratio fails both checks and passes through.
        if (crit < MinCritValue)
          return MinCritValue;
        if (crit > MaxCritValue)
          return MaxCritValue;

        return crit;
      }

      /// <summary>
      /// Gets magic shield chance
      /// </summary>
      /// <param name="state">Ability state</param>
      /// <returns>Shield chance</returns>
      public float MagicShieldChance(AbilityState state)
      {
        // Shield chance calculating

        var shield = state.Caster.Attributes.Attack + state.Caster.Attributes.Rage*(1f - state.Caster.HealthPart);
        // Reverse direction from crit: own defense against the caster's attack, with the same
        // 40/60 coefficients. A caster attack of 0 divides by zero.
        shield = Defense/shield - 1;
        shield *= (shield < 0) ? FailNCoef : DominateNCoef;
        shield = (shield + Shield)*0.01f;

        if (shield < MinShieldValue)
          return MinShieldValue;
        if (shield > MaxShieldValue)
          return MaxShieldValue;

        return shield;
      }

      /// <summary>
      /// Gets melee attack dodge chance
      /// </summary>
      /// <param name="state">Ability state</param>
      /// <returns>Dodge chance</returns>
      public float DodgeChance(AbilityState state)
      {
        // Dodge chance calculating

        var dodge = state.Caster.Attributes.Attack + state.Caster.Attributes.Rage*(1f - state.Caster.HealthPart);

        // Dodge uses 10 when losing and 30 when winning, and its cap of 0.50 is lower than the
        // crit and shield caps.
        dodge = Defense/dodge - 1;
        dodge *= (dodge < 0) ? FailDodgeNCoef : DominateDodgeNCoef;
        dodge = (dodge + Dodge)*0.01f;

        if (dodge < MinDodgeValue)
          return MinDodgeValue;
        if (dodge > MaxDodgeValue)
          return MaxDodgeValue;

        return dodge;
      }

      #endregion // Attack calculation

      #endregion

      #region Additional methods

      /// <summary>
      /// Converts value to string
      /// </summary>
      /// <returns>String value</returns>
      public override string ToString()
      {
        var str = string.Empty;
        var t = GetType();
        // BindingFlags.GetField and GetProperty have no effect on these lookups; the
        // Public|Instance flags do the filtering, so inherited public members are listed too.
        var fiA = t.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Instance);
        foreach (var fi in fiA)
          str += "\n" + fi.Name + ": " + fi.GetValue(this);

        // Reads every public property, so any property that throws (such as a MaxHealth divided to
        // NaN) would affect this output.
        var piA = t.GetProperties(BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance);
        foreach (var pi in piA)
          str += "\n" + pi.Name + ": " + pi.GetValue(this, null);

        return str;
      }

      /// <summary>
      /// Sets fighter base attributes
      /// </summary>
      /// <param name="baseAttributes">Basic attributes</param>
      public void SetFighterAttributes(Attributes baseAttributes)
      {
        StaminaBase = baseAttributes.Stamina;
        IntellectBase = baseAttributes.Intellect;
        StrengthBase = baseAttributes.Strength;
        AgilityBase = baseAttributes.Agility;
      }

      /// <summary>
      /// Gets predefined attributes for level
      /// </summary>
      /// <param name="fighterLevel">Level to calculate attributes</param>
      /// <param name="playerName">Name of character</param>
      /// <returns>Predefined attributes.</returns>
      public Attributes GetAttributesByLevel(int fighterLevel, string playerName)
      {
        var attributes = new Attributes();

        // At or above MaxLevel the target attributes are returned as they are, skipping the
        // distribution; the target totals are expected to match the level-50 point budget.
        if (fighterLevel >= Info.MaxLevel)
        {
          // Here is little cheat for speed - when we creating character on max level, we fill attributes by max
          attributes.Add(TargetAttributes);

          return attributes;
        }

        attributes.Add(StartAttributes);

        // Level 1 returns start attributes only; levels below 1 are not caught here and go through
        // the distribution with a negative or small point budget.
        if (fighterLevel == 1)
        {
          // LEVEL 1 - Basic attributes
          return attributes;
        }

        var grown = GrownCoefAttributes;
        float grownTotal = grown.TotalPoints;
        // Called on attributes already holding the start values, so the result is the points above
        // the start total. Level 1 gives 400 minus the start total, which is 0 for every element
        // here.
        int freePoints = attributes.GetFreePointsByLevel(fighterLevel);
        // Seed mixes a hash of the name with the level, so the same name and level always give the
        // same attributes, while different names at one level spread differently. Kept in 0..4096
        // by the modulus.
        int seed = (Shared.AbilityList.MyHashCode(playerName) + fighterLevel)%4097;
        int modulus = 4;
        Func<int> rand = () =>
        {
          // Linear congruential step modulo 4097; the result of rand() is seed % modulus, so each
          // subtraction below takes away between 0 and modulus - 1 points.
          seed = (777*seed + fighterLevel*7)%4097;
          return seed%modulus;
        };

        // Every level has equal free point distribution 
        // (3 points per attribute average and one free point)

        modulus = grown.Strength/50 + 1;
        // Share of free points in proportion to growth, truncated toward zero. Example for Fire at
        // level 2: freePoints = 410 - 400 = 10, grownTotal = 410, Strength growth 140 gives
        // (int)(10*140/410) = 3, less rand().
        attributes.Strength += (int) (freePoints*grown.Strength/grownTotal) - rand();
        modulus = grown.Stamina/50 + 1;
        attributes.Stamina += (int) (freePoints*grown.Stamina/grownTotal) - rand();
        modulus = grown.Intellect/50 + 1;
        attributes.Intellect += (int) (freePoints*grown.Intellect/grownTotal) - rand();
        modulus = grown.Agility/50 + 1;
        attributes.Agility += (int) (freePoints*grown.Agility/grownTotal) - rand();

        // We need exact free points amount. Let's calculate error and compensation it
        int delta = freePoints - (attributes.TotalPoints - StartAttributes.TotalPoints);
        // Whole multiples of 4 are shared evenly across all four attributes; the remaining 0..3
        // points are placed one by one below.
        if (delta/4 > 0)
        {
          int round = delta/4;
          delta = delta%4;
          attributes.Strength += round;
          attributes.Stamina += round;
          attributes.Intellect += round;
          attributes.Agility += round;
        }

        // Up to three leftover points go to the larger of Strength/Intellect, then the larger of
        // Stamina/Agility, then the smaller of Stamina/Agility, so the total ends exactly at the
        // start total plus freePoints.
        if (delta > 0)
        {
          if (attributes.Strength > attributes.Intellect)
            attributes.Strength++;
          else
            attributes.Intellect++;

          if (delta > 1)
          {
            if (attributes.Stamina > attributes.Agility)
              attributes.Stamina++;
            else
              attributes.Agility++;

            if (delta > 2)
            {
              if (attributes.Stamina < attributes.Agility)
                attributes.Stamina++;
              else
                attributes.Agility++;
            }
          }
        }

        return attributes;
      }

      #endregion //Additional methods
    }

    /// <summary>
    /// Fire character fight attributes
    /// </summary>
    [Serializable]
    public class FireFighterAttributes : FighterAttributes
    {
      public FireFighterAttributes()
      {
        Alchemy += 50;
      }

      // Average grown = (target-start/2)*levels

      private static Attributes FireStartAttributes = new Attributes { Strength = 110, Stamina = 100, Intellect = 80, Agility = 110 };
      /// <summary>
      /// Target total 900 matches the level-50 budget from GetFreePointsByLevel, and the start
      /// total of 400 matches level 1; the other elements keep the same totals.
      /// </summary>
      private static Attributes FireTargetAttributes = new Attributes { Strength = 250, Stamina = 225, Intellect = 175, Agility = 250 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(FireTargetAttributes);
        attr.Deduct(FireStartAttributes);

        return attr;
      }

      /// <summary>
      /// Static fields initialise in textual order, so this must stay after FireStartAttributes and
      /// FireTargetAttributes or it would read null.
      /// </summary>
      private static Attributes FireGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return FireStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return FireTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return FireGrownCoef; }
      }

      public override float MaxHealth
      {
        // Lowers health by Strength+Intellect in exchange for the higher damage and magic above;
        // Stone does the opposite.
        get { return base.MaxHealth - (Strength + Intellect); }
      }

      public override float GetDamageBase()
      {
        // Adds a tenth of Strength+Intellect, then multiplies the sum by 1.1. Example: Strength
        // 110 and Intellect 80 give a base of 137, then (137 + 19)*1.1 = 171.6.
        return (base.GetDamageBase() + (Strength + Intellect)*0.1f)*1.1f;
      }

      public override float GetMagicBase()
      {
        return (base.GetMagicBase() + (Strength + Intellect)*0.1f)*1.1f;
      }
    }

    /// <summary>
    /// Air character fight attributes
    /// </summary>
    [Serializable]
    public class AirFighterAttributes : FighterAttributes
    {
      public AirFighterAttributes()
      {
        Adrenaline += 40;
        Concentration += 5;
        Anemia += 5;
      }

      private static Attributes AirStartAttributes = new Attributes { Strength = 90, Stamina = 110, Intellect = 110, Agility = 90 };
      private static Attributes AirTargetAttributes = new Attributes { Strength = 200, Stamina = 250, Intellect = 250, Agility = 200 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(AirTargetAttributes);
        attr.Deduct(AirStartAttributes);

        return attr;
      }

      /// <summary>
      /// Must stay after AirStartAttributes and AirTargetAttributes because of static
      /// initialisation order.
      /// </summary>
      private static Attributes AirGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return AirStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return AirTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return AirGrownCoef; }
      }
    }

    /// <summary>
    /// Forest character fight attributes
    /// </summary>
    [Serializable]
    public class ForestFighterAttributes : FighterAttributes
    {
      public ForestFighterAttributes()
      {
        Grown += 5;
      }

      private static Attributes ForestStartAttributes = new Attributes { Strength = 90, Stamina = 110, Intellect = 90, Agility = 110 };
      private static Attributes ForestTargetAttributes = new Attributes { Strength = 200, Stamina = 250, Intellect = 200, Agility = 250 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(ForestTargetAttributes);
        attr.Deduct(ForestStartAttributes);

        return attr;
      }

      /// <summary>
      /// Must stay after the Forest start and target fields because of static initialisation order.
      /// </summary>
      private static Attributes ForestGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return ForestStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return ForestTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return ForestGrownCoef; }
      }
    }

    /// <summary>
    /// Earth character fight attributes
    /// </summary>
    [Serializable]
    public class StoneFighterAttributes : FighterAttributes
    {
      public StoneFighterAttributes()
      {
        Hardening += 10;
        Metabolism += 25;
      }

      private static Attributes StoneStartAttributes = new Attributes { Strength = 110, Stamina = 110, Intellect = 90, Agility = 90 };
      private static Attributes StoneTargetAttributes = new Attributes { Strength = 250, Stamina = 250, Intellect = 200, Agility = 200 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(StoneTargetAttributes);
        attr.Deduct(StoneStartAttributes);

        return attr;
      }

      /// <summary>
      /// Must stay after the Stone start and target fields because of static initialisation order.
      /// </summary>
      private static Attributes StoneGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return StoneStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return StoneTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return StoneGrownCoef; }
      }

      public override float MaxHealth
      {
        get { return base.MaxHealth + (Strength + Intellect); }
      }

      public override float GetDamageBase()
      {
        return base.GetDamageBase() - (Strength + Intellect)*0.1f;
      }

      public override float GetMagicBase()
      {
        return base.GetMagicBase() - (Strength + Intellect)*0.1f;
      }
    }

    /// <summary>
    /// Lightning character fight attributes
    /// </summary>
    [Serializable]
    public class LightningFighterAttributes : FighterAttributes
    {
      public LightningFighterAttributes()
      {
        Suction += 15;
        BloodLust += 25;
      }

      private static Attributes LightStartAttributes = new Attributes { Strength = 90, Stamina = 90, Intellect = 110, Agility = 110 };
      private static Attributes LightTargetAttributes = new Attributes { Strength = 200, Stamina = 200, Intellect = 250, Agility = 250 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(LightTargetAttributes);
        attr.Deduct(LightStartAttributes);

        return attr;
      }

      /// <summary>
      /// Must stay after the Light start and target fields because of static initialisation order.
      /// </summary>
      private static Attributes LightGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return LightStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return LightTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return LightGrownCoef; }
      }

      public override float MaxEnergy
      {
        // base.MaxEnergy already includes MaxEnergyBonus, so the bonus takes the 0.6 factor too.
        get { return base.MaxEnergy*0.6f; }
      }
    }

    /// <summary>
    /// Water character fight attributes
    /// </summary>
    [Serializable]
    public class WaterFighterAttributes : FighterAttributes
    {
      public WaterFighterAttributes()
      {
        Vampire += 7;
        Harmony += 30;
      }

      private static Attributes WaterStartAttributes = new Attributes { Strength = 100, Stamina = 110, Intellect = 100, Agility = 90 };
      private static Attributes WaterTargetAttributes = new Attributes { Strength = 225, Stamina = 250, Intellect = 225, Agility = 200 };

      private static Attributes GetGrownCoef()
      {
        Attributes attr = new Attributes();
        attr.Add(WaterTargetAttributes);
        attr.Deduct(WaterStartAttributes);

        return attr;
      }

      /// <summary>
      /// Must stay after the Water start and target fields because of static initialisation order.
      /// </summary>
      private static Attributes WaterGrownCoef = GetGrownCoef();

      protected override Attributes StartAttributes
      {
        get { return WaterStartAttributes; }
      }

      protected override Attributes TargetAttributes
      {
        get { return WaterTargetAttributes; }
      }

      protected override Attributes GrownCoefAttributes
      {
        get { return WaterGrownCoef; }
      }

      public override float MaxHealth
      {
        // base.MaxHealth already includes MaxHealthBonus, so the bonus takes the 0.7 factor too.
        get { return base.MaxHealth*0.7f; }
      }
    }

    #endregion //Nested classes
  }
}

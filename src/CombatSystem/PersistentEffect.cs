using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Shared;

namespace CombatSystem.PersistentEffects { }

namespace CombatSystem.PersistentEffects.Combos { }

namespace CombatSystem
{
	/// <summary>
	/// A buff or debuff that lasts a number of turns, held in Fighter.PersistentEffects. The
	/// definitions live in AbilityList.GetPersistentEffects by type and level; fighters get copies.
	/// </summary>
	[Serializable]
	public class PersistentEffect
	{
		public enum EffectType
		{
			None, Undefined,
			Acid, AirAura, AirEffect, Apathy, ArmorForEffects, Bleeding, Blindness, Burn, ClearEffects, Cold, CombatRuh,
			ComboAbilityCost, ComboAgility, ComboAlchemy, ComboAnemia, ComboArmor, ComboAttack, ComboBleeding,
			ComboBuddism, ComboCrit, ComboDefence, ComboDodge, ComboEffectiveness, ComboEnergyLeech, ComboFortitude,
			ComboHardening, ComboImaginaryArmor, ComboIntellect, ComboIntuition, ComboIntuitionBuff, ComboLessBlood,
			ComboLifeLeech, ComboLocked, ComboMeleeCost, ComboMirror, ComboPervasion, ComboRest, ComboSpellCost,
			ComboStamina, ComboStrength, ComboWeakLeech, Combustion, Damp, Decay, Depletion, DrinkTogether, Dryness,
			EffectEffectiveness, EnergyShield, EnergyTransfer, Fatigue, Fear, FireCrit, FireDodge, FireShield,
			ForestPervasion, ForestPoison, ForestShield, Fracture, Fright, Gasp, Heat, Injury, LightningBloodLust,
			LightningShield, LightningSuction, Might, Panic, Paralize, Plague, Poison, PotionAgility, PotionCrit,
			PotionDodge, PotionIntellect, PotionMagicShield, PotionStamina, PotionStrength, Pressure, Recovery, Shake,
			Shiver, Shock, StoneArmor, StoneIntellect, StoneStrength, Stun, Thirst, TurnSkin, Twist, UnluckySlip,
			WaterHarmony, WaterVampire, Weakness,
			FireCombo1, FireCombo2, FireCombo3, FireCombo4, FireCombo5, FireCombo6, FireCombo7, FireCombo8, FireCombo9,
			AirCombo1, AirCombo2, AirCombo3, AirCombo4, AirCombo5, AirCombo6, AirCombo7, AirCombo8, AirCombo9,
			StoneCombo1, StoneCombo2, StoneCombo3, StoneCombo4, StoneCombo5, StoneCombo6, StoneCombo7, StoneCombo8, StoneCombo9,
			ForestCombo1, ForestCombo2, ForestCombo3, ForestCombo4, ForestCombo5, ForestCombo6, ForestCombo7, ForestCombo8, ForestCombo9,
			LightningCombo1, LightningCombo2, LightningCombo3, LightningCombo4, LightningCombo5, LightningCombo6, LightningCombo7, LightningCombo8, LightningCombo9,
			WaterCombo1, WaterCombo2, WaterCombo3, WaterCombo4, WaterCombo5, WaterCombo6, WaterCombo7, WaterCombo8, WaterCombo9
		}

		/// <summary>
		/// What the effect does; stat kinds name the FighterAttributes value they change.
		/// </summary>
		public enum BasicType
		{
			None,
			AbilityCost, Agility, Alchemy, Anemia, Armor, ArmorForEffects, Attack, BloodLust, Buddist, ClearEffects, Combo,
			ComboCrit, ComboLessBlood, ComboLock, ComboMirror, CoolDown, CritChance, Defense, DodgeChance, DrinkTogether,
			EffectEffectiveness, Effectiveness, EnergyLocator, EnergyShield, Fortitude, Hardening, Harmony, Intellect,
			InterestDamage, InterestEnergy, Intuition, Leech, MagicShieldChance, MeleeCost, Pervasion, Regeneration, Rest,
			ReturnDamage, SpellCost, Stamina, Strength, Suction, TurnSkin, UnluckySlip, Vampire
		}

		public class Extended : PersistentEffect { }
		public class AgilityBuff : PersistentEffect { }
		public class StrengthBuff : PersistentEffect { }
		public class IntellectBuff : PersistentEffect { }
		public class StaminaBuff : PersistentEffect { }
		public class ArmorBuff : PersistentEffect { }
		public class DefenseBuff : PersistentEffect { }
		public class AttackBuff : PersistentEffect { }
		public class EffectivenessBuff : PersistentEffect { }
		public class MeleeCostBuff : PersistentEffect { }
		public class SpellCostBuff : PersistentEffect { }
		public class AbilityCostBuff : PersistentEffect { }
		public class PervasionBuff : PersistentEffect { }
		public class VampireBuff : PersistentEffect { }
		public class HarmonyBuff : PersistentEffect { }
		public class SuctionBuff : PersistentEffect { }
		public class BloodLustBuff : PersistentEffect { }
		public class IntuitionBuff : PersistentEffect { }
		public class FortitudeBuff : PersistentEffect { }
		public class AlchemyBuff : PersistentEffect { }
		public class RegenerationBuff : PersistentEffect { }
		public class RestBuff : PersistentEffect { }
		public class BuddistBuff : PersistentEffect { }
		public class AnemiaBuff : PersistentEffect { }
		public class HardeningBuff : PersistentEffect { }
		public class CritChanceBuff : PersistentEffect { }
		public class DodgeChanceBuff : PersistentEffect { }
		public class ShieldChanceBuff : PersistentEffect { }
		public class FireShield : PersistentEffect { }
		public class StoneStrengthBuff : PersistentEffect { }
		public class AirAttackBuff : PersistentEffect { }
		public class ImaginaryArmor : PersistentEffect { }
		public class ArmorForEffects : PersistentEffect { }
		public class CombatRush : PersistentEffect { }
		public class EffectEffectivenessBuff : PersistentEffect { }

		/// <summary>
		/// Each turn the owner loses BaseValue of its maximum health.
		/// </summary>
		public class InterestDamage : PersistentEffect
		{
			protected override string GetValueText(Encounter.Fighter fighter)
			{
				return "\nТеряет " + (fighter == null ? (BaseValue * 100).ToString("0") + "%" : (BaseValue * fighter.Attributes.MaxHealth).ToString("0")) + " здоровья за ход";
			}
		}

		/// <summary>
		/// Each turn the owner loses BaseValue of its maximum energy.
		/// </summary>
		public class InterestEnergy : PersistentEffect
		{
			protected override string GetValueText(Encounter.Fighter fighter)
			{
				return "\nТеряет " + (fighter == null ? (BaseValue * 100).ToString("0") + "%" : (BaseValue * fighter.Attributes.MaxEnergy).ToString("0")) + " энергии за ход";
			}
		}

		public class LeachEffect : PersistentEffect
		{
			public float LifePart;
			public float EnergyPart;
		}

		/// <summary>
		/// Hits taken are paid from the owner's energy first; only the rest reaches health.
		/// </summary>
		public class EnergyShield : PersistentEffect
		{
			public IEnumerable<Effect> GetEffects(Effect.HealthChange healthChange)
			{
				var absorbed = Math.Min(-healthChange.Value, Math.Max(healthChange.Target.Energy, 0f));
				healthChange.Value += absorbed;
				return new List<Effect>
				{
					new Effect.EnergyChange { Caster = healthChange.Caster, Target = healthChange.Target, Value = -absorbed, Reason = healthChange.Reason },
					healthChange
				};
			}
		}

		/// <summary>
		/// When the owner is hit, the attacker takes a part of the damage to health and energy and
		/// gets EffectsToAttacker as debuffs from the owner (the list may be null).
		/// </summary>
		public class ReturnDamage : PersistentEffect
		{
			public float ReturnDamagePart;
			public float ReturnEnergyPart;
			public List<EffectType> EffectsToAttacker;

			public IEnumerable<Effect> GetEffects(AbilityState state, float damage)
			{
				var effects = new List<Effect>();
				if (ReturnDamagePart != 0)
					effects.Add(new Effect.HealthChange { Caster = state.Target, Target = state.Caster, Value = -damage * ReturnDamagePart, Reason = Effect.ReasonTypes.AttackEffect });
				if (ReturnEnergyPart != 0)
					effects.Add(new Effect.EnergyChange { Caster = state.Target, Target = state.Caster, Value = -damage * ReturnEnergyPart, Reason = Effect.ReasonTypes.AttackEffect });
				if (EffectsToAttacker != null)
				{
					var returnState = new AbilityState { Caster = state.Target, Target = state.Caster, InverseTarget = state.Target, Effects = state.Effects };
					foreach (var type in EffectsToAttacker)
						effects.AddRange(new CompoundEffect.CompoundPersistentEffect { EffectType = type }.GetEffects(returnState));
				}
				return effects;
			}
		}

		/// <summary>
		/// A sequence of abilities. State counts the ones already cast; when all are, the combo's
		/// TargetCompoundEffects hit the enemy and its CasterCompoundEffects apply to the caster.
		/// </summary>
		public class Combo : PersistentEffect
		{
			public List<string> ComboList;
			// CompoundEffect is abstract and has no XML mapping, so these stay with the definition.
			[XmlIgnore]
			public List<CompoundEffect> TargetCompoundEffects;
			[XmlIgnore]
			public List<CompoundEffect> CasterCompoundEffects;
			public int State;

			public bool IsCompleted
			{
				get { return State >= ComboList.Count; }
			}

			public Combo()
			{
				BasicPersistentEffect = BasicType.Combo;
			}
		}

		public static Dictionary<EffectType, string> Type2Name = new Dictionary<EffectType, string>
		{
			{ EffectType.Acid, "Кислота" }, { EffectType.Apathy, "Апатия" }, { EffectType.Bleeding, "Кровотечение" },
			{ EffectType.Blindness, "Слепота" }, { EffectType.Burn, "Ожог" }, { EffectType.Cold, "Холод" },
			{ EffectType.Combustion, "Возгорание" }, { EffectType.Damp, "Сырость" }, { EffectType.Decay, "Распад" },
			{ EffectType.Depletion, "Истощение" }, { EffectType.Dryness, "Засуха" }, { EffectType.Fatigue, "Усталость" },
			{ EffectType.Fear, "Страх" }, { EffectType.ForestPoison, "Лесной яд" }, { EffectType.Fracture, "Перелом" },
			{ EffectType.Fright, "Испуг" }, { EffectType.Gasp, "Удушье" }, { EffectType.Heat, "Жар" },
			{ EffectType.Injury, "Травма" }, { EffectType.Panic, "Паника" }, { EffectType.Paralize, "Паралич" },
			{ EffectType.Plague, "Чума" }, { EffectType.Poison, "Яд" }, { EffectType.Pressure, "Давление" },
			{ EffectType.Shake, "Сотрясение" }, { EffectType.Shiver, "Дрожь" }, { EffectType.Shock, "Шок" },
			{ EffectType.Stun, "Оглушение" }, { EffectType.Thirst, "Жажда" }, { EffectType.Twist, "Вывих" },
			{ EffectType.Weakness, "Слабость" }
		};

		/// <summary>
		/// The elemental defensive buffs. Their visuals stop when one turn is left; an effect that
		/// maps to itself is hidden then too.
		/// </summary>
		public static Dictionary<EffectType, EffectType> DefenciveBuffList = new Dictionary<EffectType, EffectType>
		{
			{ EffectType.FireShield, EffectType.FireShield }, { EffectType.AirAura, EffectType.AirAura },
			{ EffectType.StoneArmor, EffectType.StoneArmor }, { EffectType.ForestShield, EffectType.ForestShield },
			{ EffectType.WaterHarmony, EffectType.WaterHarmony }, { EffectType.LightningShield, EffectType.LightningShield }
		};

		private static Dictionary<EffectType, PersistentEffect[]> _effectsByType;

		/// <summary>
		/// Built on first use, because the ability table looks effects up while it is being built.
		/// </summary>
		private static Dictionary<EffectType, PersistentEffect[]> EffectsByType
		{
			get { return _effectsByType ?? (_effectsByType = AbilityList.GetPersistentEffects()); }
		}

		/// <summary>
		/// A copy of the definition, or null where that level is not defined. Combo effects exist
		/// only at level 2, hence the default.
		/// </summary>
		public static PersistentEffect GetEffectByType(EffectType type, int level = 2)
		{
			var effect = EffectsByType[type][level];
			return effect == null ? null : (PersistentEffect)effect.MemberwiseClone();
		}

		public static void AddToEffectLists(EffectType type, PersistentEffect[] effectsByLevel)
		{
			EffectsByType[type] = effectsByLevel;
		}

		public int Id;
		public EffectType Type;
		public BasicType BasicPersistentEffect;
		/// <summary>
		/// Path under Resources/Icons/.
		/// </summary>
		public string Icon;
		/// <summary>
		/// 0..2. Definitions that omit it take level 1, the level buffs are requested at.
		/// </summary>
		public int Level = 1;
		public int Turns;
		public float BaseValue;
		public float AmountFactor = 1;
		public bool Hidden;

		/// <summary>
		/// The tooltip as the effect applies to this fighter, its owner.
		/// </summary>
		public string GetTextForFighter(Encounter.Fighter fighter)
		{
			return GetName() + GetValueText(fighter) + "\nХодов: " + Turns;
		}

		/// <summary>
		/// The tooltip from the caster's view, before the owner is known.
		/// </summary>
		public string GetTextForCaster(Encounter.Fighter caster)
		{
			return GetName() + GetValueText(null) + "\nХодов: " + Turns;
		}

		private string GetName()
		{
			string name;
			if (!Type2Name.TryGetValue(Type, out name))
				name = Type.ToString();
			return "«" + name + "»";
		}

		protected virtual string GetValueText(Encounter.Fighter fighter)
		{
			var txt = string.Empty;
			if (BaseValue != 0)
				txt += "\n" + BasicPersistentEffect + " " + (BaseValue > 0 ? "+" : string.Empty) + BaseValue;
			if (AmountFactor != 1)
				txt += "\n" + BasicPersistentEffect + " x" + AmountFactor;
			return txt;
		}
	}
}

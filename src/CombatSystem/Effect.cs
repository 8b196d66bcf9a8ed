using System;
using System.Xml.Serialization;

namespace CombatSystem
{
	/// <summary>
	/// One thing that happened in combat, sent to the clients in CombatCallback.Effects. Only the
	/// target's combat UID travels; the fighters themselves are kept for the side that resolves.
	/// </summary>
	[Serializable]
	public abstract class Effect
	{
		public enum ReasonTypes
		{
			None,
			AttackEffect,
			SpellCost,
			Suction,
			Vampire,
			Meditation,
			Combo,
			Potion
		}

		public class HealthChange : Effect
		{
			public float Value;
			public ReasonTypes Reason;
		}

		public class EnergyChange : Effect
		{
			public float Value;
			public ReasonTypes Reason;
		}

		/// <summary>
		/// Changes Fighter.Potions[(int)PotionType] and the total in Potions[0].
		/// </summary>
		public class PotionsChange : Effect
		{
			public int Value;
			public Inventory.Potions.PotionType PotionType;
		}

		public class ArmorChange : Effect
		{
			public float Value;
		}

		public class Dodge : Effect { }

		public class Crit : Effect { }

		public class Shield : Effect { }

		public class Reward : Effect
		{
			/// <summary>
			/// Draw is first, so a default Reward still has a title.
			/// </summary>
			public enum RewardType
			{
				Draw,
				Defeat,
				Victory
			}

			public RewardType Type;
			public int Gold;
			public float RatingDelta;
			public int Experience;
			public Inventory.Chests.ChestTypes Chest;
			/// <summary>
			/// False when a chest was won but there was no free slot for it.
			/// </summary>
			public bool isChestAdded;
		}

		/// <summary>
		/// The receiver adds a copy of PersistentEffect.GetEffectByType(Type, EffectLevel) with this Id.
		/// </summary>
		public class AddPersistentEffect : Effect
		{
			public PersistentEffect.EffectType Type;
			public int EffectLevel;
			public int Id;
		}

		public class RemovePersistentEffect : Effect
		{
			public int Id;
		}

		public class UpdatePersistentEffectTurns : Effect
		{
			public int Id;
			public int Turns;
		}

		/// <summary>
		/// Sets Combo.State of the combo with this Id.
		/// </summary>
		public class UpdateComboState : Effect
		{
			public int Id;
			public int State;
		}

		private Encounter.Fighter _target;

		public int TargetUID;

		[XmlIgnore]
		public Encounter.Fighter Caster;

		[XmlIgnore]
		public Encounter.Fighter Target
		{
			get { return _target; }
			set
			{
				_target = value;
				TargetUID = value.CombatSpecificCharacterUID;
			}
		}
	}
}

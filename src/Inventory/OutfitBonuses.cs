/*
 * Maps each equipment slot type to a fixed pair of weighted stat bonuses, and applies or describes
 * them scaled by a slot's multiplier from Outfit.Slot.GetBonusPart.
 */
using System.Collections.Generic;
using static CombatSystem.Encounter;
using Shared;

namespace Inventory
{
	public class OutfitBonuses
	{
		/// <summary>
		/// The two mul weights of every entry add up to 0.6, and SlotType.None has no entry.
		/// </summary>
		public static Dictionary<Outfit.SlotType, OutfitBonuses> OutfitSlot2Bonuses = new Dictionary<Outfit.SlotType, OutfitBonuses>
		{
			{
				Outfit.SlotType.Weapon, new OutfitBonuses { Bonuses = new Bonus[]
				{
					new Bonus.Strength{mul = 0.45f},
					new Bonus.Stamina(){mul = 0.15f},
				}}
			},
			{
				Outfit.SlotType.Head, new OutfitBonuses { Bonuses = new Bonus[]
				{
					new Bonus.Intellect(){mul = 0.45f},
					new Bonus.Agility(){mul = 0.15f},
				}}
			},
			{
				Outfit.SlotType.Torso, new OutfitBonuses { Bonuses = new Bonus[]
				{
					new Bonus.Stamina(){mul = 0.3f},
					new Bonus.Intellect(){mul = 0.3f},
				}}
			},
			{
				Outfit.SlotType.Legs, new OutfitBonuses { Bonuses = new Bonus[]
				{
					new Bonus.Agility(){mul = 0.3f},
					new Bonus.Stamina(){mul = 0.3f},
				}}
			},
			{
				Outfit.SlotType.Hands, new OutfitBonuses { Bonuses = new Bonus[]
				{
					new Bonus.Strength(){mul = 0.3f},
					new Bonus.Agility(){mul = 0.3f},
				}}
			},
		};

		public Bonus[] Bonuses;

		/// <summary>
		/// Passes the same bonusPart to every bonus, in array order.
		/// </summary>
		public void ApplyBonuses(Fighter fighter, float bonusPart)
		{
			foreach (var bonus in Bonuses)
				bonus.ApplyBonus(fighter, bonusPart);
		}

		public string GetBonusText(float bonusPart)
		{
			// Each text is followed by ". ", so a non-empty result ends with that separator and an
			// empty array yields an empty string.
			var res = string.Empty;
			for (var i = 0; i < Bonuses.Length; i++)
				res += Bonuses[i].GetBonusText(bonusPart, true, 0) + ". ";
			return res;
		}
	}
}

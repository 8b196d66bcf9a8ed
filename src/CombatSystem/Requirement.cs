namespace CombatSystem.Requirements { }

namespace CombatSystem
{
	/// <summary>
	/// A condition the caster must meet to use an ability. The energy checks match the costs the
	/// ability's compound effects charge.
	/// </summary>
	public abstract class Requirement
	{
		public class EnergyMelee : Requirement
		{
			public float EnegyCoef;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy >= EnegyCoef * caster.Attributes.GetDamageEnergyCost(caster);
			}
		}

		public class EnergySpell : Requirement
		{
			public float EnergyCoef;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy >= EnergyCoef * caster.Attributes.GetMagicEnergyCost(caster);
			}
		}

		public class EnergyPart : Requirement
		{
			public float AmountFactor;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy >= AmountFactor * caster.Attributes.MaxEnergy * caster.Attributes.SpellEnergyCost * 0.01f;
			}
		}

		// Lightning pays a shortfall of energy in health, so it only needs to survive the cost.

		public class LightningEnergyMelee : Requirement
		{
			public float EnegyCoef;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy + caster.Health > EnegyCoef * caster.Attributes.GetDamageEnergyCost(caster);
			}
		}

		public class LightningEnergySpell : Requirement
		{
			public float EnergyCoef;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy + caster.Health > EnergyCoef * caster.Attributes.GetMagicEnergyCost(caster);
			}
		}

		public class LightningEnergyPart : Requirement
		{
			public float AmountFactor;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Energy + caster.Health > AmountFactor * caster.Attributes.MaxEnergy * caster.Attributes.SpellEnergyCost * 0.01f;
			}
		}

		public class Potion : Requirement
		{
			public Inventory.Potions.PotionType PotionType;

			public override bool Check(Encounter.Fighter caster)
			{
				return caster.Potions[(int)PotionType] > 0;
			}
		}

		public abstract bool Check(Encounter.Fighter caster);
	}
}

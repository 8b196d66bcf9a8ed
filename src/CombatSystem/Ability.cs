using System.Collections.Generic;

namespace CombatSystem
{
	public enum AbilityType
	{
		Invalid,
		CharacterAbility,
		Potion
	}

	/// <summary>
	/// A static ability definition. The table of all of them is Shared.AbilityList.
	/// </summary>
	public class Ability
	{
		public static class TypeOfAbility
		{
			public const AbilityType Invalid = AbilityType.Invalid;
		}

		/// <summary>
		/// Built once: building the table again would register every combo again.
		/// </summary>
		public static readonly Dictionary<string, Ability> AbilityNameToAbility = Shared.AbilityList.GetAllAbilities();

		/// <summary>
		/// MyHashCode of the ability name; a CoolDown effect holds it as BaseValue.
		/// </summary>
		public int ID;
		public AbilityType Type;
		public bool IsEndsTurn = true;
		public string Icon;
		public string Title;
		public string ArtDescription;
		public string Description;
		/// <summary>
		/// Milliseconds.
		/// </summary>
		public int CastDuration;
		public List<CompoundEffect> TargetCompoundEffects = new List<CompoundEffect>();
		public List<CompoundEffect> CasterCompoundEffects = new List<CompoundEffect>();
		public List<Requirement> CasterRequirements = new List<Requirement>();

		public bool CheckRequirements(Encounter.Fighter caster)
		{
			return CasterRequirements.TrueForAll(requirement => requirement.Check(caster));
		}
	}
}

using System;
using System.Collections.Generic;

namespace CombatSystem
{
	/// <summary>
	/// The context of one ability cast while its compound effects are resolved in order. Later
	/// effects read what earlier ones set (Dodge, Crit, Shield, Combo).
	/// </summary>
	public class AbilityState
	{
		[Flags]
		public enum ComboState
		{
			None = 0,
			/// <summary>
			/// The combo roll was already made for this cast.
			/// </summary>
			Checked = 1,
			Started = 2,
			/// <summary>
			/// The cast finished a combo.
			/// </summary>
			Compleated = 4
		}

		public Encounter.Fighter Caster;
		public Encounter.Fighter Target;
		/// <summary>
		/// The fighter opposite Target: the one healed by leeches and shared potions.
		/// </summary>
		public Encounter.Fighter InverseTarget;
		public bool Dodge;
		public bool Crit;
		public bool Shield;
		public ComboState Combo;
		/// <summary>
		/// Effects of the whole cast gathered so far.
		/// </summary>
		public List<Effect> Effects = new List<Effect>();
	}
}

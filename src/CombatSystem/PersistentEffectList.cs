using System.Collections.Generic;

namespace CombatSystem
{
	public class PersistentEffectList : List<PersistentEffect>
	{
		/// <summary>
		/// The first effect of that type, or null.
		/// </summary>
		public PersistentEffect GetByType(PersistentEffect.EffectType type)
		{
			return Find(pe => pe.Type == type);
		}

		public List<PersistentEffect> GetByBasicType(PersistentEffect.BasicType basicType)
		{
			return FindAll(pe => pe.BasicPersistentEffect == basicType);
		}
	}
}

/*
 * Holds the AIType enumeration, nested in a static AI class.
 */
namespace CombatSystem
{
	public static class AI
	{
		public enum AIType
		{
			/// <summary>
			/// The only value, and also the default of any AIType field.
			/// </summary>
			None
		}
	}
}

/*
 * Arena scenes; CombatRules.Arenas rotates through every value but None.
 */
namespace Shared
{
	public enum SceneTypes
	{
		None,
		Forest,
		Lava,
		Ice
	}
}

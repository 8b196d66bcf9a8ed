namespace Shared
{
	/// <summary>
	/// Character element. The names build type and resource names ("Fire" + "FighterAttributes",
	/// "CombatAvatar/Fire"), so they must not be renamed.
	/// </summary>
	public enum CharacterTypes
	{
		Undefined = -1,
		Null,
		Fire,
		Stone,
		Forest,
		Air,
		Water,
		Lightning,
		Metal,
		Ice
	}
}

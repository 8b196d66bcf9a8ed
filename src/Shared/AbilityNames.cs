namespace Shared
{
	public static class AbilityNames
	{
		/// <summary>
		/// Animator state that plays nothing.
		/// </summary>
		public const string Nothing = "Nothing";
	}
}

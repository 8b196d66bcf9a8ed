using System;

namespace Shared
{
	/// <summary>
	/// One row of the rating table. PrevPos of 0 or less means no previous position.
	/// </summary>
	[Serializable]
	public class RatingEntry
	{
		public int Pos;
		public int PrevPos;
		public string UName;
		public int Exp;
		public float Rating;
	}
}

/*
 * Computes what a slot upgrade costs in gold, spheres and time from a per-slot base cost and the
 * slot's current level. It also turns a cost into a negative reward so the cost can be charged.
 * Costs double every five levels, with 20% steps between doublings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventory
{
	public class OutfitUpgradeCost
	{
		/// <summary>
		/// Indexed by the level being upgraded from; the 26 entries cover levels 0 to 25.
		/// </summary>
		public static readonly TimeSpan[] Level2UpgradeTime =
		{
			new TimeSpan(0, 1, 0), // level 0 -> 1
			new TimeSpan(0, 5, 0), // level 1 -> 2
			new TimeSpan(0, 10, 0), // level 2 -> 3
			new TimeSpan(0, 20, 0), // level 3 -> 4
			new TimeSpan(0, 30, 0), // level 4 -> 5
			new TimeSpan(1, 0, 0), // level 5 -> 6
			new TimeSpan(2, 0, 0), // level 6 -> 7
			new TimeSpan(3, 0, 0), // level 7 -> 8
			new TimeSpan(6, 0, 0), // level 8 -> 9
			new TimeSpan(12, 0, 0), // level 9 -> 10
			new TimeSpan(1, 0, 0, 0), // level 10 -> 11
			new TimeSpan(2, 0, 0, 0), // level 11 -> 12
			new TimeSpan(3, 0, 0, 0), // level 12 -> 13
			new TimeSpan(4, 0, 0, 0), // level 13 -> 14
			new TimeSpan(5, 0, 0, 0), // level 14 -> 15
			new TimeSpan(6, 0, 0, 0), // level 15 -> 16
			new TimeSpan(7, 0, 0, 0), // level 16 -> 17
			new TimeSpan(8, 0, 0, 0), // level 17 -> 18
			new TimeSpan(9, 0, 0, 0), // level 18 -> 19
			new TimeSpan(10, 0, 0, 0), // level 19 -> 20
			new TimeSpan(11, 0, 0, 0), // level 20 -> 21
			new TimeSpan(12, 0, 0, 0), // level 21 -> 22
			new TimeSpan(13, 0, 0, 0), // level 22 -> 23
			new TimeSpan(14, 0, 0, 0), // level 23 -> 24
			new TimeSpan(15, 0, 0, 0), // level 24 -> 25
			new TimeSpan(20, 0, 0, 0), // level 25 -> 26
		};
		private const int X2LevelCount = 5;
		private const double GrownByLevel = 0.2;

		public int Gold;
		public Dictionary<Spheres.SphereType, int> Spheres = new Dictionary<Spheres.SphereType, int>();
		public TimeSpan UpgradeTime;

		public Chests.Reward ToReward()
		{
			// Gold and sphere counts are negated so the cost becomes a deduction. Types and counts
			// come from one unchanged dictionary, so the two lists stay aligned by index.
			var res = new Chests.Reward
			{
				Gold = -Gold,
				SphereTypes = Spheres.Keys.ToList(),
				SphereCounts = Spheres.Select(pair => -pair.Value).ToList()
			};
			return res;
		}

		public static OutfitUpgradeCost CalcUpgradeCost(OutfitUpgradeCost baseCost, int currentLevel)
		{
			var res = new OutfitUpgradeCost();
			res.Gold = GetCost(baseCost.Gold, currentLevel);
			foreach (var pair in baseCost.Spheres)
				res.Spheres.Add(pair.Key, GetCost(pair.Value, currentLevel));
			// Throws for a level outside 0 to 25.
			res.UpgradeTime = Level2UpgradeTime[currentLevel];
			return res;
		}

		private static int GetCost(int baseCost, int currentLevel)
		{
			var nextLevel = currentLevel + 1;
			// Example with base 1000: current level 0 gives next level 1, factor 1 × 1.2, cost
			// 1200; level 3 gives 1 × 1.8, cost 1800; level 4 gives 2 × 1.0, cost 2000; level 24
			// gives 32 × 1.0, cost 32000.
			double cost = baseCost*(1 << nextLevel/X2LevelCount);
			cost *= 1 + GrownByLevel*(nextLevel%X2LevelCount);
			// The cast truncates any fraction toward zero.
			return (int) cost;
		}
	}
}

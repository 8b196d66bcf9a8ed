/*
 * Tracks four chest slots, each slot's chest type, which slots are opened and one timed opening in
 * progress, and packs that state into a single int. GetFromData and GetChestsData read and write
 * the same bit layout. Update turns an expired timer into an opened slot, and TimeToOpen reports
 * the time that remains. Static tables give each chest type an opening duration and reward ranges,
 * and Reward holds a result and renders it as Russian text.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel; 
 
namespace Inventory 
{ 
	public class Chests  
	{ 
		/// <summary>
		/// Every ChestTypes member has an entry here; TimeToOpen and Update rely on that because
		/// they index this table without checking.
		/// </summary>
		public static Dictionary<Chests.ChestTypes, TimeSpan> OpenTime = new Dictionary<Chests.ChestTypes, TimeSpan> 
		{ 
			{Chests.ChestTypes.None, new TimeSpan(0, 0, 0)}, 
			{Chests.ChestTypes.Wooden, new TimeSpan(3, 0, 0)}, 
			{Chests.ChestTypes.Iron, new TimeSpan(6, 0, 0)}, 
			{Chests.ChestTypes.Silver, new TimeSpan(12, 0, 1)}, 
			{Chests.ChestTypes.Golden, new TimeSpan(24, 0, 1)} 
		}; 
 
		private const byte StreamStartMark = 0xEE; 
 
		public const int ChestsCount = 4; 
		/// <summary>
		/// Three bits per chest type hold values 0 to 7, enough for ChestTypes 0 to 4; TypeMask
		/// matches this width and is also used to read OpenId.
		/// </summary>
		private const int TypeBits = 3; 
		private const int TypeMask = 7; 
		/// <summary>
		/// None gets an all-zero ChestSettings with an empty rune list. No type sets
		/// CristalsChance, so each type keeps its default of 0.5.
		/// </summary>
		public static readonly Dictionary<Chests.ChestTypes, Chests.ChestSettings> RewardSettings = new Dictionary<Chests.ChestTypes, Chests.ChestSettings> 
		{ 
			{ 
				Chests.ChestTypes.None, new Chests.ChestSettings() 
			}, 
			{ 
				Chests.ChestTypes.Wooden, new Chests.ChestSettings  
				{ 
					MinGold = 200, 
					MaxGold = 500, 
					MinCristals = 1, 
					MaxCristals = 2, 
					MinCombatPotions = 1, 
					MaxCombatPotions = 2, 
					ChanceBuffPotions = 0.5f, 
					MinBuffPotions = 1, 
					MaxBuffPotions = 1, 
					MinSpheres = 12, 
					MaxSpheres = 48, 
					RuneChances = new SortedList<Runes.Classes, float>(new RuneClassComparer()) 
					{ 
						{ Runes.Classes.E, 0.1f }, 
						{ Runes.Classes.D, 0.05f }, 
					} 
				} 
			}, 
			{ 
				Chests.ChestTypes.Iron, new Chests.ChestSettings  
				{ 
					MinGold = 1000, 
					MaxGold = 2000, 
					MinCristals = 2, 
					MaxCristals = 5, 
					MinCombatPotions = 2, 
					MaxCombatPotions = 5, 
					ChanceBuffPotions = 0.75f, 
					MinBuffPotions = 1, 
					MaxBuffPotions = 2, 
					MinSpheres = 48, 
					MaxSpheres = 240, 
					RuneChances = new SortedList<Runes.Classes, float>(new RuneClassComparer()) 
					{ 
						{ Runes.Classes.C, 0.2f }, 
						{ Runes.Classes.B, 0.05f }, 
					} 
				} 
			}, 
			{ 
				Chests.ChestTypes.Silver, new Chests.ChestSettings  
				{ 
					MinGold = 2500, 
					MaxGold = 4500, 
					MinCristals = 5, 
					MaxCristals = 10, 
					MinCombatPotions = 5, 
					MaxCombatPotions = 10, 
					ChanceBuffPotions = 1, 
					MinBuffPotions = 2, 
					MaxBuffPotions = 4, 
					MinSpheres = 240, 
					MaxSpheres = 450, 
					RuneChances = new SortedList<Runes.Classes, float>(new RuneClassComparer()) 
					{ 
						{ Runes.Classes.B, 0.3f }, 
						{ Runes.Classes.A, 0.1f }, 
					} 
				} 
			}, 
			{ 
				Chests.ChestTypes.Golden, new Chests.ChestSettings  
				{ 
					MinGold = 10000, 
					MaxGold = 30000, 
					MinCristals = 10, 
					MaxCristals = 20, 
					MinCombatPotions = 10, 
					MaxCombatPotions = 20, 
					ChanceBuffPotions = 1, 
					MinBuffPotions = 5, 
					MaxBuffPotions = 10, 
					MinSpheres = 960, 
					MaxSpheres = 3000, 
					RuneChances = new SortedList<Runes.Classes, float>(new RuneClassComparer()) 
					{ 
						{ Runes.Classes.A, 0.4f }, 
						{ Runes.Classes.S, 0.15f }, 
					} 
				} 
			} 
		}; 
 
 
		public bool IsOpening = false; 
		/// <summary>
		/// This value is compared with DateTime.UtcNow, so it must be stored in UTC; until it is
		/// set it holds DateTime.MinValue.
		/// </summary>
		public DateTime StartOpenTime = new DateTime(); 
 
		/// <summary>
		/// Takes the duration for the chest type at OpenId and subtracts the time elapsed since
		/// StartOpenTime: a Wooden chest started one hour ago gives two hours. Past the end the
		/// result goes negative instead of stopping at zero, and it is computed even when IsOpening
		/// is false.
		/// </summary>
		public TimeSpan TimeToOpen  
		{ 
			get  
			{  
				return OpenTime[ChestList[OpenId]] - (DateTime.UtcNow - StartOpenTime); 
			} 
		} 
 
		/// <summary>
		/// Must stay between 0 and ChestsCount - 1, or TimeToOpen and Update throw
		/// IndexOutOfRangeException.
		/// </summary>
		public int OpenId = 0; 
 
		public Chests.ChestTypes[] ChestList = new Chests.ChestTypes[ChestsCount]; 
		public bool[] IsOpened = new bool[ChestsCount]; 
 
		/// <summary>
		/// Bit 0 is IsOpening. Each slot then takes three type bits and one opened bit, filling
		/// bits 1 to 16, and OpenId takes bits 17 to 19. Example: 19 sets bits 0, 1 and 4, which
		/// gives IsOpening true, slot 0 an opened Wooden chest and OpenId 0. StartOpenTime is not
		/// part of the data and stays at its default.
		/// </summary>
		public static Chests GetFromData(int data) 
		{ 
			var chest = new Chests(); 
			int startBit = 0; 
 
			chest.IsOpening = ((data & (0x1 << startBit)) >> startBit) > 0; 
			startBit++; 
			for (int i = 0; i < ChestsCount; i++) 
			{ 
				chest.ChestList[i] = (Chests.ChestTypes)((data & (TypeMask << startBit)) >> startBit); 
				startBit += TypeBits; 
				chest.IsOpened[i] = ((data & (0x1 << startBit)) >> startBit) > 0; 
				startBit++; 
			} 
			 
			chest.OpenId = (data & (TypeMask << startBit)) >> startBit; 
 
 
			return chest; 
		} 
 
		/// <summary>
		/// Writes the layout that GetFromData reads. Types and OpenId are shifted in without
		/// masking, so only values up to 7 read back unchanged.
		/// </summary>
		public int GetChestsData() 
		{ 
			int resultData = 0; 
			int startBit = 0; 
 
			resultData |= IsOpening ? (0x1 << startBit) : (0x0 << startBit); 
			startBit++; 
			for (int i = 0; i < ChestsCount; i++) 
			{ 
				resultData |= ((int)ChestList[i]) << startBit; 
				startBit += TypeBits; 
				resultData |= IsOpened[i] ? (0x1 << startBit) : (0x0 << startBit); 
				startBit++; 
			} 
			 
			resultData |= OpenId << startBit; 
			 
			return resultData; 
		} 
 
 
		/// <summary>
		/// Once the current UTC time is strictly past start plus duration, this marks the slot
		/// opened and clears IsOpening. Nothing else in this class sets IsOpened, so a finished
		/// timer has no effect until this runs.
		/// </summary>
		public void Update() 
		{ 
			if (IsOpening) 
			{ 
				var timeToOpen = OpenTime[ChestList[OpenId]]; 
				if (DateTime.UtcNow > StartOpenTime + timeToOpen) 
				{ 
					IsOpened[OpenId] = true; 
					IsOpening = false; 
				} 
			} 
		} 
 
		/// <summary>
		/// Returns c2 - c1, so rune classes sort by descending enum value. Equal classes compare as
		/// zero, so adding the same class twice to a RuneChances list throws ArgumentException.
		/// </summary>
		public class RuneClassComparer : IComparer<Runes.Classes> 
		{ 
			int IComparer<Runes.Classes>.Compare(Runes.Classes c1, Runes.Classes c2) 
			{ 
				return c2 - c1; 
			} 
		} 
 
		/// <summary>
		/// Each Min and Max pair bounds one reward amount, and the chance fields are fractions
		/// between 0 and 1.
		/// </summary>
		public class ChestSettings 
		{ 
			public int MinGold = 0; 
			public int MaxGold = 0; 
			public int MinCristals = 0; 
			public int MaxCristals = 0; 
			public int MinCombatPotions = 0; 
			public int MaxCombatPotions = 0; 
			public float ChanceBuffPotions = 0; 
			public int MinBuffPotions = 0; 
			public int MaxBuffPotions = 0; 
			public int MinSpheres = 0; 
			public int MaxSpheres = 0; 
			public float CristalsChance = 0.5f; 
			public SortedList<Runes.Classes, float> RuneChances = new SortedList<Runes.Classes, float>(new RuneClassComparer()); 
		} 
		 
		public enum ChestTypes  
		{ 
			None = 0, 
			Wooden = 1, 
			Iron = 2, 
			Silver = 3, 
			Golden = 4, 
		} 
		 
		/// <summary>
		/// The DefaultValue attributes are metadata only and do not initialize these fields; the
		/// lists stay null until they are assigned.
		/// </summary>
		public class Reward 
		{ 
			[DefaultValue(0)] public int Gold; 
			[DefaultValue(0)] public int Cristals; 
			[DefaultValue(0)] public int Exp; 
			[DefaultValue(Runes.Classes.E)] public Runes.Classes RuneClass; 
			[DefaultValue(Runes.RuneType.None)] public Runes.RuneType RuneType; 
			[DefaultValue(null)] public List<Potions.PotionType> PotionTypes; 
			[DefaultValue(null)] public List<int> PotionCounts; 
 
			[DefaultValue(null)] public List<Spheres.SphereType> SphereTypes; 
			[DefaultValue(null)] public List<int> SphereCounts; 
 
			/// <summary>
			/// Every part after gold gets a leading ", ", which is stripped when Gold is zero: Gold
			/// 0, Cristals 5 and Exp 10 give "5 рубинов, 10 опыта". PotionCounts and SphereCounts
			/// must be at least as long as their type lists, and an empty Reward gives an empty
			/// string.
			/// </summary>
			public override string ToString() 
			{ 
				var str = (Gold > 0 ? Gold + " золота" : string.Empty) + 
					(Cristals > 0 ? ", " + Cristals + " рубинов" : string.Empty) + 
					(Exp > 0 ? ", " + Exp + " опыта" : string.Empty); 
				if (RuneType != Runes.RuneType.None) 
					str += ", руна " + RuneType + " класс " + RuneClass; 
				for (int i = 0; PotionTypes != null && i < PotionTypes.Count; i++) 
					str += ", " + PotionCounts[i] + " бутылок " + PotionTypes[i]; 
				for (int i = 0; SphereTypes != null && i < SphereTypes.Count; i++) 
					str += ", " + SphereCounts[i] + " сфер " + SphereTypes[i]; 
				if (Gold == 0 && str.Length > 2) 
					str = str.Substring(2); 
				return str; 
			} 
		} 
	} 
 
} 

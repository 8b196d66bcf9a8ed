using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using static CombatSystem.Encounter;
using Shared;

namespace Inventory
{
	/// <summary>
	/// Potions class - holds and handles incoming user's
	/// data concerning potions.
	/// </summary>
	public class Potions
	{
		private const byte SerializerVersion = 1;
		/// <summary>
		/// The potion types enumeration.
		/// </summary>
		public enum PotionType
		{
			/// <summary>
			/// Potion type as none.
			/// </summary>
			None = 0,
			/// <summary>
			/// Health potion type.
			/// </summary>
			Health,
			/// <summary>
			/// Energy potion type.
			/// </summary>
			Energy,
			/// <summary>
			/// The main stat potion types.
			/// </summary>
			Agility = 11,
			/// <summary>
			/// The strength.
			/// </summary>
			Strength,
			/// <summary>
			/// The stamina.
			/// </summary>
			Stamina,
			/// <summary>
			/// The intellect.
			/// </summary>
			Intellect,
			/// <summary>
			/// The sub stat potion types.
			/// </summary>
			Crit = 21,
			/// <summary>
			/// The defence.
			/// </summary>
			Defence,

		}

		/// <summary>
		/// The most potions allowed.
		/// </summary>
		public const int MaxPotions = 99;
		/// <summary>
		/// The active time span.
		/// </summary>
		public static TimeSpan ActiveTimeSpan = new TimeSpan(0, 59, 59);
		/// <summary>
		/// The potions stock.
		/// </summary>
		[XmlIgnore]
		public Dictionary<PotionType, PotionState> Stock = new Dictionary<PotionType, PotionState>();

		/// <summary>
		/// The potion list.
		/// </summary>
		public static Dictionary<PotionType, PotionDescription> PotionList = new Dictionary<PotionType, PotionDescription>
		{
			{PotionType.None, new PotionDescription()},
			{
				PotionType.Health, new PotionDescription
				{
					Type = PotionType.Health,
					CombatUse = true,
					Name = "Зелье здоровья",
					Description = string.Format("Восполняет {0}% ед. здоровья", 10)
				}
			},
			{
				PotionType.Energy, new PotionDescription
				{
					Type = PotionType.Energy,
					CombatUse = true,
					Name = "Зелье энергии",
					Description = string.Format("Восполняет {0}% ед. энергии", 10)
				}
			},
			{
				PotionType.Agility, new PotionDescription
				{
					CombatUse = false,
					Name = "Эликсир ловкости",
					Description = "{0} ловкость на {1}",
					Bonuses = new Bonus[] {new Bonus.Agility {mul = 0.1f}}
				}
			},
			{
				PotionType.Strength, new PotionDescription
				{
					CombatUse = false,
					Name = "Эликсир силы",
					Description = "{0} силу на {1}",
					Bonuses = new Bonus[] {new Bonus.Strength {mul = 0.1f}}
				}
			},
			{
				PotionType.Intellect, new PotionDescription
				{
					CombatUse = false,
					Name = "Эликсир интеллекта",
					Description = "{0} интеллект на {1}",
					Bonuses = new Bonus[] {new Bonus.Intellect {mul = 0.1f}}
				}
			},
			{
				PotionType.Stamina, new PotionDescription
				{
					CombatUse = false,
					Name = "Эликсир выносливости",
					Description = "{0} выносливость на {1}",
					Bonuses = new Bonus[] {new Bonus.Stamina {mul = 0.1f}}
				}
			},
			{
				PotionType.Defence, new PotionDescription
				{
					CombatUse = false,
					Name = "Снадобье разума",
					Description = "{0} затраты энергии на {1}",
					Bonuses = new Bonus[] {new Bonus.EnergyCost {mul = -0.2f}}
				}
			},
			{
				PotionType.Crit, new PotionDescription
				{
					CombatUse = false,
					Name = "Снадобье духа",
					Description = "{0} урон ударов на {1}",
					Bonuses = new Bonus[] {new Bonus.Effectiveness {mul = 0.05f}}
				}
			}
		};

		/// <summary>
		/// Gets or sets the stock as an array.
		/// </summary>
		public PotionState[] StockArray
		{
			get { return Stock.Values.ToArray(); }
			// ToDictionary throws on two states with the same Type, unlike the Spheres setter,
			// which keeps the last one.
			set { Stock = value.ToDictionary(v => v.Type); }
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		public byte[] GetData()
		{
			var ms = new MemoryStream();
			// Must match the version check in the Potions(byte[], ref int) constructor, or saved
			// data will be skipped on load.
			ms.WriteByte(SerializerVersion);
			// BitConverter uses the machine's byte order, so the reader must run with the same
			// endianness.
			ms.Write(BitConverter.GetBytes(Stock.Count),0,4);
			foreach (var pair in Stock)
			{
				ms.Write(BitConverter.GetBytes((int)pair.Key), 0, 4);
				pair.Value.StoreData(ms);
			}

			return ms.ToArray();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Potions" /> class.
		/// </summary>
		public Potions()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Potions" /> class.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="index">The start index.</param>
		public Potions(byte[] data, ref int index)
		{
			// Reads nothing unless a version byte and at least part of the four-byte count fit
			// after index. Null, short or wrong-version data leaves the stock empty, and index is
			// only advanced past the version byte when it mismatches.
			if (data != null && data.Length > index + 4)
			{

				// The version byte is consumed before the check, so on mismatch index already
				// points one byte further than on entry.
				if (data[index++] != SerializerVersion)
				{
					return;
				}
				// Layout: version byte, int32 count, then per entry an int32 type, an int32 count
				// and an int64 tick value (16 bytes each). One entry therefore adds 16 bytes after
				// the 5-byte header.
				var count = BitConverter.ToInt32(data, index);
				index += 4;
				for (int i = 0; i < count; i++)
				{
					var type = (PotionType) BitConverter.ToInt32(data, index);
					index += 4;
					var state = PotionState.FromData(data, ref index);
					// The stored record carries no type of its own, so the type read just before
					// it is copied in here.
					state.Type = type;
					// A duplicate type in the data overwrites the earlier entry instead of adding
					// to it.
					Stock[type] = state;

				}
			}
		}

		/// <summary>
		/// Adds the reward.
		/// </summary>
		/// <param name="reward">The reward.</param>
		public void Add(Chests.Reward reward)
		{
			if (reward.PotionTypes == null || reward.PotionCounts == null)
			{
				return;
			}
			for (var index = 0; index < reward.PotionTypes.Count; index++)
			{
				var type = reward.PotionTypes[index];
				if (!Stock.ContainsKey(type))
				{
					Stock[type] = new PotionState { Type = type };
				}

				// The count is clamped only after adding, so a reward may briefly push it above
				// MaxPotions; e.g. 95 + 10 becomes 105 and then 99.
				Stock[type].Count += reward.PotionCounts[index];
				Console.WriteLine("Potions changed " + type + ", new added: " + reward.PotionCounts[index]);
				if (Stock[type].Count > MaxPotions)
				{
					Stock[type].Count = MaxPotions;
				}
			}
		}

		/// <summary>
		/// Applies the bonuses of active potions to the given fighter.
		/// </summary>
		/// <param name="fighter">The fighter.</param>
		public void ApplyBonuses(Fighter fighter)
		{
			var now = DateTime.UtcNow;
			foreach (var pair in Stock)
			{
				// Only potions still within their active period give bonuses; combat potions never
				// get ActiveUntil moved forward by Use here.
				if (pair.Value.ActiveUntil > now)
				{
					// Every key in Stock must have an entry in PotionList, or this lookup throws
					// KeyNotFoundException.
					foreach (var bonuse in PotionList[pair.Key].Bonuses)
					{
						// The bonus scales with the Alchemy attribute at one percent per point;
						// e.g. Alchemy 20 passes 0.2.
						bonuse.ApplyBonus(fighter, 0.01f * fighter.Attributes.Alchemy);
					}
				}
			}
		}

		/// <summary>
		/// Shifts the expiry of timed potions by the gap between local and server clocks, so an
		/// expiry set by the server is read on local time. Combat potions are left as they are.
		/// </summary>
		public void CorrectTime(DateTime serverTime)
		{
			// Positive when the local clock runs ahead of serverTime; e.g. local ten minutes ahead
			// moves every expiry ten minutes later.
			var diff = DateTime.UtcNow - serverTime;
			foreach (var pair in Stock)
			{
				if (!PotionList[pair.Key].CombatUse)
				{
					pair.Value.ActiveUntil += diff;
				}
			}
		}
		/// <summary>
		/// Potion class to describe effects
		/// </summary>
		public class PotionDescription
		{
			public PotionType Type;
			public bool CombatUse;
			public string Name = "Банка без названия";
			public string Description = "Описание бонусов";
			public Bonus[] Bonuses = new Bonus[0];

			/// <summary>
			/// Gets the description with actual values.
			/// </summary>
			/// <returns>The description.</returns>
			public string GetDescription()
			{
				// Each bonus fills two format slots: {0} for the direction word and {1} for the
				// value with its sign removed.
				var data = new string[Bonuses.Length * 2];
				var index = 0;
				foreach (var bonus in Bonuses)
				{
					var str = bonus.GetBonusValueText(1f, true, 0);

					// Assumes the text starts with a sign character, which is dropped here and
					// turned into the word on the next line.
					data[index + 1] = str.Substring(1);
					data[index] = str[0] == '-' ? "Уменьшает" : "Увеличивает";
					index += 2;

				}
				// Description slots beyond the bonuses given stay unfilled; potions with no
				// bonuses and no placeholders return Description unchanged.
				return string.Format(Description, data);
			}
		}
		/// <summary>
		/// The potion state.
		/// </summary>
		public class PotionState
		{
			/// <summary>
			/// The type.
			/// </summary>
			public PotionType Type;
			/// <summary>
			/// Total number.
			/// </summary>
			public int Count;
			/// <summary>
			/// The active time.
			/// </summary>
			public DateTime ActiveUntil = DateTime.UtcNow - ActiveTimeSpan;

			/// <summary>
			/// Initializes a new instance of the <see cref="PotionState"/> class.
			/// </summary>
			public PotionState()
			{
			}

			/// <summary>
			/// Stores the data to the given stream.
			/// </summary>
			/// <param name="toStream">To stream.</param>
			public void StoreData(Stream toStream)
			{
				toStream.Write(BitConverter.GetBytes(Count),0,4);
				// Ticks are written without the DateTime kind, so RestoreData gets back a value of
				// unspecified kind.
				toStream.Write(BitConverter.GetBytes(ActiveUntil.Ticks),0,8);
			}

			/// <summary>
			/// Tries to activate potion and returns true is succeeds
			/// and false if there were no potions or the current is active.
			/// </summary>
			/// <returns><c>true</c>, if use was setted, <c>false</c> otherwise.</returns>
			public bool Use()
			{
				// A potion cannot be reactivated while its period is still running, so the timer
				// is never stacked.
				if (Count > 0 && ActiveUntil < DateTime.UtcNow)
				{
					Count--;
					// ActiveTimeSpan is 59 minutes 59 seconds, so one use lasts just under an
					// hour.
					ActiveUntil = DateTime.UtcNow + ActiveTimeSpan;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Spends one potion without touching ActiveUntil; the caller applies the combat
			/// effect.
			/// </summary>
			public bool CombatUse()
			{
				if (Count > 0)
				{

					Count--;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Restores the data.
			/// </summary>
			/// <param name="data">The data.</param>
			/// <param name="index">The index.</param>
			public void RestoreData(byte[] data, ref int index)
			{
				Count = BitConverter.ToInt32(data, index);
				index += 4;
				// Restored ticks come back with unspecified kind but are later compared against
				// DateTime.UtcNow.
				ActiveUntil = new DateTime(BitConverter.ToInt64(data, index));
				index += 8;
			}

			/// <summary>
			/// Creates a state from the data.
			/// </summary>
			/// <returns>The state.</returns>
			/// <param name="data">The data.</param>
			/// <param name="index">The index.</param>
			public static PotionState FromData(byte[] data, ref int index)
			{
				var state = new PotionState();
				state.RestoreData(data, ref index);
				return state;
			}
		}
	}

	public class Spheres
	{
		private const int MaxSpheresCount = 9999;
		private const byte SerializerVersion = 1;
		public enum SphereType
		{
			None,
			Fire,
			Air,
			Lightning,
			Water,
			Forest,
			Stone
		}

		public class StockValue
		{
			public SphereType Type;
			public int Count;
		}

		private Dictionary<SphereType, StockValue> _stock = new Dictionary<SphereType, StockValue>();

		/// <summary>
		/// Gets the array of stock state
		/// </summary>
		/// <value>The stock.</value>
		public  StockValue[] Stock
		{
			get { return _stock.Values.ToArray(); }
			set
			{
				_stock = new Dictionary<SphereType, StockValue>();
				foreach (var v in value)
				{
					_stock[v.Type] = v;
				}
			}
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>The data.</returns>
		public byte[] GetData()
		{
			var ms = new MemoryStream(); ms.WriteByte(SerializerVersion);
			ms.Write(BitConverter.GetBytes(_stock.Count),0,4);
			foreach (var entry in _stock.Values)
			{
				ms.Write(BitConverter.GetBytes((int)entry.Type), 0, 4);
				ms.Write(BitConverter.GetBytes(entry.Count), 0, 4);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Spheres"/> class.
		/// </summary>
		public Spheres()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Spheres"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="index">Index.</param>
		public Spheres(byte[] data, ref int index)
		{
			// Same layout rule as Potions: version byte, int32 count, then an int32 type and an
			// int32 count per entry (8 bytes each).
			if (data != null && data.Length > index + 4)
			{

				if (data[index++] != SerializerVersion)
				{
					return;
				}
				var count = BitConverter.ToInt32(data, index);
				index += 4;
				for (int i = 0; i < count; i++)
				{
					var type = (SphereType)BitConverter.ToInt32(data, index);
					index += 4;
					// A duplicate type in the data keeps the last count read.
					_stock[type] = new StockValue
					{
						Type = type,
						Count = BitConverter.ToInt32(data, index)
					};
					index += 4;

				}
			}
		}

		/// <summary>
		/// Add the specified reward.
		/// </summary>
		/// <param name="reward">Reward.</param>
		public void Add(Chests.Reward reward)
		{
			if (reward.SphereTypes == null || reward.SphereCounts == null)
			{
				return;
			}
			for (var index = 0; index < reward.SphereTypes.Count; index++)
			{
				var type = reward.SphereTypes[index];
				StockValue entry = null;
				if (_stock.ContainsKey(type))
				{
					entry = _stock[type];
				}
				else
				{
					entry = new StockValue { Type = type, Count = 0 };
				}

				entry.Count += reward.SphereCounts[index];
				// Clamped to MaxSpheresCount after adding; e.g. 9990 + 20 becomes 9999.
				if (entry.Count > MaxSpheresCount)
				{
					entry.Count = MaxSpheresCount;
				}
				// Needed for a new type, since the StockValue was created outside the dictionary.
				_stock[type] = entry;
				Console.WriteLine("Sphere changed " + type +", was added: "+ reward.SphereCounts[index]);
			}
		}

		/// <summary>
		/// Gets the value for the given type
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="type">Type.</param>
		public int GetValue(SphereType type)
		{
			if (_stock.ContainsKey(type))
			{
				return _stock[type].Count;
			}
			return 0;
		}
	}
}

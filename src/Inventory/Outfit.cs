/*
 * Models a character's equipment as at most one upgradable slot per SlotType. Each slot holds a
 * level from 0 to 25 and an optional timed upgrade. Outfit keeps the slots in a dictionary and
 * creates a slot lazily when its first upgrade starts. It packs the slots into a compact byte
 * array (version, count, then type and level pairs) that the byte-array constructor reads back.
 * Upgrades finish lazily: every read of Slot.Level, and the timer methods of Outfit, run
 * CheckUpgradeTime, which raises the level once the end time has passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Inventory
{
    public class Outfit
    {
        /// <summary>
        /// The numeric values are the bytes written by GetData and read back by the byte-array
        /// constructor, so renumbering a member changes how saved data is read.
        /// </summary>
        public enum SlotType
        {

			None = 0,
			Head = 1,
			Torso = 2,
			Hands = 4,
			Legs = 5,
			Weapon = 6,
        };

		/// <summary>
		/// Members are numbered 0 to 5 in order, matching the result of Slot.GetClass, so level 25
		/// maps to S.
		/// </summary>
		public enum ClassType
		{
			E, D, C, B, A, S
		}


		
		/// <summary>
		/// IsUpgradeStarted and EndUpgradeTime together describe a running upgrade, and
		/// DefaultEndUpgradeTime marks that none is running.
		/// </summary>
		public class Slot
		{
			public const byte MaxLevel = 25;
			public const int ClassToLevel = 5;
			public const float BonusPartCorrection = 1f;
            private const string DefaultDateTime = "2018-01-01";

            /// <summary>
            /// Ten ticks, one microsecond, subtracted from each upgrade's end time in StartUpgrade.
            /// </summary>
            public static readonly TimeSpan StartDeltaTime = new TimeSpan(10);
            /// <summary>
            /// Marker for "no upgrade running"; CompleteUpgrade relies on it lying in the past, so
            /// a started upgrade with this end time counts as finished.
            /// </summary>
            public static readonly DateTime DefaultEndUpgradeTime = DateTime.Parse(DefaultDateTime);
			/// <summary>
			/// Bonus part at the start of each class E to S; each entry equals the previous one
			/// plus five steps of Class2LevelBonus, e.g. 0.3 + 5 × 0.04 = 0.5, so the multiplier
			/// rises without a jump across class boundaries.
			/// </summary>
			public static readonly float[] ClassToBonus = { 0, 0.13333334f, 0.3f, 0.5f, 0.73333335f, 1 };
			/// <summary>
			/// Per-level increment inside class i, indexed by the same class number as
			/// ClassToBonus.
			/// </summary>
			public static readonly float[] Class2LevelBonus = { 0.026666667f, 0.033333335f, 0.04f, 0.046666667f, 0.053333335f, 0.06f, 0.06666667f };
			/// <summary>
			/// Unscaled costs that CalcUpgradeCost multiplies by level; even the first upgrade
			/// costs 1.2 times these, so 1000 gold becomes 1200. None maps to an empty cost with
			/// zero gold and no spheres.
			/// </summary>
			public static readonly Dictionary<SlotType, OutfitUpgradeCost> Slot2BaseUpgradeCost = new Dictionary<SlotType, OutfitUpgradeCost>
			{
				{ SlotType.None, new OutfitUpgradeCost{ } },
				{ SlotType.Weapon, new OutfitUpgradeCost
				{
					Gold = 1000,
					Spheres = new Dictionary<Spheres.SphereType, int>()
					{
						{ Spheres.SphereType.Fire, 20 },
						{ Spheres.SphereType.Air, 30 },
						{ Spheres.SphereType.Stone, 40 },
						{ Spheres.SphereType.Lightning, 30 },
					}
				} },
				{ SlotType.Head, new OutfitUpgradeCost
				{
					Gold = 1000, 
					Spheres = new Dictionary<Spheres.SphereType, int>()
					{
						{ Spheres.SphereType.Air, 10 },
						{ Spheres.SphereType.Stone, 50 },
						{ Spheres.SphereType.Lightning, 20 },
						{ Spheres.SphereType.Water, 40 },
					}
				} },
				{ SlotType.Torso, new OutfitUpgradeCost
				{
					Gold = 1000,
					Spheres = new Dictionary<Spheres.SphereType, int>()
					{
						{ Spheres.SphereType.Fire, 30 },
						{ Spheres.SphereType.Forest, 30 },
						{ Spheres.SphereType.Stone, 10 },
						{ Spheres.SphereType.Lightning, 50 },
					}
				} },
				{ SlotType.Hands, new OutfitUpgradeCost
				{
					Gold = 1000,
					Spheres = new Dictionary<Spheres.SphereType, int>()
					{
						{ Spheres.SphereType.Fire, 30 },
						{ Spheres.SphereType.Air, 10 },
						{ Spheres.SphereType.Forest, 30 },
						{ Spheres.SphereType.Water, 50 },
					}
				} },
				{ SlotType.Legs, new OutfitUpgradeCost
				{
					Gold = 1000,
					Spheres = new Dictionary<Spheres.SphereType, int>()
					{
						{ Spheres.SphereType.Fire, 20 },
						{ Spheres.SphereType.Air, 50 },
						{ Spheres.SphereType.Forest, 40 },
						{ Spheres.SphereType.Water, 10 },
					}
				} }
			};

			/// <summary>
			/// Backing value; read it through Level wherever a pending upgrade must be finished
			/// first.
			/// </summary>
			private byte _level;
			
			/// <summary>
			/// Starts idle, with the end time set to the marker value.
			/// </summary>
			public Slot()
			{
				IsUpgradeStarted = false;
				EndUpgradeTime = DefaultEndUpgradeTime;
			}

			/// <summary>
            /// Уровень слота
            /// </summary>
			[DefaultValue(0)]
			public byte Level
			{
				// Reading the level first finishes an expired upgrade, so a getter call can change
				// the slot's state.
				get
				{
					CheckUpgradeTime();
					return _level;
				}
				// The setter bypasses both CheckUpgradeTime and the MaxLevel cap.
				set { _level = value; }
			}

			[DefaultValue(false)]
			public bool IsUpgradeStarted { get; set; }
			/// <summary>
            /// Дата окончания апгрейда
            /// </summary>
			[DefaultValue(typeof(DateTime), DefaultDateTime)]
			public DateTime EndUpgradeTime { get; set; }

			/// <summary>
			/// Finishes an upgrade whose end time has passed: clears the flag, resets the end time
			/// to the marker and raises the level by one, capped at MaxLevel. Does nothing while no
			/// upgrade runs or its end is still ahead.
			/// </summary>
			public void CheckUpgradeTime()
			{
				if (IsUpgradeStarted && EndUpgradeTime < DateTime.UtcNow)
				{
					IsUpgradeStarted = false;
					EndUpgradeTime = DefaultEndUpgradeTime;
					if (_level < MaxLevel)
						_level++;
					else
						_level = MaxLevel;
				}
			}

			public int GetClass()
			{
				// Integer division: level 12 gives class 2 (C), level 25 gives class 5 (S).
				return Level / ClassToLevel; // 5 - количество уровней в классе от Е до D, от D до C и т.д.
			}

			public int GetClassLevel()
			{
				// Position inside the class, 0 to 4; level 12 gives 2.
				return Level % ClassToLevel;
			}
			/// <summary>
            /// Определяет множитель бонусов для слота
            /// </summary>
            /// <returns></returns>
			public float GetBonusPart()
			{
				// Example: level 12 gives class 2 and class level 2, so 0.3 + 2 × 0.04 = 0.38;
				// level 25 gives class 5 and class level 0, so 1.0.
				int iClass = GetClass();
				float classBonus = ClassToBonus[iClass]; // бонус за класс (E D C B A и тег.)
				classBonus += GetClassLevel()*Class2LevelBonus[iClass]; // бонус за уровни внутри класса
				return classBonus*BonusPartCorrection;
			}
			/// <summary>
            /// Может ли слот быть апгрейдник
            /// </summary>
            /// <returns></returns>
			public bool CanBeUpgraded()
			{
				// Level is read first, so an upgrade that has just expired is finished before
				// IsUpgradeStarted is tested.
				return Level < MaxLevel && !IsUpgradeStarted;
			}
			/// <summary>
            /// Стартовать апгрейд
            /// </summary>
            /// <returns></returns>
			public bool StartUpgrade()
			{
				if (CanBeUpgraded())
				{
					// The index is the current level, so an upgrade from level 0 takes one minute.
					// CanBeUpgraded has already ensured _level is below 25, which keeps the index
					// inside the 26-entry table.
					EndUpgradeTime = DateTime.UtcNow + OutfitUpgradeCost.Level2UpgradeTime[_level] - StartDeltaTime;
					IsUpgradeStarted = true;
					return true;
				}
				else
					return false;
			}
			/// <summary>
            /// стоимость апгрейда
            /// </summary>
            /// <returns>стоимость апгрейда</returns>
			public OutfitUpgradeCost GetUpgradeCost()
			{
				// Cost of moving from the current level to the next one.
				return GetUpgradeCost(Type, Level);
			}
            /// <summary>
            /// Стоимость апгрейда
            /// </summary>
            /// <param name="slotType">слот апгрейда</param>
            /// <param name="level">текущий уровень слота</param>
            /// <returns></returns>
			public static OutfitUpgradeCost GetUpgradeCost(SlotType slotType, int level)
			{
				// The indexer throws KeyNotFoundException for a slot type that has no entry in the
				// table.
				OutfitUpgradeCost baseCost = Slot2BaseUpgradeCost[slotType];
				return OutfitUpgradeCost.CalcUpgradeCost(baseCost, level);
			}
			/// <summary>
            /// Тип слота
            /// </summary>
			public SlotType Type;
		}


		/// <summary>
		/// Written as the first byte of GetData; only this version carries slot data when loading.
		/// </summary>
		private const byte SerializerVersion = 3;
		// max count of Slots = 6
		Dictionary<SlotType, Slot> _slots;

		public Outfit()
		{
			// Initial capacity only; the dictionary grows if more slots are added.
			_slots = new Dictionary<SlotType, Slot>(5);
		}

		public Outfit(byte[] dbData) : this()
		{
			// Layout: version byte, slot count byte, then a type byte and a level byte per slot.
			// Example {3, 2, 6, 10, 1, 4} yields Weapon at level 10 and Head at level 4. Null or
			// empty data leaves the outfit empty.
			if (dbData != null && dbData.Length > 0)
			{
				int offset = 0;
				switch (dbData[offset++])
				{
					// Versions 1 and 2, and any unknown version byte, load no slots.
					case 1:
						break;
					case 2:
						break;
					case SerializerVersion:
						int slotCount = dbData[offset++];
						for (int i = 0; i < slotCount; i++)
						{
							// A repeated slot type makes Add throw, and data shorter than the
							// count implies throws IndexOutOfRangeException.
							SlotType slotType = (SlotType)dbData[offset++];
							// Only type and level are restored, so loaded slots start with no
							// running upgrade.
							_slots.Add(slotType, new Slot()
							{
								Type = slotType,
								Level = dbData[offset++]
							});
						}
						break;
				}
			}
		}

        /// <summary>
        /// Список элементов для сериализации
        /// </summary>
		public Slot[] SlotArray
		{
			// Returns a new array on each call; its elements are the same Slot objects the outfit
			// holds.
			get { return _slots.Values.ToArray(); }
			// ToDictionary throws if two slots share a Type.
			set { _slots = value.ToDictionary(os => os.Type); }
		}

		/// <summary>
		/// Writes the format the byte-array constructor reads. Each Level read may first finish an
		/// expired upgrade, and the upgrade timer itself is not written.
		/// </summary>
		public byte[] GetData()
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte(SerializerVersion);
			ms.WriteByte((byte)_slots.Count); //max count of slots = 6
			foreach (var item in _slots)
			{
				ms.WriteByte((byte)item.Key);
				ms.WriteByte(item.Value.Level);
			}

			return ms.ToArray();
		}
        /// <summary>
        /// Уровень слота
        /// </summary>
        /// <param name="slotType">Тип слота</param>
        /// <returns></returns>
		public int GetLevel(SlotType slotType)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
				return slot.Level;
			// A slot that was never created counts as level 0.
			return 0;
		}
		/// <summary>
        /// Класс предмета
        /// </summary>
        /// <param name="slotType">тип слота</param>
        /// <returns>класс слота</returns>
		public ClassType GetClass(SlotType slotType)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
				return (ClassType)slot.GetClass();
			// A missing slot reports class E, consistent with level 0.
			return ClassType.E;
		}
        /// <summary>
        /// можно ли повысить уровень в слоте экипировки
        /// </summary>
        /// <param name="slotType">тип слота</param>
        /// <returns></returns>
		public bool CanBeUpgraded(SlotType slotType)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
				return slot.CanBeUpgraded();
			// A missing slot counts as upgradable because StartUpgrade creates it at level 0.
			return true;
		}
        /// <summary>
        /// начать апгрейд слота
        /// </summary>
        /// <param name="slotType">тпи слота</param>
        /// <returns></returns>
		public bool StartUpgrade(SlotType slotType)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
				return slot.StartUpgrade();
			else
			{
				// The new slot is stored before the upgrade starts, so it stays in the outfit even
				// if StartUpgrade returns false.
				slot = new Slot()
				{
					Type = slotType
				};
				_slots[slotType] = slot;
				return slot.StartUpgrade();
			}
		}
        /// <summary>
        /// Был ли начат апгрейд
        /// </summary>
        /// <param name="slotType">тип слота</param>
        /// <param name="endUpgradeTime">дата окончания апгрейда</param>
        /// <returns></returns>
		public bool CheckUpgradeStarted(SlotType slotType, out DateTime endUpgradeTime)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
			{
				// Running the check first means an expired upgrade reports false together with the
				// marker end time.
				slot.CheckUpgradeTime();
				endUpgradeTime = slot.EndUpgradeTime;
				return slot.IsUpgradeStarted;
			}
			else
			{
				endUpgradeTime = Slot.DefaultEndUpgradeTime;
				return false;
			}
		}
        /// <summary>
        /// Завершить апгрейд
        /// </summary>
        /// <param name="slotType">тип слота</param>
		public void CompleteUpgrade(SlotType slotType)
		{
			Slot slot;
			if (_slots.TryGetValue(slotType, out slot))
			{
				// Setting the end time to the past marker makes the following check finish a
				// running upgrade at once; an idle slot only gets its end time reset.
				slot.EndUpgradeTime = Slot.DefaultEndUpgradeTime;
				slot.CheckUpgradeTime();
			}
		}
        /// <summary>
        /// Ускорить улучшение
        /// </summary>
        /// <param name="slotType">тип слота улучшения</param>
        /// <param name="timeSpan">количество времени</param>
        public void AccelerateUpgrade(SlotType slotType, TimeSpan timeSpan)
        {
            Slot slot;
            if (_slots.TryGetValue(slotType, out slot))
            {
                // Moves the end earlier; if it passes the current time, the check completes the
                // upgrade immediately.
                slot.EndUpgradeTime -= timeSpan;
                slot.CheckUpgradeTime();
            }
        }
        /// <summary>
        /// Очистка слота(при покупке предмета лучшего класса)
        /// </summary>
        /// <param name="slotType">тип слота</param>
        public void ClearSlot(SlotType slotType)
        {
            // Replaces the slot with a fresh level-0 one, dropping any running upgrade.
            _slots[slotType] = new Slot() { Type = slotType };
        }
        /// <summary>
        /// Расчитывает и устанавливает бонусы бойцу
        /// </summary>
        /// <param name="fighter">боец/мочдель</param>
		public void ApplyBonuses(CombatSystem.Encounter.Fighter fighter)
		{
			// Every slot type present needs an entry in OutfitBonuses.OutfitSlot2Bonuses, or the
			// indexer throws. Each slot's level-derived multiplier is passed to the bonuses of its
			// type.
			foreach (var slot in _slots.Values)
				OutfitBonuses.OutfitSlot2Bonuses[slot.Type].ApplyBonuses(fighter, slot.GetBonusPart());
		}
        /// <summary>
        /// Добавить время
        /// </summary>
        /// <param name="deltaTime">дельта-время</param>
		public void TimerCorrection(TimeSpan deltaTime)
		{
			// Only running upgrades are shifted. A positive delta delays completion, and a
			// negative one brings it closer and may finish the upgrade at once.
			foreach (var slot in _slots.Values.Where(slot => slot.IsUpgradeStarted))
			{
				slot.EndUpgradeTime += deltaTime;
				slot.CheckUpgradeTime();
			}
		}
	}
}

/*
 * Keeps a player's rune stock. Runes are created with a major stat bonus and random secondary
 * bonuses, held up to a growable stock size, equipped into at most three numbered slots, and their
 * bonuses applied to a combat fighter. UseRune and PullOffRune read and write UsedMap, so
 * UpdateUsedMap must have built it first, for example after XML loading. Remove unequips before
 * removing so that UsedCount and the slot map stay in step. Splitting a rune yields a reward of
 * random sphere types and counts set by its class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CombatSystem;
using Shared;
using Random = System.Random;

namespace Inventory
{
    public class Runes
    {
        #region Rune

        public class Rune
        {
            /// <summary>
            /// RuneType.None still maps to a Strength bonus; these entries are templates, and the
            /// constructor sets mul only on what ShallowCopy returns.
            /// </summary>
            private static readonly Dictionary<RuneType, Bonus> MajorBonuses = new Dictionary<RuneType, Bonus>
            {
                {RuneType.None, new Bonus.Strength()},
                {RuneType.Strength, new Bonus.Strength()},
                {RuneType.Agility, new Bonus.Agility()},
                {RuneType.Intellect, new Bonus.Intellect()},
                {RuneType.Stamina, new Bonus.Stamina()}
            };

            /// <summary>
            /// Pool walked cyclically by the constructor to pick secondary bonuses; its size of six
            /// sets the step range there.
            /// </summary>
            private static readonly List<Bonus> RandomBonuses = new List<Bonus>
            {
                new Bonus.Crit(),
                new Bonus.Dodge(),
                new Bonus.Shield(),
                new Bonus.Effectiveness(),
                new Bonus.MaxHealth(),
                new Bonus.MaxEnergy(),
            };

            /// <summary>
            /// The first value is the major bonus strength and each further value adds one random
            /// secondary bonus, so S and A runes carry four bonuses, B and C three, D and E two.
            /// </summary>
            private static readonly Dictionary<Classes, List<float>> Class2BonusStrength =
                new Dictionary<Classes, List<float>>
                {
                    {Classes.S, new List<float> {0.05f, 0.035f, 0.02f, 0.01f}},
                    {Classes.A, new List<float> {0.045f, 0.03f, 0.02f, 0.005f}},
                    {Classes.B, new List<float> {0.04f, 0.03f, 0.02f}},
                    {Classes.C, new List<float> {0.035f, 0.03f, 0.015f}},
                    {Classes.D, new List<float> {0.035f, 0.03f}},
                    {Classes.E, new List<float> {0.03f, 0.025f}},
                };

            private static readonly Dictionary<Type, float> BonusType2Weight = Bonus.BonusType2Weight;

            private static readonly Random BonusRandom = new Random();

            public RuneType Type;
            public Classes Class;
            public bool Used;
            /// <summary>
            /// UsedPos is the UsedMap slot while equipped and -1 otherwise; with DefaultValue(-1)
            /// XmlSerializer omits it from the XML when it is -1.
            /// </summary>
            [DefaultValue(-1)] public int UsedPos = -1;

            /// <summary>
            /// Each XmlElement lets XmlSerializer write and read a concrete Bonus subclass as its
            /// own element directly inside the rune, with no wrapping list element.
            /// </summary>
            [XmlElement(typeof(Bonus.Strength))]
            [XmlElement(typeof(Bonus.Intellect))]
            [XmlElement(typeof(Bonus.Agility))]
            [XmlElement(typeof(Bonus.Stamina))]
            [XmlElement(typeof(Bonus.Crit))]
            [XmlElement(typeof(Bonus.Dodge))]
            [XmlElement(typeof(Bonus.Shield))]
            [XmlElement(typeof(Bonus.Effectiveness))]
            [XmlElement(typeof(Bonus.MaxHealth))]
            [XmlElement(typeof(Bonus.MaxEnergy))]
            [XmlElement(typeof(Bonus.Intuition))]
            [XmlElement(typeof(Bonus.EnergyCost))]
            public List<Bonus> Bonuses;

            /// <summary>
            /// Parameterless constructor for XmlSerializer; it leaves Bonuses null, which
            /// ApplyBonuses and ToString both tolerate.
            /// </summary>
            public Rune()
            {
            }

            public Rune(RuneType runeType, Classes runeClass)
            {
                Type = runeType;
                Class = runeClass;
                Used = false;
                Bonuses = new List<Bonus>();

                List<float> bonusStrengths = Class2BonusStrength[Class];
                Bonus bonus = MajorBonuses[Type].ShallowCopy();
                bonus.mul = bonusStrengths[0];
                Bonuses.Add(bonus);

                if (bonusStrengths.Count > 1)
                {
                    // Secondaries start at a random pool index and advance by a random step of 1
                    // to maxStep, wrapping around. For S, maxStep is 6/3 = 2, so the three picks
                    // sit at offsets 0, s1 and s1+s2, at most 4 and never 6; B and C take one step
                    // of at most 3, and D and E have one secondary, so every listed class gets
                    // distinct secondary types.
                    int maxStep = (RandomBonuses.Count/(bonusStrengths.Count - 1));
                    int bonusTypeIndex = BonusRandom.Next(RandomBonuses.Count);
                    for (int i = 1; i < bonusStrengths.Count; i++)
                    {
                        bonus = RandomBonuses[bonusTypeIndex].ShallowCopy();
                        bonus.mul = bonusStrengths[i];
                        Bonuses.Add(bonus);
                        bonusTypeIndex = (bonusTypeIndex + BonusRandom.Next(1, maxStep + 1))%RandomBonuses.Count;
                    }
                }
            }

            /// <summary>
            /// Passes each bonus the weight registered for its runtime type; a type absent from
            /// BonusType2Weight makes the lookup throw KeyNotFoundException.
            /// </summary>
            public void ApplyBonuses(Encounter.Fighter fighter)
            {
                if (Bonuses != null)
                {
                    foreach (var bonus in Bonuses)
                    {
                        bonus.ApplyBonus(fighter, BonusType2Weight[bonus.GetType()]);
                    }
                }
            }

            /// <summary>
            /// One text per bonus in stored order, major bonus first, each formatted with its
            /// type's weight.
            /// </summary>
            public List<string> GetBonusStrings(bool showPositivePlus = false, int digits = 1)
            {
                var bonusStrings = new List<string>();
                for (int i = 0; i < Bonuses.Count; i++)
                {
                    float weight = BonusType2Weight[Bonuses[i].GetType()];
                    bonusStrings.Add(Bonuses[i].GetBonusText(weight, showPositivePlus, digits));
                }
                return bonusStrings;
            }

            /// <summary>
            /// Lays bonuses out on two lines: with three or more, the first two share line one and
            /// the rest fill line two, separated by two spaces; two bonuses put one on each line,
            /// one bonus gives a single line, and none or null gives an empty string.
            /// </summary>
            public override string ToString()
            {
                string str = string.Empty;
                if (Bonuses == null || Bonuses.Count == 0)
                    return str;

                int digits = 1;
                bool showPositivePlus = false;

                int bonusIndex = 0;
                var weight = BonusType2Weight[Bonuses[bonusIndex].GetType()];
                str += Bonuses[bonusIndex].GetBonusText(weight, showPositivePlus, digits);
                bonusIndex++;

                if (Bonuses.Count > 2)
                {
                    weight = BonusType2Weight[Bonuses[bonusIndex].GetType()];
                    str += "  " + Bonuses[bonusIndex].GetBonusText(weight, showPositivePlus, digits);
                    bonusIndex++;
                }
                str += Bonuses.Count > 1 ? "\n" : string.Empty;

                for (; bonusIndex < Bonuses.Count; bonusIndex++)
                {
                    weight = BonusType2Weight[Bonuses[bonusIndex].GetType()];
                    // Only indices above 2 get the two-space prefix because index 2 always opens
                    // line two when three or more bonuses exist, and with two bonuses index 1
                    // opens it.
                    str += (bonusIndex > 2 ? "  " : string.Empty)
                           + Bonuses[bonusIndex].GetBonusText(weight, showPositivePlus, digits);
                }
                return str;
            }
        }

        #endregion

        #region Class & Type

        public enum RuneType
        {
            None = 0,
            Strength = 1,
            Stamina = 2,
            Agility = 3,
            Intellect = 4
        }

        /// <summary>
        /// Declared from E to S, so E is 0 and S is 5; the tables here give S the strongest and
        /// most bonuses.
        /// </summary>
        public enum Classes
        {
            E,
            D,
            C,
            B,
            A,
            S
        }

        #endregion

        #region SplitParams

        /// <summary>
        /// TypesCount is how many distinct sphere types a split yields; MinCount and MaxCount bound
        /// the total, which is divided evenly among those types.
        /// </summary>
        public struct SplitParams
        {
            public int TypesCount;
            public int MinCount;
            public int MaxCount;
        }

        #endregion

        #region Variables

        public const int MaxStockSize = 10;
        public const int StartStockSize = 3;
        public const int MaxUseCount = 3;

        /// <summary>
        /// Keyed by the current StockSize, each entry is the price of growing from that size to the
        /// next: size 3 costs gold, 4 through 9 cost crystals, and at 10 there is no entry, so
        /// IsCanToExpand returns false.
        /// </summary>
        private static readonly Dictionary<int, Chests.Reward> StockExpandCost = new Dictionary<int, Chests.Reward>
        {
            {StartStockSize, new Chests.Reward {Gold = 1000}},
            {4, new Chests.Reward {Cristals = 50}},
            {5, new Chests.Reward {Cristals = 100}},
            {6, new Chests.Reward {Cristals = 200}},
            {7, new Chests.Reward {Cristals = 300}},
            {8, new Chests.Reward {Cristals = 500}},
            {9, new Chests.Reward {Cristals = 1000}},
        };

        [DefaultValue(StartStockSize)] 
        public int StockSize = StartStockSize;

        /// <summary>
        /// The capacity is only a preallocation; the real limit is StockSize, checked by
        /// HasEmptySlot.
        /// </summary>
        public List<Rune> Stock = new List<Rune>(MaxStockSize);

        [DefaultValue(0)] 
        public int UsedCount;

        /// <summary>
        /// One flag per equip slot, true while a rune occupies it; null until UpdateUsedMap builds
        /// it.
        /// </summary>
        public List<bool> UsedMap;

        #endregion

        public Runes()
        {
        }

        public bool HasEmptySlot()
        {
            return Stock.Count < StockSize;
        }

        /// <summary>
        /// RuneType.None and a full stock are both ignored without any signal to the caller.
        /// </summary>
        public void Add(RuneType runeType, Classes runeClass)
        {
            if (runeType == RuneType.None)
                return;

            if (this.HasEmptySlot())
            {
                Stock.Add(new Rune(runeType, runeClass));
            }
        }

        /// <summary>
        /// Unequips first so UsedCount drops and the rune's slot is freed before it leaves Stock;
        /// an index outside Stock throws from the list indexer.
        /// </summary>
        public Rune Remove(int index)
        {
            var rune = this.Stock[index];
            if (rune.Used)
                PullOffRune(index);
            this.Stock.RemoveAt(index);
            return rune;
        }

        /// <summary>
        /// Only reports the price; it neither charges it nor changes StockSize.
        /// </summary>
        public bool IsCanToExpand(out Chests.Reward expandCost)
        {
            return StockExpandCost.TryGetValue(StockSize, out expandCost);
        }

        /// <summary>
        /// Grows by one up to MaxStockSize; at or above it, returns false and pins the size to
        /// MaxStockSize.
        /// </summary>
        public bool ExpandStock()
        {
            if (StockSize < MaxStockSize)
            {
                StockSize++;
                return true;
            }
            else
            {
                StockSize = MaxStockSize;
                return false;
            }
        }

        /// <summary>
        /// Equips only an unequipped rune while fewer than MaxUseCount are equipped, putting it in
        /// the lowest free slot; if IndexOf finds none it returns -1 and no slot is marked.
        /// </summary>
        public void UseRune(int index)
        {
            var rune = Stock[index];

            if (!rune.Used && UsedCount < MaxUseCount)
            {
                rune.Used = true;
                UsedCount++;

                rune.UsedPos = UsedMap.IndexOf(false);
                Console.WriteLine("---- Rune UsedPos: " + rune.UsedPos);
                if (rune.UsedPos > -1)
                    UsedMap[rune.UsedPos] = true;
            }
        }

        /// <summary>
        /// Reverses UseRune: clears the flag, lowers UsedCount and frees the recorded slot; an
        /// unequipped rune is left as is.
        /// </summary>
        public void PullOffRune(int index)
        {
            var rune = Stock[index];

            if (rune.Used)
            {
                rune.Used = false;
                UsedCount--;

                if (rune.UsedPos > -1)
                {
                    UsedMap[rune.UsedPos] = false;
                    rune.UsedPos = -1;
                }
            }
        }

        /// <summary>
        /// Rebuilds only when the map is missing or not MaxUseCount long. Slots below UsedCount are
        /// marked taken and handed to equipped runes in Stock order, so Stock must hold at least
        /// UsedCount runes with Used set; with UsedCount 2, the first two equipped runes get slots
        /// 0 and 1 and slot 2 stays free.
        /// </summary>
        public void UpdateUsedMap()
        {
            if (UsedMap == null || UsedMap.Count != MaxUseCount)
            {
                UsedMap = Enumerable.Repeat(false, MaxUseCount).ToList();
                UsedMap.ForEach(value => value = false);

                var usedRunes = Stock.FindAll(rune => rune.Used);
                for (int i = 0; i < MaxUseCount; i++)
                {
                    UsedMap[i] = i < UsedCount;
                    if (UsedMap[i])
                        usedRunes[i].UsedPos = i;
                }
            }
        }

        /// <summary>
        /// Only equipped runes contribute, applied in Stock order.
        /// </summary>
        public void ApplyBonuses(Encounter.Fighter fighter)
        {
            foreach (var rune in Stock)
            {
                if (rune.Used)
                    rune.ApplyBonuses(fighter);
            }
        }

        #region Split

        public static readonly Dictionary<Classes, SplitParams> RuneClass2SplitParams = new Dictionary<Classes, SplitParams>
        {
            {Classes.E, new SplitParams {TypesCount = 1, MinCount = 40, MaxCount = 50}},
            {Classes.D, new SplitParams {TypesCount = 1, MinCount = 80, MaxCount = 120}},
            {Classes.C, new SplitParams {TypesCount = 1, MinCount = 160, MaxCount = 240}},
            {Classes.B, new SplitParams {TypesCount = 1, MinCount = 300, MaxCount = 500}},
            {Classes.A, new SplitParams {TypesCount = 2, MinCount = 800, MaxCount = 1200}},
            {Classes.S, new SplitParams {TypesCount = 2, MinCount = 1600, MaxCount = 2400}}
        };

        /// <summary>
        /// Every non-None sphere type, built once; GenerateSplitReward copies it on each call.
        /// </summary>
        private static readonly List<Spheres.SphereType> SplitResources = GetSplitResources();
        private static readonly Random SplitRandom = new Random();

        public static Chests.Reward GenerateSplitReward(Classes runeClass)
        {
            var splitParams = RuneClass2SplitParams[runeClass];
            // Working copy from which picked types are removed, so one reward never repeats a
            // type.
            var splitResources = new LinkedList<Spheres.SphereType>(SplitResources);

            var reward = new Chests.Reward
            {
                SphereTypes = new List<Spheres.SphereType>(splitParams.TypesCount),
                SphereCounts = new List<int>(splitParams.TypesCount)
            };
            // For A, each of two types gets 800/2 = 400 plus a random value below (1200-800)/2 =
            // 200, so 400 to 599 per type.
            int minCount = splitParams.MinCount / splitParams.TypesCount;
            int deltaCount = (splitParams.MaxCount - splitParams.MinCount) / splitParams.TypesCount;

            var resourceNode = splitResources.First;
            for (int i = 0; i < splitParams.TypesCount; i++)
            {
                // Walks a random number of steps below the remaining count, wrapping from end to
                // start; the type taken is the node just before where the walk stops, or the last
                // node when it stops on the first.
                for (int j = SplitRandom.Next(splitResources.Count); j > 0; j--)
                {
                    if (resourceNode.Next == null)
                        resourceNode = splitResources.First;
                    else resourceNode = resourceNode.Next;
                }

                if (resourceNode.Previous == null)
                {
                    reward.SphereTypes.Add(splitResources.Last.Value);
                    splitResources.RemoveLast();
                }
                else
                {
                    reward.SphereTypes.Add(resourceNode.Previous.Value);
                    splitResources.Remove(resourceNode.Previous);
                }

                // Random.Next excludes deltaCount, so for E, with 40 and a delta of 10, the count
                // is 40 to 49.
                reward.SphereCounts.Add(minCount + SplitRandom.Next(deltaCount));
            }
            return reward;
        }

        /// <summary>
        /// Gathers every SphereType except None in the order Enum.GetValues returns them, sorted by
        /// underlying value; the capacity assumes None is among the values.
        /// </summary>
        private static List<Spheres.SphereType> GetSplitResources()
        {
            var values = Enum.GetValues(typeof (Spheres.SphereType));
            var resources = new List<Spheres.SphereType>(values.Length - 1);
            for (int i = 0; i < values.Length; i++)
            {
                var value = (Spheres.SphereType) values.GetValue(i);
                if (value != Spheres.SphereType.None)
                    resources.Add(value);
            }
            return resources;
        }
        #endregion
    }
}

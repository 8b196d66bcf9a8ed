/*
 * Static catalog of gold packs keyed by HeapType, each giving an amount of gold for a Cost. Gold
 * per cost unit grows with size: 100 for Tiny and Small, 150 for Medium, 160 for Big and 180 for
 * Huge.
 */
using System.Collections.Generic;

namespace Shared
{
    public class GoldShop
    {
        public enum HeapType
        {
            None,
            Tiny,
            Small,
            Medium,
            Big,
            Huge
        }

        public int Gold;
        public HeapType Type;
        public int Cost;

        /// <summary>
        /// HeapType.None has no entry, so looking it up throws.
        /// </summary>
        public static readonly Dictionary<HeapType, GoldShop> Goods = new Dictionary<HeapType, GoldShop>
        {
            {HeapType.Tiny, new GoldShop { Gold = 1000, Type = HeapType.Tiny, Cost = 10 }},
            {HeapType.Small, new GoldShop { Gold = 5000, Type = HeapType.Small, Cost = 50 }},
            {HeapType.Medium, new GoldShop { Gold = 15000, Type = HeapType.Medium, Cost = 100 }},
            {HeapType.Big, new GoldShop { Gold = 40000, Type = HeapType.Big, Cost = 250 }},
            {HeapType.Huge, new GoldShop { Gold = 90000, Type = HeapType.Huge, Cost = 500 }}
        };

    }
}

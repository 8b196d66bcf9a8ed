/*
 * Static catalog of purchasable crystal packs, one for each HeapType except None. Each pack lists
 * its crystal amount, a store product identifier, a base price and two platform-specific local
 * prices. Larger packs give more crystals per unit of base price: about 101 for Tiny, rising to
 * 180 for Huge.
 */
using System.Collections.Generic;

namespace Shared
{
    public class CristallShop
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

	    public int Cristalls;
	    public HeapType Type;
		public string ProductId;
		public float Cost;
		public float CostRubIOS;
		public float CostRubAndroid;

		/// <summary>
		/// Looking up HeapType.None throws because it has no entry; each pack's Type repeats its
		/// key.
		/// </summary>
		public static readonly Dictionary<HeapType, CristallShop> Goods = new Dictionary<HeapType, CristallShop>
		{
			{HeapType.Tiny, new CristallShop { Cristalls = 100, Type = HeapType.Tiny, ProductId = "crystal1", Cost = 0.99f, CostRubIOS = 75, CostRubAndroid = 75 }},
			{HeapType.Small, new CristallShop { Cristalls = 650, Type = HeapType.Small, ProductId = "crystal2", Cost = 4.99f, CostRubIOS = 379, CostRubAndroid = 349 }},
			{HeapType.Medium, new CristallShop { Cristalls = 1500, Type = HeapType.Medium, Cost = 9.99f, ProductId = "crystal3", CostRubIOS = 749, CostRubAndroid = 699 }},
			{HeapType.Big, new CristallShop { Cristalls = 4000, Type = HeapType.Big, Cost = 24.99f, ProductId = "crystal4", CostRubIOS = 1890, CostRubAndroid = 1699 }},
			{HeapType.Huge, new CristallShop { Cristalls = 9000, Type = HeapType.Huge, Cost = 49.99f, ProductId = "crystal5", CostRubIOS = 3790, CostRubAndroid = 3399 }},
		};

    }
}

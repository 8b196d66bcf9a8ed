/*
 * Rolls named chance checks whose outcomes even out over time by carrying each name's leftover
 * probability into its next roll. It also saves and restores those carries as bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Shared
{
	public class PseudoRandomChecker
	{
	    static Random _random = new Random();
		Dictionary<string, float> _entropyHesh = new Dictionary<string, float>();

		public PseudoRandomChecker()
		{
		}

		/// <summary>
		/// Example with chance 0.3: the first roll uses 0.3 and, on failure, stores 0.3. The next
		/// roll uses 0.6 and, on success, stores 0.6 − 1 = −0.4, so the following roll uses −0.1
		/// and cannot succeed. A chance above 1 always succeeds, and its excess over 1 is removed
		/// so the carry does not grow.
		/// </summary>
		public bool Check(string name, float chance)
		{
			var res = false;
			var curentChance = chance;
			if (_entropyHesh.ContainsKey(name))
				curentChance += _entropyHesh[name];
			if (_random.NextDouble() < curentChance)
			{
				res = true;
				curentChance -= 1;
			}
			if (chance > 1) curentChance -= (chance-1);
			_entropyHesh[name] = curentChance;
			return res;
		}

		public void Update(string name, float chance)
		{
			// Adds the chance, capped at 1, to the carry without rolling.
			float value = chance > 1 ? 1: chance;
			if (_entropyHesh.ContainsKey(name))
				value += _entropyHesh[name];
			_entropyHesh[name] = value;
		}

		public override string ToString()
		{
			var result = GetType().Name + ": ";
			foreach (var item in _entropyHesh)
				result += "\n   " + item.Key + " = " + item.Value.ToString("0.00");
			return result;
		}

		public void Reset()
		{
			_entropyHesh.Clear();
		}

		/// <summary>
		/// Layout: Int32 entry count, then for each entry an Int32 UTF-8 byte length, the key bytes
		/// and a Single value, all in BitConverter's machine byte order.
		/// </summary>
		public void Serialize(Stream toStream)
		{
			var itemCountBuf = BitConverter.GetBytes(_entropyHesh.Count);
			toStream.Write(itemCountBuf, 0, itemCountBuf.Length);
			foreach (var pair in _entropyHesh)
			{
				var keyBuf = Encoding.UTF8.GetBytes(pair.Key);
				toStream.Write(BitConverter.GetBytes(keyBuf.Length), 0, 4);
				toStream.Write(keyBuf, 0, keyBuf.Length);
				toStream.Write(BitConverter.GetBytes(pair.Value), 0, 4);
			}
		}

		/// <summary>
		/// Reads the Serialize layout and advances startIndex past it so the caller can read what
		/// follows; existing carries are discarded first.
		/// </summary>
		public void Restore(byte[] data, ref int startIndex)
		{
			var count = BitConverter.ToInt32(data, startIndex); startIndex += 4;
			_entropyHesh.Clear();
			for (var i = 0; i < count; i++)
			{
				var keyLength = BitConverter.ToInt32(data, startIndex); startIndex += 4;
				var key = Encoding.UTF8.GetString(data, startIndex, keyLength); startIndex += keyLength;
				_entropyHesh[key] = BitConverter.ToSingle(data, startIndex); startIndex += 4;
			}
		}
	}
}

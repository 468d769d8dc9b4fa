// Stand-in for Wintellect.PowerCollections' Algorithms: RandomShuffle, using the engine stand-in's seeded random numbers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wintellect.PowerCollections
{
	public static class Algorithms
	{
		/// <summary>A new array holding the items in a random order (Fisher-Yates over UnityEngine.Random).</summary>
		public static T[] RandomShuffle<T>(IEnumerable<T> collection)
		{
			T[] items = collection.ToArray();
			for (int i = items.Length - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = items[i];
				items[i] = items[j];
				items[j] = swap;
			}
			return items;
		}
	}
}

/*
 * Random reordering helpers: one copies a dictionary into a new one built in random order, and the
 * other shuffles a list in place by swapping from the end.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRIREVAN.Extensions
{
	public static class DictionaryExtension
	{
		#region Shuffle
		
		public static Dictionary<TKey, TValue> Shuffle<TKey, TValue> (this Dictionary<TKey, TValue> source)
		{
			var r = new System.Random();
			return source.OrderBy(x => r.Next())
				.ToDictionary(item => item.Key, item => item.Value);
		}

		/// <summary>
		/// Shuffles the list in place (Fisher-Yates).
		/// </summary>
		public static void Shuffle<T> (this IList<T> source)
		{
			var r = new System.Random();
			for (var i = source.Count - 1; i > 0; i--)
			{
				// j ranges from 0 to i inclusive, so an element may stay put; each position from
				// the end is fixed once.
				var j = r.Next(i + 1);
				var item = source[i];
				source[i] = source[j];
				source[j] = item;
			}
		}
		
		#endregion
	}
}

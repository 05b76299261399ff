/*
 * Sequence helpers: Combinations yields each n-element subset in source order by recursion, and
 * GroupWhile splits a sequence into runs of neighbouring items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRIREVAN.Extensions
{
	public static class IEnumerableExtension
	{
		public static IEnumerable<IEnumerable<T>> Combinations<T> (this IEnumerable<T> source, int n)
		{
			if (n == 0) {
				yield return new T[0];
			} else {
				int i = 1;
				foreach (var item in source) {
					// Each item pairs only with later ones: {a,b,c} with n 2 gives ab, ac, bc,
					// while n 0 yields one empty sequence.
					var rest = source.Skip (i++);
					foreach (var rn in rest.Combinations (n - 1)) {
						yield return new[] { item }.Concat (rn);
					}
				}
			}
		}

		public static IEnumerable<IEnumerable<T>> GroupWhile<T> (this IEnumerable<T> seq, Func<T, T, bool> condition)
		{
			using (var iter = seq.GetEnumerator()) {
				if (!iter.MoveNext())
					yield break;
				
				var list = new List<T> { iter.Current };
				T previous = iter.Current;
				while (iter.MoveNext()) {
					// Compares each item with its predecessor: with b - a == 1, the input
					// 1,2,3,5,6 gives [1,2,3] and [5,6].
					if (condition (previous, iter.Current)) {
						list.Add (iter.Current);
					} else {
						yield return list;
						list = new List<T> { iter.Current };
					}
					previous = iter.Current;
				}
				
				if (list.Count > 0)
					yield return list;
			}
		}
	}
}

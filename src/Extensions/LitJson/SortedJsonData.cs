using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace BRIREVAN
{
	/// <summary>
	/// A copy of a JSON object that JsonMapper.ToJson writes with its keys in ordinal order, at
	/// every depth, so the same data always gives the same text. Arrays keep their order.
	/// </summary>
	public class SortedJsonData<T> : SortedDictionary<string, object> where T : IJsonWrapper
	{
		/// <summary>
		/// The data must be a JSON object.
		/// </summary>
		public SortedJsonData (T data) : base (StringComparer.Ordinal)
		{
			foreach (DictionaryEntry entry in (IDictionary) data) {
				this [(string) entry.Key] = Sorted (entry.Value as IJsonWrapper);
			}
		}

		private static object Sorted (IJsonWrapper value)
		{
			if (value == null)
				return null;
			if (value.IsObject)
				return new SortedJsonData<IJsonWrapper> (value);
			if (value.IsArray) {
				List<object> items = new List<object> ();
				foreach (object item in (IList) value) {
					items.Add (Sorted (item as IJsonWrapper));
				}
				return items;
			}
			if (value.IsString)
				return value.GetString ();
			if (value.IsInt)
				return value.GetInt ();
			if (value.IsLong)
				return value.GetLong ();
			if (value.IsDouble)
				return value.GetDouble ();
			if (value.IsBoolean)
				return value.GetBoolean ();
			return null;
		}
	}
}

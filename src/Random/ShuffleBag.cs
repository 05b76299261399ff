using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using BRIREVAN.Tokens;

namespace BRIREVAN.Random
{
	/// <summary>
	/// Shuffle bag.
	/// </summary>
	public class ShuffleBag : IJsonSerializable, IResetable, IShuffleBag
	{
		public ShuffleBag(IRandom prng, string metadata=null)
		{
			this.prng = prng;

			// deserialize if possible
			if (metadata != null)
			{
				Deserialize(metadata);
			}
		}
	
		/// <summary>
		/// Gets or sets the indentifier.
		/// </summary>
		/// <value>The indentifier.</value>
		public string Id { get; set; }

		/// <summary>
		/// The PRNG.
		/// </summary>
		public IRandom prng;
		
		/// <summary>
		/// The mode if contents runs dry
		/// </summary>
		public ShuffleBagMode mode = ShuffleBagMode.AutoRefill;

		/// <summary>
		/// The contents.
		/// </summary>
		public List<TokenSerializer> contents = new List<TokenSerializer>();

		/// <summary>
		/// The full bag including duplicates up to count
		/// and any tokens added since initialization.
		/// </summary>
		public List<TokenSerializer> fullBag = new List<TokenSerializer>();

		/// <summary>
		/// The start bag.
		/// </summary>
		public List<TokenSerializer> startBag = new List<TokenSerializer>();

		/// <summary>
		/// Tokens held back until a SequenceThenAuto bag first runs dry. They then become fullBag.
		/// </summary>
		public List<TokenSerializer> reserveBag = new List<TokenSerializer>();

		/// <summary>
		/// Add the specified tokenSerializer and count.
		/// </summary>
		/// <param name="tokenSerializer">Token.</param>
		/// <param name="count">Count.</param>
		public void Add(TokenSerializer tokenSerializer, int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				fullBag.Add(tokenSerializer);
				startBag.Add(tokenSerializer);
				contents.Add(tokenSerializer);
			}
		}

		/// <summary>
		/// Add token to a reserve bag - NOTE see ShuffleBagMode.SequenceThenAuto,
		/// these tokens are added to the fullBag when we switch to ShuffleBagMode.AutoRefill.
		/// </summary>
		/// <param name="tokenSerializer">Token.</param>
		/// <param name="count">Count.</param>
		public void AddReserve(TokenSerializer tokenSerializer, int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				reserveBag.Add(tokenSerializer);
			}
		}

		/// <summary>
		/// Shuffle bag mechanics:
		/// 
		/// Standalone:
		/// Next simply returns a token from contents starting from the end until contents is exhausted.
		/// Call Refill to refill contents to fullBag and start over.
		/// </summary>
		public TokenSerializer Next()
		{
			// Returns null when the bag was never filled, or when contents runs dry in any mode
			// other than the refilling ones.
			TokenSerializer tokenSerializer = null;

			// safety check for NullReference exception, empty bag ...
			if (fullBag.Count == 0)
			{
				return null;
			}

			// contents empty?
			if (contents.Count == 0)
			{

				// SequenceRepeat refills from fullBag too, and since it returns above with a front
				// removal it cycles the same order each round.
				if (mode == ShuffleBagMode.AutoRefill || mode == ShuffleBagMode.SequenceRepeat)
				{
					// pull more (including any tokens added previously)
					Refill();
				}
				// sequence first, then auto
				else if (mode == ShuffleBagMode.SequenceThenAuto)
				{
					// normal bag
					if (reserveBag != null)
					{
						// contents must be rebuilt from the reserve before fullBag is overwritten,
						// and mode is flipped after, so later refills use the reserve instead of
						// the start tokens. An empty reserve leaves fullBag empty, and every later
						// Next then returns null.
						Refill(reserveBag);

						// replace full bag with reserve bag
						fullBag.Clear();
						for (int i = 0; i < reserveBag.Count(); i++)
						{
							fullBag.Add(reserveBag[i]);
						}

						// switch mode to prevent refilling start bag
						mode = ShuffleBagMode.AutoRefill;
					}
					else
					{
						Log.Warning(string.Format("ShuffleBag.Next looks like someone forgot to fill the reserve bag."));
						Refill();
					}
				}
				// done or mis-configured
				else
				{
					return null;
				}
			}

			// sequential draw
			if (mode == ShuffleBagMode.SequenceThenAuto || mode == ShuffleBagMode.SequenceRepeat)
			{
				// Sequence modes draw strictly front to back in insertion order, so the prng is
				// never consulted for them.
				tokenSerializer = contents.First();
				contents.Remove(contents.First());
				return tokenSerializer;
			}

			// random draw
			int drawIndex = (int)prng.Random(0, contents.Count-1);
			tokenSerializer = contents[drawIndex];

			// don't repeat tokens
			if (mode != ShuffleBagMode.SequenceRepeat)
			{
				contents.RemoveAt(drawIndex);
			}

			return tokenSerializer;
		}
		
		/// <summary>
		/// Clear the whole bag.
		/// </summary>
		public void Clear()
		{
			startBag.Clear();
			fullBag.Clear();
			reserveBag.Clear();
			contents.Clear();
		}

		/// <summary>
		/// Reset this instance starting from the initialization baseline.
		/// </summary>
		public void Reset()
		{
			// Contents are rebuilt from startBag only. Mode, fullBag and reserveBag keep their
			// current state, so a SequenceThenAuto bag that already switched stays in AutoRefill.
			Refill(startBag);
		}

		/// <summary>
		/// Refill the starting tokens (with optional list).
		/// </summary>
		/// <param name="items">Optional list of items to refill.</param>
		public void Refill(List<TokenSerializer> items = null)
		{
			// full bag
			if (items == null)
			{
				// The list is copied so that draws removing from contents never shrink fullBag.
				contents = fullBag.ToList();
				return;
			}

			// or just some of them
			contents = items.ToList();
		}

		/// <summary>
		/// Writes the Json
		/// </summary>
		/// <returns>The json writer.</returns>
		/// <param name="writer">Writer.</param>
		public LitJson.JsonWriter Writer(LitJson.JsonWriter writer)
		{
			if (!string.IsNullOrEmpty(Id))
			{
				writer.WritePropertyName("id");
				writer.Write(Id);
			}

			// try to consolidate contents
			List<TokenSerializer> combined = new List<TokenSerializer>();
			List<int> counts = new List<int>();
			int i = 0;
			// This merges only adjacent runs of the same instance (reference equality), so the
			// order [A,A,B,A] is written as A×2, B×1, A×1. It also overwrites Count on the shared
			// token objects.
			while (i < contents.Count)
			{
				TokenSerializer token = contents[i];
				int count = 1;
				for (int j = i + 1; j < contents.Count; j++)
				{
					TokenSerializer next = contents[j];
					if (next == token)
					{
						count++;
					}
					else
					{
						break;
					}
				}
				counts.Add(count);
				combined.Add(token);
				i = i + count;
			}
			
			writer.WritePropertyName("contents");
			writer.WriteArrayStart();
			
			for (int k = 0; k < combined.Count; k++)
			{
				var s = combined[k];
				s.Count = counts[k];
				writer.WriteObjectStart();
				writer = s.Writer(writer);
				writer.WriteObjectEnd();
			}
			
			writer.WriteArrayEnd();
			return writer;
		}

		/// <summary>
		/// Serialize the object into JSON
		/// </summary>
		/// <returns>A JSON string.</returns>
		/// <param name="prettyPrint">If set to <c>true</c> pretty print.</param>
		public string Serialize(bool prettyPrint = true)
		{
			Log.Debug(string.Format("ShuffleBag.Serialize()"));
			JsonWriter writer = new JsonWriter();
			writer.PrettyPrint = prettyPrint;
			
			writer.WriteObjectStart();
			
			writer = Writer(writer);
			
			writer.WriteObjectEnd();
			
			return writer.ToString();
		}

		/// <summary>
		/// Deserialize the specified json.
		/// </summary>
		/// <param name="json">JSON string.</param>
		public bool Deserialize(string json)
		{
			Log.Debug(string.Format("ShuffleBag.Deserialize()"));
			
			// return value
			bool result = false;
			
			// keep track if we're init'ing (i.e. this happens after add lets say)
			bool refill = startBag.Count <= 0 ? true : false;
			
			try
			{
				JsonData jsonData = JsonMapper.ToObject(json);

				// optional id
				if (jsonData.Keys.Contains("id") &&
				    jsonData["id"] != null)
				{
					Id = (string)jsonData["id"];
				}

				// optional shuffle bagg mode
				if (jsonData.Keys.Contains("mode") &&
				    jsonData["mode"] != null)
				{
					// The mode is stored as its enum name and parsed case-insensitively. An
					// unknown name throws, and the catch turns that into a false return.
					mode = (ShuffleBagMode)Enum.Parse(typeof(ShuffleBagMode), (string)jsonData["mode"], true);
				}

				contents.Clear();

				// "contents" is required. If it is missing, the lookup throws, and Deserialize
				// returns false after Id and mode may already have changed.
				JsonData c = jsonData["contents"];
				for (int i = 0; i < c.Count; i++)
				{
					TokenSerializer ts = new TokenSerializer(JsonMapper.ToJson(c[i]));
					// A Count of zero or less is logged and adds no copies, and the loop below
					// then skips it.
					if (ts.Count < 1)
					{
						Log.Warning(string.Format("ShuffleBag.Deserialize() bad serializer Count value = {0}", ts.Count));
					}

					// for all the copies of this token serializer
					for (int j = 1; j <= ts.Count; j++)
					{
						// Each copy is a separate instance with Count 1, so later consolidation in
						// Writer sees distinct objects and does not merge them.
						TokenSerializer tsx = new TokenSerializer(JsonMapper.ToJson(c[i]));
						tsx.Count = 1;
						contents.Add(tsx);
						if (refill)
						{
							startBag.Add(tsx);
							fullBag.Add(tsx);
						}
					}

				}
				
				result = true;
			}
			catch (Exception e)
			{
				Log.Error(string.Format("ShuffleBag.Deserialize() failed with {0}", e.ToString()));
				result = false;
			}
			
			return result;
		}

		/// <summary>
		/// Debug information.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, contents.Count {1}, startBag.Count {2}, fullBag.Count {3}, mode {4} prng.Seed() {5}", base.ToString(), contents.Count, startBag.Count, fullBag.Count, mode, prng);
		}

	}
}

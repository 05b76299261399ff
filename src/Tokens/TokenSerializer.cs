/*
 * Turns a token's kind, flavor, number, charge, power, owner and count into a JSON object and
 * parses them back, using LitJson. The Initialize overloads set defaults or copy fields, Writer
 * emits only the fields that differ from those defaults, and Serialize wraps them in an object.
 * Deserialize resets to defaults first, so absent keys stay at their defaults. Equality and
 * hashing compare the compact JSON, so Coordinate takes no part in them.
 */
using System;
using LitJson;

namespace BRIREVAN.Tokens {
	public class TokenSerializer : IJsonSerializable {
		/// <summary>
		/// One writer per instance, reused: Serialize resets it on each call instead of allocating
		/// a new one.
		/// </summary>
		private LitJson.JsonWriter writer;

		public TokenSerializer() {
			writer = new LitJson.JsonWriter();
			Initialize();
		}
		public TokenSerializer(Token token) {
			writer = new LitJson.JsonWriter();
			Initialize(token);
		}
		public TokenSerializer(TokenSerializer tokenSerializer) {
			writer = new LitJson.JsonWriter();
			Initialize(tokenSerializer);
		}
		/// <summary>
		/// Deserialize catches and logs its own errors, so bad JSON yields a default-valued
		/// instance rather than a thrown exception.
		/// </summary>
		public TokenSerializer(string json) {
			writer = new LitJson.JsonWriter();
			Deserialize(json);
		}

		public TokenKind Kind { get; set; }
		public TokenFlavor Flavor { get; set; }
		public Int32 Number { get; set; }
		public TokenCharge Charge { get; set; }
		public Int32 Power { get; set; }
		public String Owner { get; set; }
		public Int32 Count { get; set; }

		public Coordinate Coordinate { get; set; }

		/// <summary>
		/// For example, Kind A, Flavor B and Number 3 give "AB3".
		/// </summary>
		public String Name {
			get {
				return String.Format("{0}{1}{2}", Kind, Flavor, Number);
			}
		}

		public void Initialize() {
			Kind = TokenKind.None;
			Flavor = TokenFlavor.None;
			Number = 0;
			Charge = TokenCharge.None;
			Power = 0;
			Owner = null;
			// Count defaults to 1, which is why Writer leaves out "count" when it equals 1.
			Count = 1;
		}

		/// <summary>
		/// Count is set to 1 rather than copied from the token; no overload sets Coordinate.
		/// </summary>
		public void Initialize(Token token) {
			Kind = token.Kind;
			Flavor = token.Flavor;
			Number = token.Number;
			Charge = token.Charge;
			Power = token.Power;
			Owner = token.Owner;
			Count = 1;
		}

		public void Initialize(TokenSerializer tokenSerializer) {
			Kind = tokenSerializer.Kind;
			Flavor = tokenSerializer.Flavor;
			Number = tokenSerializer.Number;
			Charge = tokenSerializer.Charge;
			Power = tokenSerializer.Power;
			Owner = tokenSerializer.Owner;
			Count = tokenSerializer.Count;
		}

		/// <summary>
		/// Writes property pairs only, so the caller must already have opened an object; Kind None,
		/// Number 0, an empty Owner and Count 1 are all skipped.
		/// </summary>
		public LitJson.JsonWriter Writer(LitJson.JsonWriter writer) {
			if (Kind != TokenKind.None) {
				writer.WritePropertyName("kind");
				writer.Write(Enum.GetName(typeof(TokenKind), Kind));
			}
			if (Flavor != TokenFlavor.None) {
				writer.WritePropertyName("flavor");
				writer.Write(Enum.GetName(typeof(TokenFlavor), Flavor));
			}
			if (Number != 0) {
				writer.WritePropertyName("number");
				writer.Write((long)Number);
			}
			if (Charge != TokenCharge.None) {
				writer.WritePropertyName("charge");
				writer.Write(Enum.GetName(typeof(TokenCharge), Charge));
			}
			if ( Power != 0 ) {
				writer.WritePropertyName("power");
				writer.Write((long)Power);
			}
			if (!String.IsNullOrEmpty(Owner)) {
				writer.WritePropertyName("owner");
				writer.Write(Owner);
			}
			if (Count != 1) {
				writer.WritePropertyName("count");
				writer.Write((long)Count);
			}
			return writer;
		}

		/// <summary>
		/// With all default values the compact output is just "{}".
		/// </summary>
		public String Serialize(bool prettyPrint = true) {
			writer.Reset();
			writer.PrettyPrint = prettyPrint;
			writer.WriteObjectStart();
			writer = Writer(writer);
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public virtual bool Deserialize(String json) {
			bool ret = false;

			try {
				// Resetting first means keys missing from the JSON keep default values rather than
				// stale ones.
				Initialize();

				JsonData data = LitJson.JsonMapper.ToObject(json);

				try {
					if (data.Keys.Contains("kind")) Kind = (TokenKind)Enum.Parse(typeof(TokenKind), (String)data["kind"], true);
					if (data.Keys.Contains("flavor")) Flavor = (TokenFlavor)Enum.Parse(typeof(TokenFlavor), (String)data["flavor"], true);
					if (data.Keys.Contains("number")) Number = (Int32)data["number"];
					if (data.Keys.Contains("charge")) Charge = (TokenCharge)Enum.Parse(typeof(TokenCharge), (String)data["charge"], true);
					if (data.Keys.Contains("power")) Power = (Int32)data["power"];
					if (data.Keys.Contains("owner")) Owner = (String)data["owner"];
					if (data.Keys.Contains("count")) Count = (Int32)data["count"];
				} catch {
					Initialize();
					throw;
				}

				ret = true;
			} catch (Exception e) {
				Log.Error(String.Format("TokenSerializer.Deserialize() failed with {0}", e.ToString()));
				ret = false;
			}

			return ret;
		}

		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			TokenSerializer ts = obj as TokenSerializer;
			if ((object)ts == null) {
				return false;
			}
			// Two instances that differ only in Coordinate compare equal, because Serialize never
			// writes it.
			return this.Serialize(false) == ts.Serialize(false);
		}

		public bool Equals(TokenSerializer t) {
			if ((object)t == null) {
				return false;
			}
			return this.Serialize(false) == t.Serialize(false);
		}

		/// <summary>
		/// Hashing the same compact JSON that Equals compares keeps equal instances on equal hash
		/// codes.
		/// </summary>
		public override int GetHashCode() {
			return this.Serialize(false).GetHashCode();
		}

		public override string ToString() {
			return String.Format("Kind={0}, Flavor={1}, Number={2}, Owner={3}, Coordinate={4}", Kind, Flavor, Number, Owner, Coordinate);
		}

		public static bool operator ==(TokenSerializer a, TokenSerializer b) {
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b)) {
				return true;
			}
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null)) {
				return false;
			}
			return a.Serialize(false) == b.Serialize(false);
		}

		public static bool operator !=(TokenSerializer a, TokenSerializer b) {
			return !(a == b);
		}
	}
}

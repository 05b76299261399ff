using System;
using LitJson;

namespace BRIREVAN.Random
{
	/// <summary>
	/// Spawn point.
	/// </summary>
	public class SpawnPoint : IJsonSerializable, IResetable, ISpawnPoint
	{
		public SpawnPoint()
		{
		}

		public SpawnPoint(string id)
		{
			Id = id;
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get; set; }
		/// <summary>
		/// Gets or sets the shuffle bag.
		/// </summary>
		/// <value>The shuffle bag.</value>
		public ShuffleBag ShuffleBag { get; set; }

		// keep track of shuffle bag id, i.e. when deserialize()
		// then when done it is resolved to the actual shuffle bag
		private string shuffleBagId;
		/// <summary>
		/// Gets or sets the shuffle bag identifier.
		/// </summary>
		/// <value>The shuffle bag identifier.</value>
		public string ShuffleBagId
		{
			// A resolved bag with a non-empty Id wins over the stored id. A mismatch is only
			// logged, and the stored id is still returned while no bag is attached.
			get
			{
				// don't just assume shuffle bag is resolved
				// and by-pass a mismatched shuffleBagId
				if (this.ShuffleBag != null &&
				    !string.IsNullOrEmpty(this.ShuffleBag.Id))
				{
					if (!string.IsNullOrEmpty(shuffleBagId) &&
					    this.ShuffleBag.Id != shuffleBagId )
					{
						Log.Error(string.Format("SpawnPoint.ShuffleBagId() ignoring non-null and mismatched shuffleBagId"));
					}
					// is what it is
					return this.ShuffleBag.Id;
				}
				return shuffleBagId;
			}
			set
			{
				shuffleBagId = value;
			}
		}

		/// <summary>
		/// Safely reset the spawn point.
		/// </summary>
		public void Reset()
		{
			// Spawn points without an attached bag are left untouched rather than failing.
			if (this.ShuffleBag != null)
			{
				this.ShuffleBag.Reset();
			}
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

			// The bag's own id is preferred when a bag is attached, so the saved value can differ
			// from what was deserialized.
			if (!string.IsNullOrEmpty(ShuffleBagId))
			{
				writer.WritePropertyName("shuffleBagId");
				writer.Write(ShuffleBagId);
			}
			
			return writer;
		}

		/// <summary>
		/// Serialize the object into JSON
		/// </summary>
		/// <returns>A JSON string.</returns>
		/// <param name="prettyPrint">If set to <c>true</c> pretty print.</param>
		public string Serialize(bool prettyPrint = true)
		{
			Log.Debug(string.Format("SpawnPoint.Serialize()"));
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
			Log.Debug(string.Format("SpawnPoint.Deserialize()"));
			
			// return value
			bool result = false;
			
			try
			{
				JsonData jsonData = JsonMapper.ToObject(json);
				
				// optional id
				if (jsonData.Keys.Contains("id") &&
				    jsonData["id"] != null)
				{
					Id = (string)jsonData["id"];
				}

				if (jsonData.Keys.Contains("shuffleBagId") &&
				    jsonData["shuffleBagId"] != null)
				{
					// Only the id is restored here. The ShuffleBag reference stays unchanged until
					// it is resolved elsewhere.
					ShuffleBagId = (string)jsonData["shuffleBagId"];
				}

				result = true;
			}
			catch (Exception e)
			{
				Log.Error(string.Format("SpawnPoint.Deserialize() failed with {0}", e.ToString()));
				result = false;
			}
			
			return result;
		}

		/// <summary>
		/// Debug information.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}", base.ToString(), Id, ShuffleBag);
		}
		
	}
}

/*
 * Describes one level and converts it to and from JSON with LitJson. Initialize sets every
 * default, including a freshly generated Id, and both constructors end up there; the JSON
 * constructor reaches it through Deserialize, which resets first and then overrides only the keys
 * present. Writer emits only properties that differ from those defaults and nests shuffle bags and
 * spawn points through their own Writer methods, while Serialize wraps that output in the
 * enclosing object. Deserialize reports failure through its return value instead of throwing, and
 * leaves the instance at its defaults.
 */
using LitJson;
using BRIREVAN.Random;
using System;
using System.Collections.Generic;


namespace BRIREVAN.Levels
{
	/// <summary>
	/// Holds data describing a level.
	/// </summary>
    public class LevelMetadata : IJsonSerializable
    {
		/// <summary>
		/// Constructor.
		/// </summary>
        public LevelMetadata()
        {
            // Leaves every property at its default, with a new unique Id.
            Initialize();
        }

		/// <summary>
		/// Constructor that loads from json string.
		/// </summary>
		/// <param name="json"></param>
        public LevelMetadata(string json)
        {
            // The Boolean result is discarded, so malformed JSON yields an instance at its
            // defaults instead of an exception.
            Deserialize(json);
        }

        //
        // Properties
        //

		/// <summary>
		/// Level id.
		/// </summary>
        public string Id
        {
            // Generated by Initialize and replaced by the "id" key when present. It also keys the
            // cached icon in LevelIcon.
            get; set;
        }

        /// <summary>
        /// Level kind.
        /// </summary>
        public LevelKind Kind
        {
            // Campaign is the default and is never written out, so a missing "kind" key reads back
            // as Campaign.
            get; set;
        }

        /// <summary>
        /// Level number.
        /// </summary>
        public int Number
        {
            // Zero counts as unset and is omitted when writing.
            get; set;
        }

        /// <summary>
        /// Name of the level instance.
        /// </summary>
        public string ClassName
        {
            get; set;
        }

        /// <summary>
        /// Path to the level asset.
        /// </summary>
        public string Path
        {
            get; set;
        }

		/// <summary>
		/// Path to layout asset.
		/// </summary>
		public string Layout
		{
			// LevelIcon falls back to this resource name when the icon yields no JSON; it must
			// contain a "tokens" object for any cells to be drawn.
			get; set;
		}

		/// <summary>
		/// Path to icon asset.
		/// </summary>
		public string Icon
		{
			// LevelIcon tries this first as a file path on disk, then as a resource name under the
			// campaign folder.
			get; set;
		}

        /// <summary>
        /// Recording name.
        /// </summary>
        public string Recording
        {
            get; set;
        }

        /// <summary>
        /// Caption used in user interface.
        /// </summary>
        public string Caption
        {
            get; set;
        }

		/// <summary>
		/// String input seed.
		/// </summary>
		public string Seed
		{
			// Empty by default, and omitted from JSON when empty.
			get; set;
		}

		/// <summary>
		/// Design score.
		/// </summary>
		public int DesignScore
		{
			// Shown in captions divided by 1000 with a "k" suffix when greater than zero.
			get; set;
		}

		/// <summary>
		/// Level difficulty.
		/// </summary>
		public LevelDifficulty LevelDifficulty
		{
			get; set;
		}

		/// <summary>
		/// Leaderboard identifier.
		/// </summary>
		public string LeaderboardId
		{
			get; set;
		}

		/// <summary>
		/// Template for the level's shuffle bag.
		/// </summary>
		public ShuffleBag ShuffleBag
		{
			// A single bag, written as a nested object under "shuffleBag".
			get; set;
		}

        /// <summary>
        /// List of shuffle bags.
        /// </summary>
        public List<ShuffleBag> ShuffleBags
		{
			// Bags are matched by their Id when read. A null list is omitted from JSON, while an
			// empty list is written as [].
			get; set;
		}

		/// <summary>
		/// Spawn points.
		/// </summary>
		public List<ISpawnPoint> SpawnPoints
		{
			// Writer iterates this list as SpawnPoint, so every element must be a SpawnPoint
			// instance; Deserialize only adds SpawnPoint objects.
			get; set;
		}

        //
        // Methods
        //

        /// <summary>
        /// Initialize the instance.
        /// </summary>
        public virtual void Initialize()
        {
            // Every call, including the reset inside Deserialize, generates a new id, so JSON
            // without "id" gives a different Id each time it is read.
            Id = LUID.Generate();
            Kind = LevelKind.Campaign;
            Number = 0;
            ClassName = String.Empty;
            // Path, Icon and Recording default to null while the other strings default to empty;
            // Writer treats both alike because it tests with IsNullOrEmpty.
            Path = null;
            Icon = null;
            Recording = null;
            Layout = String.Empty;
            Caption = String.Empty;
            Seed = String.Empty;
            DesignScore = 0;
            LevelDifficulty = LevelDifficulty.None;
            ShuffleBag = null;
            ShuffleBags = null;
            SpawnPoints = null;
        }

        /// <summary>
        /// Serializes the level properties into JSON.
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public JsonWriter Writer(JsonWriter writer)
        {
            // only write out non-default properties to save space in the db
            if (!String.IsNullOrEmpty(Id))
            {
                writer.WritePropertyName("id");
                writer.Write(Id);
            }

            // Omitted when Campaign; on reading, Initialize restores that value.
            if (Kind != LevelKind.Campaign)
            {
                writer.WritePropertyName("kind");
                // Written as the enum member name, which Deserialize parses ignoring case.
                writer.Write(Enum.GetName(typeof(LevelKind), Kind));
            }

            if (Number != 0)
            {
                writer.WritePropertyName("number");
                writer.Write(Number);
            }

            if (!String.IsNullOrEmpty(ClassName))
            {
                writer.WritePropertyName("className");
                writer.Write(ClassName);
            }

            if (!String.IsNullOrEmpty(Path))
            {
                writer.WritePropertyName("path");
                writer.Write(Path);
            }

            if (!String.IsNullOrEmpty(Layout))
            {
                writer.WritePropertyName("layout");
                writer.Write(Layout);
            }

            if (!String.IsNullOrEmpty(Recording))
            {
                writer.WritePropertyName("recording");
                writer.Write(Recording);
            }

            if (!String.IsNullOrEmpty(Icon))
            {
                writer.WritePropertyName("icon");
                writer.Write(Icon);
            }

            if (!String.IsNullOrEmpty(Caption))
            {
                writer.WritePropertyName("caption");
                writer.Write(Caption);
            }

            if (!String.IsNullOrEmpty(Seed))
            {
                writer.WritePropertyName("seed");
                writer.Write(Seed);
            }

            if (DesignScore != 0)
            {
                writer.WritePropertyName("designScore");
                writer.Write(DesignScore);
            }

            if (LevelDifficulty != LevelDifficulty.None)
            {
                writer.WritePropertyName("levelDifficulty");
                writer.Write(Enum.GetName(typeof(LevelDifficulty), LevelDifficulty));
            }

            if (!String.IsNullOrEmpty(LeaderboardId))
            {
                writer.WritePropertyName("leaderboardId");
                writer.Write(LeaderboardId);
            }

            // This method opens and closes the nested object, so ShuffleBag.Writer is called with
            // the writer already positioned inside it; each list element below follows the same
            // pattern.
            if (ShuffleBag != null)
            {
                writer.WritePropertyName("shuffleBag");
                writer.WriteObjectStart();
                writer = ShuffleBag.Writer(writer);
                writer.WriteObjectEnd();
            }

            // A non-null list is always written, even as []. Reading an empty array back leaves
            // ShuffleBags null, because the list is only created inside the loop.
            if (ShuffleBags != null)
            {
                writer.WritePropertyName("shuffleBags");
                writer.WriteArrayStart();
                foreach (var value in ShuffleBags)
                {
                    writer.WriteObjectStart();
                    writer = value.Writer(writer);
                    writer.WriteObjectEnd();
                }

                writer.WriteArrayEnd();
            }

            if (SpawnPoints != null)
            {
                writer.WritePropertyName("spawnPoints");
                writer.WriteArrayStart();
                // The foreach casts each ISpawnPoint to SpawnPoint and throws InvalidCastException
                // for any other implementation.
                foreach (SpawnPoint value in SpawnPoints)
                {
                    writer.WriteObjectStart();
                    writer = value.Writer(writer);
                    writer.WriteObjectEnd();
                }

                writer.WriteArrayEnd();
            }

            // Returns the writer most recently returned by the nested Writer calls, so callers can
            // keep using it.
            return writer;
        }

        /// <summary>
        /// Serializes the instance to JSON.
        /// </summary>
        /// <returns>JSON serialized instance.</returns>
        public String Serialize(bool prettyPrint = true)
        {
            Log.Verbose($"LevelMetadata.Serialize(prettyPrint: {prettyPrint})");

            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = prettyPrint;
            // Writer writes bare properties, so the outer object start and end are added here; the
            // order start, Writer, end is needed for valid JSON.
            writer.WriteObjectStart();
            writer = Writer(writer);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// Deserializes the instance from the partial JSON supplied, resetting to defaults if the deserialization fails.
        /// </summary>
        /// <param name="json">JSON to be deserialized.</param>
        public virtual Boolean Deserialize(String json)
        {
            Log.Verbose($"LevelMetadata.Deserialize({json})");

            // Stays false unless every step, including the nested bag and spawn point parsing,
            // completes.
            bool result = false;

            try
            {
                // start from scratch
                Initialize();

                // Invalid JSON throws here, after the reset, so the outer catch returns false with
                // the defaults in place.
                JsonData data = JsonMapper.ToObject(json);

                try
                {
                    // Each key is optional; a missing key keeps the value that Initialize set.
                    if (data.Keys.Contains("id"))
                    {
                        // Explicit LitJson casts throw when the value has a different JSON type,
                        // which sends control to the inner catch.
                        Id = (String)data["id"];
                    }

                    if (data.Keys.Contains("kind"))
                    {
                        // Parsed ignoring case, so "tutorial" and "Tutorial" both work; an unknown
                        // name throws and fails the whole call.
                        Kind = (LevelKind)Enum.Parse(typeof(LevelKind), (string)data["kind"], true);
                    }

                    if (data.Keys.Contains("number"))
                    {
                        Number = (Int32)data["number"];
                    }

                    if (data.Keys.Contains("className"))
                    {
                        ClassName = (String)data["className"];
                    }

                    if (data.Keys.Contains("path"))
                    {
                        Path = (String)data["path"];
                    }

                    if (data.Keys.Contains("recording"))
                    {
                        Recording = (String)data["recording"];
                    }

                    if (data.Keys.Contains("layout"))
                    {
                        Layout = (String)data["layout"];
                    }

                    if (data.Keys.Contains("icon"))
                    {
                        Icon = (String)data["icon"];
                    }

                    if (data.Keys.Contains("caption"))
                    {
                        Caption = (String)data["caption"];
                    }

                    if (data.Keys.Contains("seed"))
                    {
                        Seed = (String)data["seed"];
                    }

                    if (data.Keys.Contains("designScore"))
                    {
                        DesignScore = (Int32)data["designScore"];
                    }

                    if (data.Keys.Contains("levelDifficulty"))
                    {
                        LevelDifficulty = (LevelDifficulty)Enum.Parse(typeof(LevelDifficulty), (string)data["levelDifficulty"], true);
                    }

                    if (data.Keys.Contains("leaderboardId"))
                    {
                        LeaderboardId = (String)data["leaderboardId"];
                    }

                    // reading shuffle bag for eternal levels
                    if (data.Keys.Contains("shuffleBag") && data["shuffleBag"] != null)
                    {
                        // The base Initialize has just set ShuffleBag to null, so normally a fresh
                        // empty bag is created and the JSON is merged into it. An existing bag is
                        // only logged and then updated by the same merge.
                        if (ShuffleBag == null)
                        {
                            // initialize without json data
                            ShuffleBag = new ShuffleBag(null, null);
                        }
                        else
                        {
                            Log.Error($"LevelMetadata.Deserialize() an unexpected ShuffleBag reference found");
                        }

                        // merge json data
                        ShuffleBag.Deserialize(data["shuffleBag"].ToJson());
                    }

                    // reading multiple shufflebags
                    if (data.Keys.Contains("shuffleBags") && data["shuffleBags"] != null)
                    {
                        JsonData jsonData = data["shuffleBags"];

                        // Each array element must be an object with a non-empty "id"; one missing
                        // id aborts the whole deserialization.
                        for (int i = 0; i < jsonData.Count; i++)
                        {
                            Log.Debug($"LevelMetadata.Deserialize() deserializing bag {i}");

                            string bagId = (String)jsonData[i]["id"];

                            if (String.IsNullOrEmpty(bagId))
                            {
                                Log.Error($"LevelMetadata.Deserialize() unable to find serialized bag id for index {i}");

                                throw new InvalidOperationException("unable to find serialized bag id");
                            }

                            // Created lazily, so an empty "shuffleBags" array leaves the property
                            // null.
                            if (ShuffleBags == null)
                            {
                                ShuffleBags = new List<ShuffleBag>();
                            }

                            // query instances for an item with the matching id
                            ShuffleBag shuffleBag = ShuffleBags.Find(s => (s.Id == bagId));

                            // The element's own JSON text is handed to the bag, which parses it
                            // separately.
                            string bagJson = jsonData[i].ToJson();

                            // no instance found
                            if (shuffleBag == null)
                            {
                                // create a new item with deserialized data
                                shuffleBag = new ShuffleBag(null, bagJson);

                                // add to the list
                                ShuffleBags.Add(shuffleBag);
                            }
                            else
                            {
                                // Reached when two elements share an id: the later one is
                                // deserialized into the bag already added instead of creating a
                                // second entry.
                                Log.Error($"LevelMetadata.Deserialize() an unexpected ShuffleBag item reference found");

                                // update with the serialized data
                                shuffleBag.Deserialize(bagJson);
                            }
                        }
                    }

                    // reading spawn points
                    if (data.Keys.Contains("spawnPoints") && data["spawnPoints"] != null)
                    {

                        // Replaces any existing list. Unlike bags, points are not matched by id,
                        // and an empty array yields an empty list.
                        SpawnPoints = new List<ISpawnPoint>();

                        JsonData jsonData = data["spawnPoints"];

                        for (int i = 0; i < jsonData.Count; i++)
                        {
							Log.Debug($"LevelMetadata.Deserialize() deserializing spawnPoints {i}");

							string pointJson = jsonData[i].ToJson();

							SpawnPoint spawnPoint = new SpawnPoint();
							spawnPoint.Deserialize(pointJson);

							SpawnPoints.Add(spawnPoint);
                        }
                    }
            }
            catch
                {
                    // deserialization failed -- reset props
                    Initialize();

                    // rethrow exception
                    throw;
                }

                // Only reached when the inner block finished without throwing.
                result = true;

            }
            catch (Exception e)
            {
                // Inner failures have already reset the properties and been rethrown; here they
                // become a logged false result instead of an exception.
                Log.Error($"LevelMetadata.Deserialize() failed with {e.ToString()}");

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Formats the properties as a readable string.
        /// </summary>
        /// <returns>Properties as a printable format.</returns>
        public override String ToString()
        {
            // LeaderboardId, the shuffle bags and the spawn points are not included.
            return $"Id {Id}, Number {Number}, Classname {ClassName}, Kind {Kind}, Caption {Caption}, Layout {Layout}, Icon {Icon}, Seed {Seed}, DesignScore {DesignScore}, LevelDifficulty {LevelDifficulty}";
        }
    }
}

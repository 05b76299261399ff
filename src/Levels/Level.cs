using System.Linq;

namespace BRIREVAN.Levels {
	/// <summary>
	/// An IJsonSerializable ILevel definition. 
	/// </summary>
	public class Level : IJsonSerializable, IResetable, ILevel
	{
		/// <summary>
		/// The 'id' field of this level definition.
		/// </summary>
		protected string id;

		/// <summary>
		/// Sets no Id, kind or shuffle bags, so Validate will report every spawn point as missing a
		/// shuffle bag.
		/// </summary>
		public Level(int number)
		{
			Log.Warning(string.Format("Level(number: {0}) This contructor is DEPRECATED", number));
			// The field is assigned directly because the Number setter only logs an error.
			this.number = number;
			this.Initialize();
			this.Layout			= string.Empty;
			// An empty seed cannot parse, so SetSeed replaces it with a seed from Seeds.
			this.Seed			= string.Empty;
			this.Caption		= string.Empty;
			this.DesignScore	= 0;
			this.Build();
			this.Reset();
			this.Validate();
		}

		public Level(LevelMetadata metadata)
		{
			Log.Debug(string.Format("Level(metadata: {0})", metadata));
			this.Initialize();
			this.number				= metadata.Number;
			this.Id					= metadata.Id;
			this.Kind				= metadata.Kind;
			this.LevelDifficulty	= metadata.LevelDifficulty;
			this.Layout				= metadata.Layout;
			this.Seed				= metadata.Seed;
			this.Caption			= metadata.Caption;
			this.DesignScore		= metadata.DesignScore;
			this.LeaderboardId		= metadata.LeaderboardId;
			this.ShuffleBag			= metadata.ShuffleBag;
			// The main bag must share the level Prng, or Validate reports a mismatch. Spawn points
			// are only created and wired here when metadata has none; otherwise the loop below
			// wires them.
			if (this.ShuffleBag != null)
			{
				this.ShuffleBag.prng = this.Prng;
				if (metadata.SpawnPoints == null)
				{
					this.CreateSpawnPoints();
					foreach (BRIREVAN.Random.ISpawnPoint sp in this.SpawnPoints) {
						sp.ShuffleBag = this.ShuffleBag;
					}
				}
			}
			// Every bag in the list is given the level Prng so all draws come from one seeded
			// sequence.
			this.ShuffleBags = metadata.ShuffleBags;
			if (this.ShuffleBags != null)
			{
				foreach (BRIREVAN.Random.ShuffleBag s in this.ShuffleBags) {
					s.prng = this.Prng;
				}
			}
			if (metadata.SpawnPoints != null)
			{
				this.SpawnPoints = metadata.SpawnPoints;
				foreach (BRIREVAN.Random.SpawnPoint spawnPoint in this.SpawnPoints) {
					// The single ShuffleBag wins over any per-point ShuffleBagId; the id is
					// ignored and an error is logged.
					if (this.ShuffleBag != null)
					{
						if (spawnPoint.ShuffleBagId != null)
						{
							Log.Error(string.Format("Level(metadata: {0}) spawnPoint.ShuffleBagId {1}, overwriting with main ShuffleBag", metadata, spawnPoint.ShuffleBagId));
						}
						spawnPoint.ShuffleBag = this.ShuffleBag;
					}
					else if (this.ShuffleBags != null)
					{
						if (spawnPoint.ShuffleBagId != null)
						{
							// Matching is by bag Id; if Ids repeat, the first match is used.
							// Validate reports duplicate Ids later.
							BRIREVAN.Random.ShuffleBag bag = this.ShuffleBags.Find(s => s.Id == spawnPoint.ShuffleBagId);
							if (bag != null)
							{
								Log.Debug(string.Format("Level(metadata: {0}) assigning bag {1}", metadata, bag));
								spawnPoint.ShuffleBag = bag;
							}
							else
							{
								Log.Error(string.Format("Level(metadata: {0}) spawnPoint.ShuffleBagId {1}, unable to find ShuffleBags with Id {1}", metadata, spawnPoint.ShuffleBagId));
							}
						}
						else
						{
							Log.Error(string.Format("Level(metadata: {0}) no spawnPoint.ShuffleBagId, unable to assign shuffleBag", metadata));
						}
					}
					else
					{
						Log.Error(string.Format("Level(metadata: {0}) SpawnPoints defined in metadata but no ShuffleBags are defined", metadata));
						// With no bags at all, every point would fail the same way, so the loop
						// stops after the first error. Validate then reports each point that has
						// no bag.
						break;
					}
				}
			}
			// Build only creates spawn points if none exist yet. Reset reseeds the Prng from Seed.
			// Validate runs last so it sees the final wiring; its result is only logged here.
			this.Build();
			this.Reset();
			this.Validate();
		}

		/// <summary>
		/// The Id of this level, identify the level when we are serializing
		/// </summary>
		/// <value>The identifier.</value>
		public string Id
		{
			get{ return this.GetId();}
			set{ this.SetId(value);}
		}
        /// <summary>
        /// LevelKind is a property of the level definition.
        /// </summary>
        /// <value>The kind.</value>
        public LevelKind Kind
        {
            get;
            set;
        } 


		public int MagicSquaresPerLevel
		{
			get;
			set;
		}
		/// <summary>
		/// The turn of the level. 
		/// </summary>
		private int _turn;
        /// <summary>
        /// The TURN of a level, 
        /// </summary>
        /// <value>The turn.</value>
        public int Turn
		{
			get{ return this.GetTurn();}
			set{ this.SetTurn(value);}
		}
		/// <summary>
		/// Field backing property for the number of this level
		/// </summary>
		protected int number;
		/// <summary>
		/// Gets or sets the NUMBER argument as an Int.
		/// Primarily used to display an ordering number to the player.
		/// </summary>
		/// <value>Useful for display</value>
		public int Number
        {
			get{ return this.GetNumber();}
			set{ this.SetNumber(value);}
        }
        /// <summary>
        /// Returns whether a level is over. More than one condition is possible, but is defined by the kind of level.
        /// </summary>
        /// <value><c>true</c> if this instance is level up; otherwise, <c>false</c>.</value>
        public bool IsLevelUp
        {
            get { return GetIsLevelUp(); }
        }
        public int Matches
        {
            get;
            set;
        }
        public int MagicSquares
        {
            get;
            set;
        }



        /// <summary>
        /// This level's layout.
        /// </summary>
        /// <value>The layout.</value>
        public string Layout
		{
			get;
			set;
		}
			
        /// <summary>
        /// Caption, if any, associated with this level.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// This level's design score.
        /// </summary>
        /// <value>The design score.</value>
        public int DesignScore
        {
            get;
            set;
        }

		/// <summary>
		/// Enum used to define the level's difficulty.
		/// </summary>
		public LevelDifficulty LevelDifficulty
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the level's leaderboard identifier.
		/// </summary>
		/// <value>The leaderboard identifier.</value>
		public string LeaderboardId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the spawn points.
		/// </summary>
		/// <value>The spawn points.</value>
		public System.Collections.Generic.List<BRIREVAN.Random.ISpawnPoint> SpawnPoints
		{
			get;
			set;
		}

        private string seed;
		/// <summary>
		/// Seed used to produce random integers for game features.
		/// </summary>
		/// <value>The seed.</value>
		public string Seed
		{
			get{ return this.GetSeed();}
			set{ this.SetSeed(value);}
		}

		private string _previousSeed;
		
		/// <summary>
		/// Gets the seed that was in place prior to the last time the seed was changed
		/// </summary>
		/// <value>The previous seed.</value>
		public string PreviousSeed
		{
			get{return this._previousSeed;}
		}

        public BRIREVAN.Random.ISeedCollection Seeds
        {
            get;
            set;
        }
        
		/// <summary>
		/// The prng this level uses in generating any pseudo-random numbers.
		/// </summary>
		/// <value>The pny.</value>
		public BRIREVAN.Random.IRandom Prng
		{
            get;
			set;
		}

		/// <summary>
		/// Gets or sets an optional SHUFFLEBAG, returns null when not set.
		/// </summary>
		/// <value>The shuffle bag.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBag
		{
			get;
			set;
		}
		/// <summary>
		/// Convenience easy access to multiple  shuffle bags.
		/// </summary>
		/// <value>The shuffle bags.</value>
		public System.Collections.Generic.List<BRIREVAN.Random.ShuffleBag> ShuffleBags
		{
			get;
			set;
		}


		/// <summary>
		/// Gets or sets the shuffle bag north. 
		/// </summary>
		/// <value>The shuffle bag north.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagNorth
		{
			get{ return GetShuffleBagNorth();}
			set{ SetShuffleBagNorth(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag south.
		/// </summary>
		/// <value>The shuffle bag south.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagSouth
		{
			get{ return GetShuffleBagSouth();}
			set{ SetShuffleBagSouth(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag east.
		/// </summary>
		/// <value>The shuffle bag east.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagEast
		{
			get{ return GetShuffleBagEast();}
			set{ SetShuffleBagEast(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag west.
		/// </summary>
		/// <value>The shuffle bag west.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagWest
		{
			get{ return GetShuffleBagWest();}
			set{ SetShuffleBagWest(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag north ll.
		/// </summary>
		/// <value>The shuffle bag north ll.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagNorthLL
		{
			get{ return GetShuffleBagNorthLL();}
			set{ SetShuffleBagNorthLL(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag south ll.
		/// </summary>
		/// <value>The shuffle bag south ll.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagSouthLL
		{
			get{ return GetShuffleBagSouthLL();}
			set{ SetShuffleBagSouthLL(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag east tt.
		/// </summary>
		/// <value>The shuffle bag east tt.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagEastTT
		{
			get{ return GetShuffleBagEastTT();}
			set{ SetShuffleBagEastTT(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag west tt.
		/// </summary>
		/// <value>The shuffle bag west tt.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagWestTT
		{
			get{ return GetShuffleBagWestTT();}
			set{ SetShuffleBagWestTT(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag north c l.
		/// </summary>
		/// <value>The shuffle bag north c l.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagNorthCL
		{
			get{ return GetShuffleBagNorthCL();}
			set{ SetShuffleBagNorthCL(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag south c l.
		/// </summary>
		/// <value>The shuffle bag south c l.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagSouthCL
		{
			get{ return GetShuffleBagSouthCL();}
			set{ SetShuffleBagSouthCL(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag east c t.
		/// </summary>
		/// <value>The shuffle bag east c t.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagEastCT
		{
			get{ return GetShuffleBagEastCT();}
			set{ SetShuffleBagEastCT(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag west c t.
		/// </summary>
		/// <value>The shuffle bag west c t.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagWestCT
		{
			get{ return GetShuffleBagWestCT();}
			set{ SetShuffleBagWestCT(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag north c r.
		/// </summary>
		/// <value>The shuffle bag north c r.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagNorthCR
		{
			get{ return GetShuffleBagNorthCR();}
			set{ SetShuffleBagNorthCR(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag south c r.
		/// </summary>
		/// <value>The shuffle bag south c r.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagSouthCR
		{
			get{ return GetShuffleBagSouthCR();}
			set{ SetShuffleBagSouthCR(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag east c b.
		/// </summary>
		/// <value>The shuffle bag east c b.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagEastCB
		{
			get{ return GetShuffleBagEastCB();}
			set{ SetShuffleBagEastCB(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag west c b.
		/// </summary>
		/// <value>The shuffle bag west c b.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagWestCB
		{
			get{ return GetShuffleBagWestCB();}
			set{ SetShuffleBagWestCB(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag north r r.
		/// </summary>
		/// <value>The shuffle bag north r r.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagNorthRR
		{
			get{ return GetShuffleBagNorthRR();}
			set{ SetShuffleBagNorthRR(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag south r r.
		/// </summary>
		/// <value>The shuffle bag south r r.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagSouthRR
		{
			get{ return GetShuffleBagSouthRR();}
			set{ SetShuffleBagSouthRR(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag east b b.
		/// </summary>
		/// <value>The shuffle bag east b b.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagEastBB
		{
			get{ return GetShuffleBagEastBB();}
			set{ SetShuffleBagEastBB(value);}
		}

		/// <summary>
		/// Gets or sets the shuffle bag west b b.
		/// </summary>
		/// <value>The shuffle bag west b b.</value>
		public BRIREVAN.Random.ShuffleBag ShuffleBagWestBB
		{
			get{ return GetShuffleBagWestBB();}
			set{ SetShuffleBagWestBB(value);}
		}
		/// <summary>
		/// Spawn point ids of the north deck.
		/// </summary>
		/// <value>The north deck ids.</value>
		public System.Collections.Generic.List<string> NorthDeckIds
		{
			get;
			set;
		}
		/// <summary>
		/// Spawn point ids of the south deck.
		/// </summary>
		/// <value>The south deck ids.</value>
		public System.Collections.Generic.List<string> SouthDeckIds
		{
			get;
			set;
		}
		/// <summary>
		/// Spawn point ids of the east deck.
		/// </summary>
		/// <value>The east deck ids.</value>
		public System.Collections.Generic.List<string> EastDeckIds
		{
			get;
			set;
		}
		/// <summary>
		/// Spawn point ids of the west deck.
		/// </summary>
		/// <value>The west deck ids.</value>
		public System.Collections.Generic.List<string> WestDeckIds
		{
			get;
			set;
		}

		/// <summary>
		/// Runs before the metadata is copied, so the default deck ids and Prng exist before Seed
		/// is set and before spawn points are created. Each deck lists four ids, and the
		/// per-position getters and setters index 0..3 into these lists.
		/// </summary>
		protected virtual void Initialize()
        {
			Log.Verbose(string.Format("Level.Initialize()"));
			this.Seeds							= BRIREVAN.Random.SeedFactory.Create();
			// Created here so SetSeed, which seeds it, always has an instance.
			this.Prng							= new BRIREVAN.Random.ParkerMiller ();
			this.MagicSquaresPerLevel				= 0;
			this.ShuffleBag						= null;
			this.ShuffleBags					= null;
			this.SpawnPoints					= null;
			this.NorthDeckIds					= new System.Collections.Generic.List<string>(); 
			this.NorthDeckIds.Add ("2:7");
			this.NorthDeckIds.Add ("3:7");
			this.NorthDeckIds.Add ("4:7");
			this.NorthDeckIds.Add ("5:7");
			this.SouthDeckIds					= new System.Collections.Generic.List<string>(); 
			this.SouthDeckIds.Add ("2:0");
			this.SouthDeckIds.Add ("3:0");
			this.SouthDeckIds.Add ("4:0");
			this.SouthDeckIds.Add ("5:0");
			this.EastDeckIds					= new System.Collections.Generic.List<string>(); 
			this.EastDeckIds.Add ("7:2");
			this.EastDeckIds.Add ("7:3");
			this.EastDeckIds.Add ("7:4");
			this.EastDeckIds.Add ("7:5");
			this.WestDeckIds					= new System.Collections.Generic.List<string>(); 
			this.WestDeckIds.Add ("0:2");
			this.WestDeckIds.Add ("0:3");
			this.WestDeckIds.Add ("0:4");
			this.WestDeckIds.Add ("0:5");
		}

		/// <summary>
		/// Resets this level definition to its pre-defined equivalent.
		/// </summary>
		public virtual void Reset()
		{
			Log.Verbose(string.Format("Level.Reset() this={0}", this.ToString()));
			// Reseeding from Seed restarts the random sequence, so a reset level replays the same
			// draws. Bags are reset after this so they start from the reseeded Prng.
			this.Prng.Seed(this.Seed);
			this.MagicSquares		= 0;
			this.Matches			= 0;
			// Turn counting starts at 1, not 0.
			this.Turn				= 1;
			// ShuffleBag and ShuffleBags are expected to be exclusive; if both are set, both are
			// still reset and an error is logged.
			if (ShuffleBag != null)
			{
				this.ShuffleBag.Reset ();
				if (ShuffleBags != null && ShuffleBags.Count > 0)
				{
					Log.Error(string.Format("Level.Reset() both ShuffleBag and ShuffleBags are defined"));
				}
			}
			if(ShuffleBags != null){
				foreach (BRIREVAN.Random.ShuffleBag s in ShuffleBags) {
                    s.Reset ();
				}
            }
		}
		/// <summary>
		/// Creates the spawn points when none are defined.
		/// </summary>
		protected virtual Level Build()
		{
			Log.Verbose(string.Format("Level.Build()"));
			if (this.SpawnPoints == null)
			{
				this.CreateSpawnPoints();
			}
			return this;
		}

		/// <summary>
		/// Builds one point per deck id in the order North, South, East, West, giving 16 points
		/// with the default lists. The points have no shuffle bag until one is assigned.
		/// </summary>
		protected virtual void CreateSpawnPoints()
		{
			Log.Verbose(string.Format("Level.CreateSpawnPoints()"));
			this.SpawnPoints = new System.Collections.Generic.List<BRIREVAN.Random.ISpawnPoint> ();
			foreach (string id in NorthDeckIds) {
				this.SpawnPoints.Add(
					new BRIREVAN.Random.SpawnPoint(id)
				);
			}
			foreach (string id in SouthDeckIds) {
				this.SpawnPoints.Add(
					new BRIREVAN.Random.SpawnPoint(id)
					);
			}
			foreach (string id in EastDeckIds) {
				this.SpawnPoints.Add(
					new BRIREVAN.Random.SpawnPoint(id)
					);
			}
			foreach (string id in WestDeckIds) {
				this.SpawnPoints.Add(
					new BRIREVAN.Random.SpawnPoint(id)
					);
			}
		}
		/// <summary>
		/// Checks every point, not just the first failure, and logs each problem. Bags may not use
		/// SingleShot mode, and every bag must share the level Prng. Listed bags need non-empty,
		/// unique Ids. Throws if SpawnPoints is null.
		/// </summary>
		public  bool Validate()
		{
			Log.Verbose(string.Format("Level.Validate() Level {0}",this.ToString()));
			bool isValid = true;
			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in this.SpawnPoints) {
				if(spawnPoint.ShuffleBag == null){
					Log.Error(string.Format("Level.Validate() Level {0}, spawnPoint {1} missing shuffleBag",this.ToString(),spawnPoint.ToString()));
					isValid = false;
				} else {
					if(spawnPoint.ShuffleBag.prng != this.Prng){
						Log.Error(string.Format("Level.Validate() Level {0}, spawnPoint.ShuffleBag {1} prng doesn't match level Prng",this.ToString(),spawnPoint.ShuffleBag.ToString()));
						isValid = false;						
					}
					if(spawnPoint.ShuffleBag.mode == ShuffleBagMode.SingleShot){
						Log.Error(string.Format("Level.Validate() Level {0}, spawnPoint.ShuffleBag {1} unsupported SuffleBagMode for this product",this.ToString(),spawnPoint.ShuffleBag.ToString()));
						isValid = false;						
					}
				}
			}
			if (this.ShuffleBags != null) {
				foreach (BRIREVAN.Random.ShuffleBag sb in this.ShuffleBags) {
					if(string.IsNullOrEmpty(sb.Id)){
						Log.Error(string.Format("Level.Validate() Level {0}, shuffleBag {1} missing id",this.ToString(),sb.ToString()));
						isValid = false;	
					}
				}
				// Grouping by Id gives fewer groups than bags exactly when some Id repeats.
				if(this.ShuffleBags.GroupBy(s => s.Id).ToList().Count() != this.ShuffleBags.Count()){
					Log.Error(string.Format("Level.Validate() Level {0}, shuffleBags have duplicate Ids",this.ToString()));
					isValid = false;	
				}
			}
			return isValid;
		}
		/// <summary>
		/// Serializes the level
		/// </summary>
		/// <returns>The write.</returns>
		/// <param name="writer">Writer.</param>
		public LitJson.JsonWriter Writer(LitJson.JsonWriter writer)
		{
			writer.WritePropertyName("id");
			writer.Write(this.Id);

			writer.WritePropertyName("turn");
			writer.Write((long)this.Turn);
			writer.WritePropertyName("matches");
			writer.Write((long)this.Matches);
			writer.WritePropertyName("magicSquares");
			writer.Write((long)this.MagicSquares);
			writer.WritePropertyName("seed");
			writer.Write(this.Seed);
			writer.WritePropertyName("prng");
			// The Prng string is stored alongside Seed. Deserialize feeds it back into Prng.Seed,
			// so the restored Prng continues from the saved position instead of restarting.
			writer.Write(this.Prng.ToString());


			if(this.ShuffleBag != null)
			{
				writer.WritePropertyName("shuffleBag");
				writer.WriteObjectStart();
				writer = this.ShuffleBag.Writer(writer);
				writer.WriteObjectEnd();
			}

			if(this.ShuffleBags != null)
			{
				writer.WritePropertyName("shuffleBags");
				writer.WriteArrayStart();
				foreach (BRIREVAN.Random.ShuffleBag s in this.ShuffleBags) 
				{
					writer.WriteObjectStart();
					writer = s.Writer(writer);
					writer.WriteObjectEnd();
				}
				writer.WriteArrayEnd();
			}
			return writer;
		}
		/// <summary>
		/// Serialize this level to a JSON string.
		/// </summary>
		/// <returns>The serialize.</returns>
		public string Serialize(bool prettyPrint = true)
		{
			Log.Debug(string.Format("Level.Serialize() Prng.ToString()={0}",this.Prng.ToString()));
			LitJson.JsonWriter writer = new LitJson.JsonWriter();
			writer.PrettyPrint = prettyPrint;
			writer.WriteObjectStart();
			writer = this.Writer (writer);
			writer.WriteObjectEnd();
			return writer.ToString();
		}
		/// <summary>
		/// Deserialize the specified json string.
		/// </summary>
		/// <param name="json">Json.</param>
		public bool Deserialize(string json)
		{
			Log.Debug(string.Format("Level.Deserialize()"));
			bool success = false;
			try
			{
				LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(json);
				if(jsonData.GetJsonType() == LitJson.JsonType.None)
				{
					throw new System.InvalidOperationException("json string invalid");
				}
				if(jsonData.Keys.Contains("id") && jsonData["id"] != null)
				{				
					this.Id = (string)jsonData["id"];
				}
				if(jsonData.Keys.Contains("turn") && jsonData["turn"] != null)
				{				
					this.Turn = (int)jsonData["turn"];
				}
				if(jsonData.Keys.Contains("matches") && jsonData["matches"] != null)
				{				
					this.Matches = (int)jsonData["matches"];
				}
				if(jsonData.Keys.Contains("magicSquares") && jsonData["magicSquares"] != null)
				{				
					this.MagicSquares = (int)jsonData["magicSquares"];
				}
				if(jsonData.Keys.Contains("seed") && jsonData["seed"] != null)
				{				
					// Setting Seed reseeds the Prng, so the saved "prng" state below must be
					// applied after it or it would be overwritten.
					this.Seed = (string)jsonData["seed"];
				}
				if(jsonData.Keys.Contains("prng") && jsonData["prng"] != null)
				{				
					this.Prng.Seed((string)jsonData["prng"]);
				}
				if(jsonData.Keys.Contains("shuffleBag") && jsonData["shuffleBag"] != null)
				{
					if(this.ShuffleBag == null)
					{
						// The bag is bound to the level Prng so restored draws share the level's
						// sequence.
						this.ShuffleBag = new BRIREVAN.Random.ShuffleBag (this.Prng, null);
					}
					// This result is overwritten by the success = true below, so a failed bag load
					// is not reported here.
					success = this.ShuffleBag.Deserialize(jsonData["shuffleBag"].ToJson());
				}
				if(jsonData.Keys.Contains("shuffleBags") && jsonData["shuffleBags"] != null)
				{
					LitJson.JsonData bags = jsonData["shuffleBags"];
					for(int i = 0; i < bags.Count; i++){
						Log.Debug(string.Format("Level.Deserialize() deserializing bag {0}",i));
						string bagId = (string)bags[i]["id"];
						if(string.IsNullOrEmpty(bagId)){
							Log.Error(string.Format("Level.Deserialize() unable to find serialized bag id for index {0}",i));
							// A bag without an id cannot be matched to an existing bag, so the
							// whole load is aborted.
							throw new System.InvalidOperationException("unable to find serialized bag id");
						}
						if(this.ShuffleBags == null){
							this.ShuffleBags = new System.Collections.Generic.List<BRIREVAN.Random.ShuffleBag>();
						}
						// Existing bags are updated in place so spawn points that reference them
						// stay wired; unknown ids are added as new bags bound to the level Prng.
						BRIREVAN.Random.ShuffleBag bag = this.ShuffleBags.Find(s => s.Id == bagId);
						string jsonString = bags[i].ToJson();
						if(bag == null)
						{
							bag = new BRIREVAN.Random.ShuffleBag (this.Prng,jsonString);
							this.ShuffleBags.Add(bag);
						} else {
							bag.Deserialize(jsonString);
						}
					}
				}
				success = true;
				// A save whose level is already won counts as a failed load, even though its
				// fields were applied.
				if(this.IsLevelUp)
				{
					Log.Debug(string.Format("Level.Deserialize() failed because level is over"));
					success = false;
				}
			}
			catch (System.Exception e)
			{
				Log.Error(string.Format("Level.Deserialize() failed with {0}", e.ToString()));
			}
			return success;
		}

		/// <summary>
		/// Whether or not the level is over.
		/// </summary>
		/// <returns></returns>
		protected virtual bool GetIsLevelUp()
		{
			Log.Debug (string.Format ("Level.GetIsLevelUp() this={0}", this));
            if(this.MagicSquaresPerLevel > 0)
            {
				return this.MagicSquares >= MagicSquaresPerLevel;
            }
			return false;
		}

		protected virtual string GetId()
		{
			return this.id;
		}

		protected virtual void SetId(string value)
		{
			this.id = value;
		}
		/// <summary>
		/// Gets the turn.
		/// </summary>
		/// <returns>The turn.</returns>
		protected virtual int GetTurn()
		{
			return this._turn;
		}
		/// <summary>
		/// Sets the turn.
		/// </summary>
		/// <param name="value">Value.</param>
		protected virtual void SetTurn(int value)
		{
			this._turn = value;
		}
		/// <summary>
		/// Gets the number.
		/// </summary>
		/// <returns>The number.</returns>
		protected virtual int GetNumber()
		{
			return this.number;
		}
		/// <summary>
		/// Sets the number.
		/// </summary>
		/// <param name="value">Value.</param>
		protected virtual void SetNumber(int value)
		{
			// Number cannot be set through the property; the value is discarded and an error
			// logged. Only the constructors assign the field.
			Log.Error(string.Format("Level.SetNumber(value: {0}). Number is READ-ONLY for this product.", value));
		}
		/// <summary>
		/// Gets the randomization compoenent seed.
		/// </summary>
		/// <returns>The seed.</returns>
		protected virtual string GetSeed()
		{
			return this.seed;
		}
		/// <summary>
		/// Accepts a hex string in 1..0x7FFFFFFE, e.g. "1a2b" is stored as "1A2B". Anything
		/// unparsable, zero, negative or above that range is replaced by a seed drawn from Seeds,
		/// so Seed never keeps an out-of-range value. The old value goes to PreviousSeed first, and
		/// the Prng is reseeded on every set.
		/// </summary>
		protected virtual void SetSeed(string value)
		{
			Log.Verbose(string.Format("Level.SetSeed({0})",value));
			this._previousSeed = this.seed;

			int                  seedNumber;
			int                  minSeedRange = 1;
			int                  maxSeedRange = int.Parse("7FFFFFFE", System.Globalization.NumberStyles.HexNumber);
			try
			{
				seedNumber = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
			}
			catch
			{
				// A failed parse becomes -1 so the range check below rejects it and a seed is
				// drawn from Seeds instead.
				seedNumber = -1;
			}
			
			if (seedNumber < minSeedRange || seedNumber > maxSeedRange)
			{
				BRIREVAN.Random.SeedMetadata metadata = this.Seeds.Random();
				this.seed = metadata.Seed;
			} else {
				// Normalises to upper-case hex without leading zeros, e.g. "00ff" becomes "FF".
				this.seed = seedNumber.ToString ("X");
			}
			this.Prng.Seed(this.seed);
		}
		/// <summary>
		/// Returns the bag of the first north point only; the other north points may hold different
		/// bags after per-position setters. Throws if SpawnPoints is null or the id has no point.
		/// </summary>
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagNorth()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds.First ());
			return sp.ShuffleBag;
		}
		
		/// <summary>
		/// Sets one bag on every north point. Throws if a listed id has no spawn point.
		/// </summary>
		protected virtual void SetShuffleBagNorth(BRIREVAN.Random.ShuffleBag value)
		{
			foreach (string id in this.NorthDeckIds) {
				BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == id);
				sp.ShuffleBag = value;
			
			}
		}
		
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagSouth()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds.First ());
			return sp.ShuffleBag;
		}
		
		protected virtual void SetShuffleBagSouth(BRIREVAN.Random.ShuffleBag value)
		{
			foreach (string id in this.SouthDeckIds) {
				BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == id);
				sp.ShuffleBag = value;
			}
		}
		
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagEast()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds.First ());
			return sp.ShuffleBag;
		}
		
		protected virtual void SetShuffleBagEast(BRIREVAN.Random.ShuffleBag value)
		{
			foreach (string id in this.EastDeckIds) {
				BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == id);
				sp.ShuffleBag = value;
			}
		}
		
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagWest()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds.First ());
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagWest(BRIREVAN.Random.ShuffleBag value)
		{
			foreach (string id in this.WestDeckIds) {
				BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == id);
				sp.ShuffleBag = value;
			}
		}
		/// <summary>
		/// Index 0..3 of the deck list; throws if the list has fewer entries.
		/// </summary>
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagNorthLL()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[0]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagNorthLL(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[0]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagNorthCL()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[1]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagNorthCL(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[1]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagNorthCR()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[2]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagNorthCR(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[2]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagNorthRR()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[3]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagNorthRR(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.NorthDeckIds[3]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagSouthLL()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[0]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagSouthLL(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[0]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagSouthCL()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[1]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagSouthCL(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[1]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagSouthCR()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[2]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagSouthCR(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[2]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagSouthRR()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[3]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagSouthRR(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.SouthDeckIds[3]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagEastBB()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[0]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagEastBB(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[0]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagEastCB()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[1]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagEastCB(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[1]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagEastCT()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[2]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagEastCT(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[2]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagEastTT()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[3]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagEastTT(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.EastDeckIds[3]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagWestBB()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[0]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagWestBB(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[0]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagWestCB()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[1]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagWestCB(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[1]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagWestCT()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[2]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagWestCT(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[2]);
			sp.ShuffleBag = value;
		}
		protected virtual BRIREVAN.Random.ShuffleBag GetShuffleBagWestTT()
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[3]);
			return sp.ShuffleBag;
		}
		protected virtual void SetShuffleBagWestTT(BRIREVAN.Random.ShuffleBag value)
		{
			BRIREVAN.Random.ISpawnPoint sp = this.SpawnPoints.Find (s => s.Id == this.WestDeckIds[3]);
			sp.ShuffleBag = value;
		}
		
		public override string ToString()
		{
			// Prng and PreviousSeed appear as extra state; PreviousSeed is null until Seed has
			// been set twice.
			return string.Format ("{0}, Id {1}, LeaderboardId {2}, Caption {3}, Number {4}, Turn {5}, Matches {6}, Magic Sqr {7}, Seed {8}, Prng {9}, prevSeed {10}", base.ToString(), Id, LeaderboardId,Caption, Number, Turn, Matches, MagicSquares, Seed, Prng, PreviousSeed);
		}
    }
}

/*
 * Base player entity that holds identity (id, name, color, kind) and match counters, and saves and
 * loads them as JSON through LitJson. The constructor applies the default identity, zeroes the
 * counters through the virtual Reset and calls the virtual SubscribeEvents, so subclass overrides
 * run before the subclass constructor body. Subclasses override Writer to add properties ahead of
 * the base ones and Deserialize(JsonData) to read them. Serialize and Deserialize(string) handle
 * opening and closing the object and recovering from errors. Equality and hashing use only Id.
 */
using System;
using LitJson;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Colors;

namespace BRIREVAN.Players
{
    /// <summary>Player Entity.</summary>
    public class Player : IDisposable, IJsonSerializable, IResetable, IColorable, IEventHandler, IPlayer
    {
        /// <summary>
        /// Backing fields that are reached only through the private Get/Set methods behind Score
        /// and Matches.
        /// </summary>
        private int score;
        private int matches;

        #region constructors

        /// <summary>Default constructor.</summary>
        public Player()
        {
            Log.Verbose(string.Format("Player()"));
            Initialize();
            Reset();
            SubscribeEvents();
        }

        #endregion

        #region properties

        public string Id { get; set; }
        public string Name { get; set; }
        public int Score { get { return GetScore(); } set { SetScore(value); } }
        public int Matches { get { return GetMatches(); } set { SetMatches(value); } }
        public Color Color { get; set; }
        public PlayerKind Kind { get; set; }

        #endregion

        #region IDisposable

        ~Player()
        {
            Dispose();
        }

        #endregion

        #region public API

        public void Initialize()
        {
            Log.Verbose(string.Format("Player.Initialize()"));
            // Default identity given to new players and restored when Deserialize(string) fails.
            Id = "P1";
            Name = "Player 1";
            Color = new Color(0xFF / 255f, 0xEA / 255f, 0xAB / 255f, 1f); // "#FFEAABFF";
            Kind = PlayerKind.Local;
        }

        /// <summary>
        /// Copies the four metadata fields and leaves Matches and Score as they are.
        /// </summary>
        public void Initialize(PlayerMetadata metadata)
        {
            Log.Debug(string.Format("Player.Initialize(metadata: {0})", metadata));
            Id = metadata.Id;
            Name = metadata.Name;
            Kind = metadata.Kind;
            Color = metadata.Color;
        }

        /// <summary>
        /// Virtual and called from the base constructor, so an override must cope with subclass
        /// fields that are not yet assigned.
        /// </summary>
        public virtual void Reset()
        {
            Log.Verbose(string.Format("Player.Reset()"));
            Matches = 0;
            Score = 0;
        }

        public virtual void Dispose()
        {
            UnsubscribeEvents();
        }

        public virtual void UpdatePresentation(bool forceUpdate)
        {
            Log.Debug(string.Format("Player.UpdatePresentation(forceUpdate: {0})", forceUpdate));
        }

        public virtual void SubscribeEvents() { }
        public virtual void UnsubscribeEvents() { }

        #endregion

        #region serialization

        /// <summary>
        /// Writes id, name, kind (by enum name), matches and score into a JSON object that is
        /// already open, and leaves it open. Color is not written, so a load keeps whatever color
        /// the player already had.
        /// </summary>
        public virtual JsonWriter Writer(JsonWriter writer)
        {
            writer.WritePropertyName("id");
            writer.Write(Id);
            writer.WritePropertyName("name");
            writer.Write(Name);
            writer.WritePropertyName("kind");
            writer.Write(Enum.GetName(typeof(PlayerKind), Kind));
            writer.WritePropertyName("matches");
            writer.Write(Matches);
            writer.WritePropertyName("score");
            writer.Write(Score);
            return writer;
        }

        /// <summary>Serialized the Player to a string in the Json format.</summary>
        public string Serialize(bool prettyPrint = true)
        {
            Log.Debug(string.Format("Player.Serialize()"));
            var jsonWrite = new JsonWriter();
            jsonWrite.PrettyPrint = prettyPrint;

            // The object is opened here because Serialize(JsonWriter) and the Writer chain only
            // add properties and the closing brace.
            jsonWrite.WriteObjectStart();
            return Serialize(jsonWrite);
        }

        /// <summary>Serialized the Player to a string in the Json format.</summary>
        public string Serialize(JsonWriter writer)
        {
            // Writer is virtual, so a subclass's properties come first, then the base ones, and
            // then the object is closed. Callers of this overload must have written the object
            // start already.
            writer = Writer(writer);
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>Deserializes the Player from a json string.</summary>
        public virtual bool Deserialize(string json)
        {
            Log.Debug(string.Format("Player.Deserialize()"));
            bool result = false;
            try
            {
                // Empty or null input is turned into an exception so it takes the same failure
                // path as malformed JSON.
                if (string.IsNullOrEmpty(json))
                {
                    throw new System.InvalidOperationException("json string is empty or null");
                }
                var data = JsonMapper.ToObject(json);
                result = Deserialize(data);
            }
            catch (Exception e)
            {
                // On any failure the identity fields return to their defaults and false is
                // returned. Initialize does not touch Matches and Score, so they keep whatever
                // value they held, including one loaded before the exception.
                Initialize();
                Log.Error(string.Format("Player.Deserialize() failed with {0}", e.ToString()));
            }
            return result;
        }

        /// <summary>Deserializes the Player from an abstract json structure.</summary>
        public virtual bool Deserialize(JsonData data)
        {
            // Each key is optional, and a missing key leaves the current value in place. Reaching
            // the end always returns true; a failed cast or enum parse surfaces as an exception.
            if (data.Keys.Contains("id") && data["id"] != null)
            {
                Id = (string)data["id"];
            }
            if (data.Keys.Contains("name") && data["name"] != null)
            {
                Name = (string)data["name"];
            }
            if (data.Keys.Contains("kind"))
            {
                // Parsed case-insensitively, so "local" and "Local" both give PlayerKind.Local.
                Kind = (PlayerKind)Enum.Parse(typeof(PlayerKind), (string)data["kind"], true);
            }
            if (data.Keys.Contains("matches") && data["matches"] != null)
            {
                Matches = (int)data["matches"];
            }
            if (data.Keys.Contains("score") && data["score"] != null)
            {
                Score = (int)data["score"];
            }
            return true;
        }

        #endregion

        #region overrides

        private int GetScore()
        {
            return score;
        }

        private void SetScore(int value)
        {
            score = value;
        }

        private int GetMatches()
        {
            return matches;
        }

        private void SetMatches(int value)
        {
            matches = value;
        }

        /// <summary>
        /// Returns true for the same reference, or for an object whose runtime type is exactly this
        /// base Player and whose Id matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(Player))
            {
                return false;
            }
            Player other = (Player)obj;
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // Null and empty Id both hash to 0, which keeps the hash consistent with the Id-based
            // Equals.
            return string.IsNullOrEmpty(Id) ? 0 : Id.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}, Id {1}, Matches {2}, Score {3}, Color {4} Kind {5}", base.ToString(), Id, Matches, Score, Color, Kind);
        }

        #endregion
    }
}

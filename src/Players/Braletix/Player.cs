/*
 * Extends the base player with a PlayerStats value that starts as None and is stored in JSON as
 * its enum name under "playerStats". The value is written ahead of the base fields. On load it is
 * parsed case-insensitively before the base fields are read.
 */
using LitJson;

namespace BRIREVAN.Players.Braletix
{
    /// <summary>
    /// Braletix <see cref="BRIREVAN.Players.Player"/> Entity.
    /// </summary>
    public class Player : Players.Player
    {
        #region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Player()
        {
            Log.Verbose(string.Format("Braletix.Player()"));
            // The base constructor has already called the overridden Reset, which set None; this
            // assignment repeats it after base construction.
            PlayerStats = PlayerStats.None;
        }

        #endregion

        #region properties

        #region commercial settings

        public PlayerStats PlayerStats { get; set; }

        #endregion

        #endregion

        #region serialization

        public override JsonWriter Writer(JsonWriter writer)
        {
            Log.Debug(string.Format("Braletix.Player.Writer()"));
            writer.WritePropertyName("playerStats");
            writer.Write(PlayerStats.ToString());
            return base.Writer(writer);
        }

        public override bool Deserialize(JsonData data)
        {
            Log.Verbose(string.Format("Braletix.Player.Deserialize()"));
            if (data.Keys.Contains("playerStats"))
            {
                // Parse throws on a name that PlayerStats lacks. When the load came through
                // Player.Deserialize(string), that exception is caught there and false is
                // returned.
                PlayerStats = (PlayerStats)System.Enum.Parse(typeof(PlayerStats), (string)data["playerStats"], true);
            }
            return base.Deserialize(data);
        }

        #endregion

        #region Resetable impl

        public override void Reset()
        {
            Log.Verbose(string.Format("Braletix.Player.Reset()"));
            base.Reset();
            PlayerStats = PlayerStats.None;
        }

        #endregion
    }
}

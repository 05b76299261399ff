namespace BRIREVAN.Players.Zen
{
    /// <summary>
    /// Zen <see cref="BRIREVAN.Players.Player"/> Entity.
    /// </summary>
    public class Player : Players.Player
    {
        #region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Player()
        {
        }

        #endregion

        #region Resetable impl

        /// <summary>
        /// Base Reset is not called, so score and matches are not cleared by Reset for Zen players.
        /// </summary>
        public override void Reset()
        {
            Log.Debug(string.Format("Zen.Player.Reset()"));
        }

        #endregion
    }
}

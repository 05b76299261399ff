/*
 * Plain data describing a player's identity for FullSerializer. Member serialization is opt-in, so
 * only the four properties marked fsProperty are read or written, and
 * Player.Initialize(PlayerMetadata) copies exactly these four onto a player.
 */
using UnityEngine;
using FullSerializer;

namespace BRIREVAN.Players
{
    /// <summary>Player Metadata.</summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class PlayerMetadata
    {
        #region constructors

        /// <summary>Default constructor.</summary>
        public PlayerMetadata()
        {
        }

        #endregion

        #region properties

        [fsProperty]
        public string Id { get; set; }

        [fsProperty]
        public string Name { get; set; }

        [fsProperty]
        public PlayerKind Kind { get; set; }

        [fsProperty]
        public Color Color { get; set; }

        #endregion

        #region overrides

        public override string ToString()
        {
            return string.Format("Id={0}, Name={1}, Kind={2}, Color={3}", Id, Name, Kind, Color);
        }

        #endregion
    }
}

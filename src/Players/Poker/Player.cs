/*
 * Extends the base player with a list of poker hands, stored in JSON under "hands" as one string
 * of hand names joined by commas. The key is written ahead of the base fields and only when there
 * is at least one hand. On load, the hands are read and replace the list before the base fields
 * are loaded.
 */
using System.Linq;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Boards.Poker;

namespace BRIREVAN.Players.Poker
{
    /// <summary>
    /// Poker <see cref="BRIREVAN.Players.Player"/> Entity.
    /// </summary>
    public class Player : Players.Player
    {
        #region constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Player()
        {
            Log.Debug(string.Format("Poker.Player()"));
            // The base constructor has already run Reset while Hands was still null, which is why
            // Reset and Deserialize check for null.
            Hands = new List<PokerHand>();
        }

        #endregion

        #region properties

        public List<PokerHand> Hands { get; set; }

        #endregion

        #region serialization

        public override JsonWriter Writer(JsonWriter writer)
        {
            Log.Debug(string.Format("Poker.Player.Writer()"));
            if (Hands != null && Hands.Count > 0)
            {
                writer.WritePropertyName("hands");
                // Writes a single JSON string, not an array; for example, two hands become their
                // two enum names separated by one comma.
                JsonMapper.ToJson(string.Join(",", Hands.Select(h => h.ToString()).ToArray()), writer);
            }
            return base.Writer(writer);
        }

        public override bool Deserialize(JsonData data)
        {
            Log.Debug(string.Format("Poker.Player.Deserialize()"));
            if (data.Keys.Contains("hands") && Hands != null)
            {
                // A present key replaces the whole list, and an empty string leaves it empty. A
                // missing key leaves the current hands as they were.
                Hands.Clear();
                var hands = (string)data["hands"];
                if (!string.IsNullOrEmpty(hands))
                {
                    foreach (var h in hands.Split(','))
                    {
                        // Each comma-separated part must name a PokerHand value, matched
                        // case-insensitively, or Parse throws.
                        Hands.Add((PokerHand)System.Enum.Parse(typeof(PokerHand), h, true));
                    }
                }
            }
            return base.Deserialize(data);
        }

        #endregion

        #region Resetable impl

        public override void Reset()
        {
            Log.Debug(string.Format("Poker.Player.Reset()"));
            base.Reset();
            if (Hands != null)
            {
                Hands.Clear();
            }
        }

        #endregion
    }
}

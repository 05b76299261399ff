/*
 * Records what the player has done during play as bits in the player's PlayerStats, which
 * achievement handlers read later. SubscribeEvents wires four token and board events to the
 * private handlers, and UnsubscribeEvents removes the same four, so the two calls go as a pair.
 * Each handler only ORs a flag in and none clears one, so the flags build up across events.
 */
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Players.Braletix;
using UnityEngine;

namespace BRIREVAN.Achievements.Braletix
{
    public class AchievementStats : BRIREVAN.Events.EventHandler
    {
        #region Public Methods & Coroutines
        public override void SubscribeEvents()
        {
            Log.Debug($"AchievementStats.SubscribeEvents()");

            Events.AddListener<TokenSacrificeEvent>(OnTokenSacrifice);
            Events.AddListener<TokenGrabEvent>(OnTokenGrab);
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
            Events.AddListener<BoardScoreEvent>(OnBoardScore);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"AchievementStats.UnsubscribeEvents()");

            Events.RemoveListener<TokenSacrificeEvent>(OnTokenSacrifice);
            Events.RemoveListener<TokenGrabEvent>(OnTokenGrab);
            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
            Events.RemoveListener<BoardScoreEvent>(OnBoardScore);
        }
        #endregion

        #region Private Functions
        private void OnTokenSacrifice(TokenSacrificeEvent e)
        {
            Log.Debug($"AchievementStats.OnTokenSacrifice({e}");

            // Assumes the campaign player is the Braletix Player type; any other type throws on the
            // cast.
            var player = (Player)e.Campaign.Player;
            // |= sets the Sacrifice bit and leaves the other bits as they are, so repeated
            // sacrifices keep it set.
            player.PlayerStats |= PlayerStats.Sacrifice;
        }

        private void OnTokenGrab(TokenGrabEvent e)
        {
            Log.Debug($"AchievementStats.OnTokenGrab({e}");

            var player = (Player)e.Campaign.Player;
            player.PlayerStats |= PlayerStats.Grab;
        }

        private void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug($"AchievementStats.OnTokenAdd({e}");

            var player = (Player)e.Campaign.Player;
            // Only Proto tokens numbered 16, 17 or 18 set a Pi flag. Any other kind or number
            // changes nothing here, and the jump check below runs in every case.
            switch (e.TokenNew.Kind)
            {
                case TokenKind.Proto:
                {
                    switch (e.TokenNew.Number)
                    {
                        case 16:
                            player.PlayerStats |= PlayerStats.CherryPi;
                            break;

                        case 17:
                            player.PlayerStats |= PlayerStats.LemonPi;
                            break;
                        
                        case 18:
                            player.PlayerStats |= PlayerStats.BlueberryPi;
                            break;
                    }
                    break;
                }
            }

            var t = e.ToCoord;
            var f = e.FromCoord;
            // A move is a jump when either axis changes by more than one cell. (2,3) to (4,3)
            // gives dx 2 and sets Jump, while the diagonal step (2,3) to (3,4) gives 1 and 1 and
            // does not.
            if (Mathf.Abs(t.Position.x - f.Position.x) > 1 || Mathf.Abs(t.Position.y - f.Position.y) > 1)
            {
                player.PlayerStats |= PlayerStats.Jump;
            }
        }

        private void OnBoardScore(BoardScoreEvent e)
        {
            Log.Debug($"AchievementStats.OnBoardScore({e}");

            // Acts only when the scorer is the last entry in Players, then compares it with the
            // first entry. First 120 against last 150 sets TrailedBraletix, while a tie at 150
            // does not.
            var aiPlayer = e.Campaign.Players.Last();
            if (e.Player == aiPlayer)
            {
                var player = (Player)e.Campaign.Players.First();
                if (player.Score < aiPlayer.Score)
                {
                    player.PlayerStats |= PlayerStats.TrailedBraletix;
                }
            }
        }

        #endregion
    }
}

/*
 * Scores each evaluated poker hand when a BoardHandEvent arrives. It finds the player whose Id
 * matches the hand's owner and records each new hand kind on that player. It then adds the score
 * from CalculateScore and raises a BoardScoreEvent. In a solitaire campaign, a hand kind the
 * player already holds scores zero, but the event is still raised.
 */
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Events.Poker;
using BRIREVAN.Players.Poker;
using UnityEngine;

namespace BRIREVAN.Boards.Poker {
    public class BoardScore : EventHandler {
        //--------------------------------
        // Event Handling
        //--------------------------------
        override public void SubscribeEvents() {
            Events.AddListener<BoardHandEvent>(OnBoardHand);
        }

        override public void UnsubscribeEvents() {
            Events.RemoveListener<BoardHandEvent>(OnBoardHand);  
        }

        //--------------------------------
        // Private
        //--------------------------------
        private void OnBoardHand(BoardHandEvent e) {
            Log.Debug($"Poker.BoardScore.OnBoardHand({e})");

            Hand hand = e.Hand;
            bool scoreHand = true;
            // The hand's Owner comes from the majority owner of its cards. When no player matches,
            // an error is logged and no score event is raised.
            Player player = (Player)e.Campaign.Players.Find(p => p.Id == hand.Owner);
            if (player != null) {
                if (e.Hand.Id != PokerHand.NoHand) {
                    if (player.Hands.IndexOf(e.Hand.Id) == -1) {
                        player.Hands.Add(e.Hand.Id);
                    }
                    else {
                        // Only solitaire suppresses repeats; in other campaign kinds the same hand
                        // kind scores again.
                        if (e.Campaign.Kind == CampaignKind.Solitaire) {
                            scoreHand = false;
                        }
                    }
                }
                int score = 0;
                if (scoreHand) {
                    score = CalculateScore(e);
                    player.Score += score;
                }
                Events.Raise(new BoardScoreEvent {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = player,
                    Score = score
                });
            }
            else {
                Log.Error($"Poker.Board.OnBoardHand() hand.Owner={hand.Owner} not found in Players");
            }
        }

        virtual public int CalculateScore(BoardHandEvent e) {
            Log.Debug($"Poker.BoardScore.CalculateScore()");
            // The score is the PokerHand value's integer value; subclasses can override this
            // method to score hands another way.
            int score = (int)e.Hand.Id;
            return score;
        }
    }
}

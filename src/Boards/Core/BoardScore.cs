/*
 * Turns each board match event into points. OnBoardMatch passes the event to CalculateScore, adds
 * the result and the match count to the campaign's player, adds the match count to the level, then
 * raises a BoardScoreEvent with the points. The handler only receives events between calls to
 * SubscribeEvents and UnsubscribeEvents.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Boards;
using BRIREVAN.Players;
using BRIREVAN.Campaigns;

namespace BRIREVAN.Boards.Core {
    public class BoardScore : EventHandler {

        #region Constructor

        public BoardScore() { }

        public override void SubscribeEvents() {
            Events.AddListener<BoardMatchEvent>(OnBoardMatch);
        }

        public override void UnsubscribeEvents() {
            Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
        }

        #endregion

        #region Events

        protected virtual void OnBoardMatch(BoardMatchEvent e) {
            Log.Debug("Core.Board.OnBoardMatch({0})", e);

            ICampaign campaign = e.Campaign;

            IPlayer player = campaign.Player;

            int score = CalculateScore(e);

            // Totals are updated before BoardScoreEvent is raised, so its listeners already see
            // the new score.
            player.Score += score;
            player.Matches += e.Matches.Count;
            campaign.Level.Matches += e.Matches.Count;

            Events.Raise(new BoardScoreEvent { Board = e.Board, Campaign = e.Campaign, Player = player, Score = score });
        }
        #endregion

        #region Scoring

        public virtual int CalculateScore(BoardMatchEvent e) {
            Log.Debug("Core.Board.CalculateScore({0})", e);

            int rankCount = 0;
            int fileCount = 0;
            int points = 0;

            /*
             n = number of matches, r = rank count, f = file count
             score = n x n x 100
                     + (r x f) x 400
                     + (floor(r / 2) + floor(f / 2)) x 200
            */

            int matchCount = e.Matches.Count;

            int matchBonus = matchCount * matchCount * 100;

            Log.Debug("Core.Board.CalculateScore() base points={0} for matchCount={1}", matchBonus, matchCount);

            foreach (List<string> match in e.Matches) {
                // Any axis other than File counts as a rank match.
                if (e.Board.MatchAxis(match) == BoardAxis.File) {
                    fileCount++;
                }
                else {
                    rankCount++;
                }
            }

            // Cross points need matches on both axes; for example, 2 rank and 1 file match give 2
            // x 1 x 400 = 800, while matches all on one axis give 0.
            points = rankCount * fileCount * 400;

            matchBonus = matchBonus + points;

            Log.Debug("Core.Board.CalculateScore() cross points={0} for rankCount={1}, fileCount={2}", points, rankCount, fileCount);

            // Integer division already floors, so each full pair on an axis earns 200. With 2
            // ranks and 1 file this gives 200, making the total for those 3 matches 900 + 800 +
            // 200 = 1900.
            points = Mathf.FloorToInt(rankCount / 2) * 200;
            points = points + Mathf.FloorToInt(fileCount / 2) * 200;

            matchBonus = matchBonus + points;

            Log.Debug("Core.Board.CalculateScore() pair points={0} for rankCount={1}, fileCount={2}, total score={3}", points, rankCount, fileCount, matchBonus);

            return matchBonus;
        }
        #endregion
    }
}

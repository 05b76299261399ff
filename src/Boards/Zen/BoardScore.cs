/*
 * Keeps score for the Zen board by listening for match and game-over events. Each match event adds
 * points and group counts to the campaign's current player and level. A game over zeroes them.
 * Either way a BoardScoreEvent is raised carrying the points from that event. UnsubscribeEvents
 * must remove exactly the listeners that SubscribeEvents adds.
 */
using System;
using System.Collections.Generic;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Players;
using UnityEngine;

namespace BRIREVAN.Boards.Zen
{
    public class BoardScore : BRIREVAN.Events.EventHandler
    {
        public BoardScore() : base()
        {        
        }

        public override void SubscribeEvents() 
        {
            Events.AddListener<BoardMatchEvent>(OnBoardMatch);
            Events.AddListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        public override void UnsubscribeEvents() 
        {
            Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
            Events.RemoveListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        /// <summary>
        /// Resets the current player's score, the player's match count and the level's match count
        /// to zero, then reports a score of 0.
        /// </summary>
        protected virtual void OnBoardGameOver(BoardGameOverEvent e) 
        {
            Log.Debug($"Zen.Board.OnBoardGameOver({e})");

            ICampaign campaign = e.Campaign;
            IPlayer player = campaign.Player;

            int score = 0;

            player.Score = score;
            player.Matches = 0;

            campaign.Level.Matches = 0;

            Events.Raise(new BoardScoreEvent() 
            {
                Board = e.Board, 
                Campaign = e.Campaign,
                Player = player,
                Score = score
            });
        }

        /// <summary>
        /// Adds this batch's points to the player. Both match counters grow by the number of
        /// matched groups, not by the number of tokens.
        /// </summary>
        protected virtual void OnBoardMatch(BoardMatchEvent e) 
        {
            Log.Debug($"Zen.Board.OnBoardMatch({e})");

            ICampaign campaign = e.Campaign;            
            IPlayer player = campaign.Player;

            int score = CalculateScore(e);

            player.Score += score;            
            player.Matches += e.Matches.Count;

            campaign.Level.Matches += e.Matches.Count;

            Events.Raise(new BoardScoreEvent() 
            {
                Board = e.Board, 
                Campaign = e.Campaign,
                Player = player,
                Score = score
            });
        }

        /// <summary>
        /// The score is base + cross + pair. Base is n²·100 for n groups. Cross is ranks·files·400.
        /// Pair is 200 per whole pair of groups on the same axis. For 2 rank groups and 1 file
        /// group: 900 + 800 + 200 = 1900.
        /// </summary>
        public virtual int CalculateScore(BoardMatchEvent e)
        {
            Log.Debug($"Zen.Board.CalculateScore({e})");

            int rankCount = 0;
            int fileCount = 0;

            int score = 0;
            int matchCount = e.Matches.Count;

            int points = matchCount * matchCount * 100;
            Log.Debug($"Zen.Board.CalculateScore() base points={points} for matchCount={matchCount}");           
            score += points;

            foreach (List<string> match in e.Matches) 
            {
                // Any axis other than File is counted as a rank.
                if (e.Board.MatchAxis(match) == BoardAxis.File) 
                {
                    fileCount++;
                } 
                else 
                {
                    rankCount++;
                }                
            }

            points = rankCount * fileCount * 400;
            score += points;

            Log.Debug($"Zen.Board.CalculateScore() cross points={points} for rankCount={rankCount}, fileCount={fileCount}");

            // rankCount / 2 is already integer division, so an odd count drops its remainder; 3
            // ranks give 1 pair, or 200 points.
            points = Mathf.FloorToInt(rankCount / 2) * 200;
            points += Mathf.FloorToInt(fileCount / 2) * 200;
            score += points;

            Log.Debug($"Core.Board.CalculateScore() pair points={points} for rankCount={rankCount}, fileCount={fileCount}, total score={score}");
            return score;
        }
    }
}

/*
 * Turns each BoardMatchEvent into points. It adds the points and the match count to the player,
 * and the match count to the campaign level, then raises a BoardScoreEvent. The score is built in
 * three parts. The base part grows with the square of the match count. A crossing bonus multiplies
 * the rank and file counts. A pair bonus is given for every two matches on one axis.
 */
using BRIREVAN.Boards;
using BRIREVAN.Events;

using UnityEngine;

namespace BRIREVAN.Boards.Booby {
  public class BoardScore : EventHandler {

    public BoardScore() : base() {}

    #region EventHandler
    /// <inheritdoc />
    public override void SubscribeEvents() {
      Events.AddListener<BoardMatchEvent>(OnBoardMatch);
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
    }
    #endregion // EventHandler

    #region Leaf Methods
    /// <summary>
    /// Adds the score for the matches to the player and level.
    /// </summary>
    /// <remarks>
    /// Raises a BoardScoreEvent.
    /// </remarks>
    protected virtual void OnBoardMatch(BoardMatchEvent e) {
      Log.Debug($"Booby.Board.OnBoardMatch({e})");

      BRIREVAN.Campaigns.ICampaign campaign = e.Campaign;
      BRIREVAN.Players.IPlayer player = campaign.Player;

      int score = CalculateScore(e);

      player.Score += score;
      player.Matches += e.Matches.Count;
      campaign.Level.Matches += e.Matches.Count;

      // This is raised after the player and level totals are updated, so listeners see totals that
      // include this score.
      Events.Raise(new BoardScoreEvent() { Board = e.Board, Campaign = e.Campaign, Player = player, Score = score });
    }
    #endregion

    #region Booby
    public virtual int CalculateScore(BoardMatchEvent e) {
      Log.Debug($"Booby.Board.CalculateScore({e})");

      // calculate score:
      // 100 points times the square of the match count
      int rankCrossCount = 0;
      int fileCrossCount = 0;
      int multiCrossBonus = 0;

      var matchCount = e.Matches.Count;
      int totalScore = matchCount * matchCount * 100;
      Log.Debug($"Booby.Board.CalculateScore() base points={totalScore} for matchCount={matchCount}");

      // 400 points for each rank and file match crossing
      foreach (var regions in e.Matches) {
        // Any axis other than File is counted as a rank match.
        if(e.Board.MatchAxis(regions) == BoardAxis.File) {
          fileCrossCount++;
        }
        else {
          rankCrossCount++;
        }
      }
      // For example, with 3 matches, 2 on file and 1 on rank: base 900, crossing 1*2*400 = 800.
      multiCrossBonus = rankCrossCount * fileCrossCount * 400;
      totalScore += multiCrossBonus;
      Log.Debug($"Booby.Board.CalculateScore() cross points={multiCrossBonus} for rankCount={rankCrossCount}, fileCount={fileCrossCount}");

      // each pair of matches on the same axis scores 200 points
      multiCrossBonus = Mathf.FloorToInt(rankCrossCount / 2) * 200;
      multiCrossBonus += Mathf.FloorToInt(fileCrossCount / 2) * 200;
      totalScore += multiCrossBonus;
      Log.Debug($"Booby.Board.CalculateScore() pair points={multiCrossBonus} for rankCount={rankCrossCount}, fileCount={fileCrossCount}, total score={totalScore}");

      return totalScore;
    }
    #endregion  // Booby
  }
}

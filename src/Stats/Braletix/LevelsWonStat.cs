/*
 * Tallies level outcomes whenever a board levels up. The handler's own stat counts levels the
 * player won. Six extra Int stats built in OnEnable track Braletix wins, design scores reached,
 * perfect scores, moves made and each side's best winning score. Every stat is announced with
 * StatRegisterEvent and changed only while CanAdd allows.
 */
using System.Linq;
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Extensions;
using BRIREVAN.Players.Braletix;
using BRIREVAN.Products;

namespace BRIREVAN.Stats.Braletix {
  /// <summary>
  /// Levels you won
  /// </summary>
  [StatHandler(Id = "LevelsWon", Title = "Levels you won", Kind = StatKind.Int, ProductCode = ProductCode.Braletix)]
  public class LevelsWonStat : StatHandler {
    /// <summary>
    /// Stat
    /// </summary>
    private Stat levelsBraletixWonStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat perfectScoresStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat designScoresStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat numberOfMovesStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat playerHighScoreStat;

    /// <summary>
    /// Stat
    /// </summary>
    private Stat braletixHighScoreStat;

    #region MonoBehaviour functions

    /// <summary>
    /// On Enable
    /// </summary>
    protected override void OnEnable() {
      Log.Debug(string.Format("LevelsWonStat.OnEnable()"));
      // The base enable runs before the stats exist. Each enable builds new zeroed Stat objects
      // and raises their registration again. Kind must be Int, because Add(int) and
      // AssignStatIfMax(int) throw for any other kind.
      base.OnEnable();

      levelsBraletixWonStat = new Stat {
        Id = "LevelsBraletixWon",
        Title = "Levels Braletix won",
        Kind = StatKind.Int,
      };

      perfectScoresStat = new Stat {
        Id = "PerfectScores",
        Title = "Perfect scores",
        Kind = StatKind.Int,
      };

      designScoresStat = new Stat {
        Id = "DesignScores",
        Title = "Design scores",
        Kind = StatKind.Int,
      };

      numberOfMovesStat = new Stat {
        Id = "NumberOfMoves",
        Title = "Number of moves",
        Kind = StatKind.Int,
      };

      playerHighScoreStat = new Stat {
        Id = "PlayerHighScore",
        Title = "High score",
        Kind = StatKind.Int,
      };

      braletixHighScoreStat = new Stat {
        Id = "BraletixHighScore",
        Title = "Braletix's high score",
        Kind = StatKind.Int,
      };

      Events.Raise(new StatRegisterEvent { Stat = levelsBraletixWonStat, });
      Events.Raise(new StatRegisterEvent { Stat = perfectScoresStat, });
      Events.Raise(new StatRegisterEvent { Stat = designScoresStat, });
      Events.Raise(new StatRegisterEvent { Stat = numberOfMovesStat, });
      Events.Raise(new StatRegisterEvent { Stat = playerHighScoreStat, });
      Events.Raise(new StatRegisterEvent { Stat = braletixHighScoreStat, });
    }

    public override void SubscribeEvents() {
      Log.Debug(string.Format("LevelsWonStat.SubscribeEvents()"));
      Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
    }

    public override void UnsubscribeEvents() {
      Log.Debug(string.Format("LevelsWonStat.UnsubscribeEvents()"));
      Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
    }

    #endregion

    #region Events

    /// <summary>
    /// On Levels up
    /// </summary>
    /// <param name="e"></param>
    private void OnBoardLevelUp(BoardLevelUpEvent e) {
      Log.Debug(string.Format("LevelsWon.OnBoardLevelUp(e: {0})", e));
      if (!CanAdd()) { return; }

      // The campaign's Player is compared against the last entry of Players, which the comment
      // below treats as Braletix. Both casts need the Braletix Player type.
      Player player = (Player)e.Campaign.Player;
      Player playerLast = (Player)e.Campaign.Players.Last();
      
      // If the braletix's score is greater than or equal to player's
      if (playerLast.Score >= player.Score) {
        // Ties go to Braletix: with scores of 40 and 40, Braletix's win count rises, and only
        // Braletix's high score can change.
        levelsBraletixWonStat.Add(1);
        braletixHighScoreStat.AssignStatIfMax(playerLast.Score);
      }
      else {
        // Stat is the handler's own LevelsWon stat. The player's high score is replaced only when
        // the new score is strictly higher, as AssignStatIfMax checks.
        Stat.Add(1);
        playerHighScoreStat.AssignStatIfMax(player.Score);
      }

      if (player.Score >= e.Campaign.Level.DesignScore) {
        designScoresStat.Add(1);
      }

      // A perfect score needs the design score reached with neither the Grab nor the Sacrifice
      // flag set in PlayerStats, so every perfect score is also counted in designScoresStat.
      if (!player.PlayerStats.HasFlag(PlayerStats.Grab) && !player.PlayerStats.HasFlag(PlayerStats.Sacrifice) && player.Score >= e.Campaign.Level.DesignScore) {
        perfectScoresStat.Add(1);
      }

      // Turn less one is added, so a level at Turn 13 adds 12 moves, and a Turn of 0 would
      // subtract one.
      int numberOfMoves = e.Campaign.Level.Turn - 1; 
      numberOfMovesStat.Add(numberOfMoves);
    }

    #endregion
  }
}

/*
 * Shows the level-up panel and plays a three-star badge sequence when a level ends, driven by game
 * and board state events and by campaign progress flags. A GameState.LevelUp event always triggers
 * the panel, while a board GameOver or LevelingUp event does so only when the current product code
 * is in the productCodes mask. ToggleLevelUpPanel checks the application mode, starts
 * AnimateLevelUp, activates the panel and destroys the menu panel. AnimateLevelUp compares the
 * first and last campaign players' scores to decide whether the badge shows, then lights each
 * earned star and raises tip events, waiting one star animation after each lit star.
 */
using System.Collections;
using System.Linq;
using BRIREVAN.Boards;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Localization;
using BRIREVAN.Players;
using BRIREVAN.Products;
using BRIREVAN.Tips;
using BRIREVAN.UI;

using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Huds {
  public class HudActions: EventHandler {
    /// <summary>
    /// Flag set tested in OnBoardState; a product whose bit is not set never gets the panel from
    /// board events, though a GameState.LevelUp event still shows it.
    /// </summary>
    [BitMask(typeof(ProductCode))]
    public ProductCode productCodes;
    public LevelBadge levelBadge;
    public GameObject   menuPanel;
    public GameObject   levelUpPanel;

    public IBoard Board => (IBoard) Game.Controller;

    public CampaignProgress CampaignProgress => CampaignProgress.Instance;

    public override void SubscribeEvents() {
      Log.Debug($"HudActions.SubscribeEvents() this={this}");

      Events.AddListener<GameStateEvent>(OnGameState);
      Events.AddListener<BoardStateEvent>(OnBoardState);

    }


    public override void UnsubscribeEvents() {
      Log.Debug($"HudActions.UnsubscribeEvents() this={this}");

      Events.RemoveListener<GameStateEvent>(OnGameState);
      Events.RemoveListener<BoardStateEvent>(OnBoardState);
    }

    protected void ToggleLevelUpPanel(bool show) {
      Log.Debug($"HudActions.ToggleLevelUpPanel(show: {show})");
      // Outside ApplicationMode.Normal nothing happens: no animation, no panel change, no menu
      // removal.
      if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
        return;
      }
      if (show) {
        // The badge coroutine starts before the panel null check, so it runs even with no
        // levelUpPanel assigned; a hide call never starts it.
        StartCoroutine(AnimateLevelUp());
      }
      if (levelUpPanel != null) {
          // toggle levelUpPanel
          if (levelUpPanel.activeSelf != show) {
             Log.Debug($"HudActions.ToggleLevelUpPanel(show: {show}) toggling levelUpPanel");
             levelUpPanel.SetActive(show);
          }
        // remove menuPanel
        if (menuPanel != null) {
          if (show) {  
            Log.Debug($"HudActions.ToggleLevelUpPanel(show: {show}) removing menuPanel");
            // After DestroyImmediate, Unity's overloaded equality makes menuPanel compare equal to
            // null, so later calls take the logging branch below; the menu is only removed when
            // levelUpPanel is assigned.
            DestroyImmediate(menuPanel.gameObject);
          }
        }
        else {
          Log.Debug($"HudActions.ToggleLevelUpPanel(show: {show}) menuPanel is null");

        }

      }
      else {
        Log.Debug($"HudActions.ToggleLevelUpPanel(show: {show}) no level up panel, skipping menuPanel removal");
      }
    }

    protected virtual void OnGameState(GameStateEvent e) {
      switch (e.State) {
        case GameState.New:
          break;
        case GameState.Ready:
          break;
        case GameState.LevelUp:
          Log.Debug($"HudActions.OnGameState() GameState.LevelUp");
          // If a board event for the same level also calls ToggleLevelUpPanel, each call starts
          // its own AnimateLevelUp coroutine.
          ToggleLevelUpPanel(true);
          break;
        case GameState.NewLevel:
          break;
        case GameState.GameOver:
          break;
      }
    }

    protected virtual void OnBoardState(BoardStateEvent e) {
      switch (e.State) {
        case BoardState.GameOver:
          Log.Debug($"HudActions.OnBoardState({e}) level up panel activation check by product");
          // HasFlag is true only when every bit of the current product code is set in the mask;
          // with a mask of A|B, product A passes and product C does not.
          var productAllowsLevelUp = productCodes.HasFlag(Product.ProductCode);
          if (productAllowsLevelUp) {
            ToggleLevelUpPanel(true);
          }
          break;
        case BoardState.LevelingUp:
          Log.Debug($"HudActions.OnBoardState({e}) level up panel activation check by product");
          productAllowsLevelUp = productCodes.HasFlag(Product.ProductCode);
          if (productAllowsLevelUp) {
            ToggleLevelUpPanel(true);
          }

          break;
      }
    }

    protected virtual IEnumerator AnimateLevelUp() {
      Log.Debug($"HudActions.AnimateLevelUp()");
      var humanWon = true;
      try {
        // The first player is taken as the human and the last as the opponent; with a single
        // player both are the same, scores tie and humanWon becomes false, while an empty list
        // makes First throw, which is caught and leaves humanWon true.
        var PlayerHuman = Game.Campaign.Players.First();
        var PlayerBraletix  = Game.Campaign.Players.Last();
        if (PlayerHuman.Score <= PlayerBraletix.Score) {
          humanWon = false;
        }
      }
      catch (System.Exception ex) {
        Log.Debug($"HudActions.AnimateLevelUp() failed to find players {ex}");
      }
      // The badge is hidden unless the human score is strictly higher, but the star steps below
      // still run on the hidden badge.
      levelBadge.gameObject.SetActive(humanWon);

      // All three star waits use star1's duration.
      var durationStars = levelBadge.star1.animationDuration;
      // first star
      if (CampaignProgress.Current.HasFlag(CampaignProgressFlags.LevelComplete)) { // Human won
        Log.Debug($"HudActions.AnimateLevelUp() level complete and Human won");
        levelBadge.star1.On = true;
        // wait for star animation
        yield return WaitFor.Seconds(durationStars);
        // Reached only when LevelComplete is set, so this message covers a completed level that
        // lacks the DesignScore flag.
        if (!CampaignProgress.Current.HasFlag(CampaignProgressFlags.DesignScore)) { // Human won without reaching target score
          // display message 
          var message = LocalizedTextIO.Text(LocalizationKey.LevelUpHuman, "Target score not met.").Text;
          var tip     = new Tip {
            Text = message
          };
          // Handled is set because HudPrompt ignores tip commands whose Handled flag is false.
          Events.Raise(new TipDisplayCommandEvent {
              Handled = true,
              Tip     = tip
            }
          );
        }
      }
      else {
        Log.Debug($"HudActions.AnimateLevelUp() level not complete or Braletix won");
      }

      // second Star
      if (CampaignProgress.Current.HasFlag(CampaignProgressFlags.DesignScore)) {
        Log.Debug($"HudActions.AnimateLevelUp() target score");
        levelBadge.star2.On = true;
        var message = LocalizedTextIO.Text(LocalizationKey.LevelUpTargetScore, "Target Score!").Text;
        var tip     = new Tip {
          Text = message
        };
        Events.Raise(new TipDisplayCommandEvent {
            Handled = true,
            Tip     = tip
          }
        );
        // wait for star animation
        yield return WaitFor.Seconds(durationStars);
      }
      else {
        Log.Debug($"HudActions.AnimateLevelUp() design score not met or Braletix won");
      }
      // third Star
      if (CampaignProgress.Current.HasFlag(CampaignProgressFlags.PerfectLevel)) {
        Log.Debug($"HudActions.AnimateLevelUp() perfect game");
        levelBadge.star3.On = true;
        var message = LocalizedTextIO.Text(LocalizationKey.LevelUpPerfectGame, "Perfect Game!").Text;
        var tip     = new Tip {
          Text = message
        };
        Events.Raise(new TipDisplayCommandEvent {
            Handled = true,
            Tip     = tip
          }
        );
        // wait for star animation
        yield return WaitFor.Seconds(durationStars);
      }
      else {
        Log.Debug($"HudActions.AnimateLevelUp() not a perfect game");
      }
    }
  }
}

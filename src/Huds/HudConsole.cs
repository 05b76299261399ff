/*
 * Appends a line to a TextMeshPro text for each board score and board hand event, building a
 * running log on screen.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Poker;
using TMPro;

using UnityEngine;

namespace BRIREVAN.Huds {
  [RequireComponent(typeof(TextMeshProUGUI))]
  public class HudConsole: EventHandler {
    public string scoreFormat = "{0:n0}";
    private TextMeshProUGUI text;

    protected override void OnEnable() {
      base.OnEnable();

      text = gameObject.GetComponent<TextMeshProUGUI>();
    }

    public override void SubscribeEvents() {
      Log.Debug($"HudConsole.SubscribeEvents() this={this}");

      Events.AddListener<GameStateEvent>(OnGameState);
      Events.AddListener<BoardScoreEvent>(OnBoardScore);
      Events.AddListener<BoardHandEvent>(OnBoardHand);
    }

    public override void UnsubscribeEvents() {
      Log.Debug($"HudConsole.UnsubscribeEvents() this={this}");

      Events.RemoveListener<GameStateEvent>(OnGameState);
      Events.RemoveListener<BoardScoreEvent>(OnBoardScore);
      Events.RemoveListener<BoardHandEvent>(OnBoardHand);
    }

    void OnBoardHand(BoardHandEvent e) {
      Log.Debug($"Poker.CampaignProgressBar.OnBoardHand({e})");
      // Shows only the hand's Id.
      var str = string.Format($"{e.Hand.Id}");
      UpdateConsole(str);
    }

    protected virtual void OnBoardScore(BoardScoreEvent e) {
      Log.Debug($"HudConsole.OnBoardScore({e})");
      // A score of 12345 prints "Score 12,345" with the default format in an English culture.
      var str = $"Score {string.Format(scoreFormat, e.Score)}";
      UpdateConsole(str);
    }

    protected virtual void OnGameState(GameStateEvent e) {
      Log.Debug($"HudConsole.OnGameState({e})");
      switch (e.State) {
        case GameState.LevelUp:
          break;
        case GameState.NewLevel:
          break;
        case GameState.GameOver:
          break;
      }
    }

    private void UpdateConsole(string message) {
      Log.Debug($"HudConsole.UpdateText(text: {text}) Game.State={Game.State}");
      // The log is never trimmed, so it grows with each event; when the text starts empty its
      // first line is blank.
      text.text = text.text + "\n" + message;
    }
  }
}

/*
 * Shows tips, commentary and game state messages on a MessageText and hides it at Ready and
 * NewLevel. Tip and commentary commands are acted on only when Handled is true. A single Tip takes
 * precedence over a Tips list, and a command with neither hides the message. Tips from a list can
 * also trigger a shake by name plus any shake or ping actions carried by the tip or by the event.
 */
using DG.Tweening;

using BRIREVAN.Actions;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using BRIREVAN.Tips;
using BRIREVAN.UI;

using UnityEngine;

namespace BRIREVAN.Huds {
  [RequireComponent(typeof(MessageText))]
  public class HudPrompt: EventHandler {
    protected MessageText        messageText;
    /// <summary>
    /// One ShakePosition instance is reused for every tip shake.
    /// </summary>
    protected ShakePosition      shake = new ShakePosition();

    protected override void OnEnable() {
      Log.Debug($"HudPrompt.OnEnable()");
      base.OnEnable();
      messageText = GetComponent<MessageText>();
      messageText.Hide();
    }

    public override void SubscribeEvents() {
      Log.Debug($"HudPrompt.SubscribeEvents() this={this}");
      Events.AddListener<GameStateEvent>(OnGameState);
      Events.AddListener<TipDisplayCommandEvent>(OnTipDisplayCommand);
      Events.AddListener<CommentaryDisplayCommandEvent>(OnCommentaryDisplayCommand);
    }

    public override void UnsubscribeEvents() {
      Log.Debug($"HudPrompt.UnsubscribeEvents() this={this}");
      Events.RemoveListener<GameStateEvent>(OnGameState);
      Events.RemoveListener<TipDisplayCommandEvent>(OnTipDisplayCommand);
      Events.RemoveListener<CommentaryDisplayCommandEvent>(OnCommentaryDisplayCommand);
    }

    void OnCommentaryDisplayCommand(CommentaryDisplayCommandEvent e) {
      // Unhandled commands are ignored entirely; a handled one with empty commentary hides the
      // text.
      if (e.Handled) {
        Log.Debug($"HudPrompt.OnCommentaryDisplayCommand(e: {e})");
        if (!string.IsNullOrEmpty(e.Commentary)) {
          StartCoroutine(messageText.AnimateMessage(e.Commentary));
        }
        else {
          messageText.Hide();
        }
      }
    }

    void OnTipDisplayCommand(TipDisplayCommandEvent e) {
      if (e.Handled) {
        Log.Debug($"HudPrompt.OnTipDisplayCommand(e: {e})");
        if (e.Tip != null) {
          Log.Verbose($"HudPrompt.OnTipDisplayCommand(e: {e}) displaying e.Tip.Text {e.Tip.Text}");

          StartCoroutine(messageText.AnimateMessage(e.Tip.Text));
        }
        else if (e.Tips != null) {
          // An index past the list end changes nothing: the current message is neither replaced
          // nor hidden.
          if (e.Index < e.Tips.Count) {
            string formattedTip;
            var tip = e.Tips[e.Index];
            if (tip.Kind == TipKind.Tip) {
              // Plain tips get a position suffix, so index 0 of 3 shows "text [1/3]"; other kinds
              // show their text alone.
              formattedTip = $"{tip.Text} [{e.Index + 1}/{e.Tips.Count}]";
            }
            else {
              formattedTip = tip.Text;
            }

            Log.Verbose($"HudPrompt.OnTipDisplayCommand(e: {e}) displaying formattedTip {formattedTip}");
            
            StartCoroutine(messageText.AnimateMessage(formattedTip));
            // Every kind except Tutorial shakes the message object by name; the tip's and the
            // event's own shake and ping actions run as well.
            if (tip.Kind != TipKind.Tutorial) {
              shake.ByName(messageText.gameObject.name);
            }
            if (tip.Shake != null) {
              StartCoroutine(tip.Shake.Execute());
            }
            if (tip.Ping != null) {
              StartCoroutine(tip.Ping.Execute());
            }
            if (e.Shake != null) {
              StartCoroutine(e.Shake.Execute());
            }
            if (e.Ping != null) {
              StartCoroutine(e.Ping.Execute());
            }
          }
        }
        else {
          Log.Verbose($"HudPrompt.OnTipDisplayCommand(e: {e}) hiding message text");

          messageText.Hide();
        }
      }
    }

    protected virtual void OnGameState(GameStateEvent e) {
      switch (e.State) {
        case GameState.Ready:
          Log.Verbose($"HudPrompt.OnGameState(e: {e}) hiding message text");
          messageText.Hide();
          break;
        case GameState.LevelUp:
          Log.Debug($"HudPrompt.OnGameState(e: {e}) LevelUp");
          // The second argument is the fallback text used by LocalizedTextIO.Text.
          var localizedText = LocalizedTextIO.Text(LocalizationKey.LevelUp, "Level up!");
          StartCoroutine(messageText.AnimateMessage(localizedText.Text));
          break;
        case GameState.NewLevel:
          Log.Verbose($"HudPrompt.OnGameState(e: {e}) hiding message text");
          messageText.Hide();
          break;
        case GameState.GameOver:
          Log.Verbose($"HudPrompt.OnGameState(e: {e}) setting GameOver text");
          localizedText = LocalizedTextIO.Text(LocalizationKey.GameOver, "Game over");
          StartCoroutine(messageText.AnimateMessage(localizedText.Text));
          break;
      }
    }
  }
}

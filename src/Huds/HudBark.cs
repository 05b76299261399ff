/*
 * Shows scores and hints on a bark MessageText and spawns floating score popups. BoardScore events
 * that carry a GameObject spawn a pooled popup at that object's canvas position, tween it toward
 * the ScoreText and recycle it after its animation; events without one are queued. Update starts
 * DisplayScores whenever the queue has items and no run is active, and the coroutine shows one
 * queued score per second, clearing its handle when the queue empties so a later Update can
 * restart it. Board states Ready and LevelBonusDone switch a short-circuit mode that collapses the
 * queue to its newest event and skips waits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using BRIREVAN.Colors;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Products;
using BRIREVAN.UI;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Huds {
  [RequireComponent(typeof(MessageText))]
  public class HudBark: EventHandler {
    /// <summary>
    /// Filled only by OnBoardScore for events without a GameObject and drained only by
    /// DisplayScores.
    /// </summary>
    public Queue<BoardScoreEvent> scoreDisplayQueue = new Queue<BoardScoreEvent>();

    /// <summary>
    /// Pool key built from the product code; FillObjectPool creates the pool and OnBoardScore
    /// spawns from it under the same key.
    /// </summary>
    public string MessageTextAsset => $"{Product.ProductCode}/TextBark";
    public string scoreFormat = "{0:n0}";

    private MessageText        hudBarkText;
    /// <summary>
    /// Non-null while DisplayScores runs; Update uses this to avoid starting a second coroutine.
    /// </summary>
    private IEnumerator        displayScoresHandler;
    private Color              defaultColor;
    private Canvas             mainCanvas;
    /// <summary>
    /// Set true on LevelBonusDone and false on Ready; read by DisplayScores and Recycle.
    /// </summary>
    private bool               shortCircuitAnimations;

    protected override void OnEnable() {
      Log.Debug($"HudBark.OnEnable()");
      base.OnEnable();
      hudBarkText         = GetComponent<MessageText>();
      hudBarkText.Message = string.Empty;
      defaultColor        = hudBarkText.Color;
      // The pool is filled again on every ObjectPoolCreateEvent.
      FillObjectPool();
      var mainCanvasGO = GameObject.Find("Scene/Canvas");
      if (mainCanvasGO == null) {
        Log.Error($"HudBark.Start() failed to find MainCanvas gameObject");
      }

      mainCanvas = mainCanvasGO.GetComponent<Canvas>();
      if (mainCanvas == null) {
        Log.Error($"HudBark.Start() failed to find MainCanvas");
      }
    }

    private void Update() {
      
      if (scoreDisplayQueue != null
          && scoreDisplayQueue.Count > 0
          && displayScoresHandler == null) {
        displayScoresHandler = DisplayScores();
        StartCoroutine(displayScoresHandler);
      }
    }

    protected void FillObjectPool() {
      Log.Debug($"HudBark.FillObjectPool()");

      if (ObjectPool != null) {
        ObjectPool.CreatePool(MessageTextAsset, 8);
      }
      else {
        Log.Error($"HudBark.FillObjectPool() ObjectPool not found in scene");
      }
    }

    public override void SubscribeEvents() {
      Log.Debug($"HudBark.SubscribeEvents() this={this}");
      Events.AddListener<GameStateEvent>(OnGameState);
      Events.AddListener<BRIREVAN.Events.UI.HudBarkEvent>(OnHudBark);
      Events.AddListener<BoardScoreEvent>(OnBoardScore);
      Events.AddListener<BRIREVAN.Events.UI.PointerEnterEvent>(OnPointerEnter);
      Events.AddListener<BRIREVAN.Events.UI.PointerExitEvent>(OnPointerExit);
      Events.AddListener<ObjectPoolCreateEvent>(OnObjectPoolCreate);
      Events.AddListener<BoardStateEvent>(OnBoardState);
    }

    public override void UnsubscribeEvents() {
      Log.Debug($"HudBark.UnsubscribeEvents() this={this}");
      Events.RemoveListener<GameStateEvent>(OnGameState);
      Events.RemoveListener<BRIREVAN.Events.UI.HudBarkEvent>(OnHudBark);
      Events.RemoveListener<BoardScoreEvent>(OnBoardScore);
      Events.RemoveListener<BRIREVAN.Events.UI.PointerEnterEvent>(OnPointerEnter);
      Events.RemoveListener<BRIREVAN.Events.UI.PointerExitEvent>(OnPointerExit);
      Events.RemoveListener<ObjectPoolCreateEvent>(OnObjectPoolCreate);
      Events.RemoveListener<BoardStateEvent>(OnBoardState);
    }

    protected virtual void OnBoardState(BoardStateEvent e) {
      switch (e.State) {
        case BoardState.Ready:
          Log.Debug($"HudBark.OnBoardState() e.State {e.State}, shortCircuitAnimations=false");
          shortCircuitAnimations = false;
          break;
        case BoardState.LevelBonusDone:
          Log.Debug($"HudBark.OnBoardState() e.State {e.State}, shortCircuitAnimations=true");
          shortCircuitAnimations = true;
          break;
      }
    }

    protected virtual void OnObjectPoolCreate(ObjectPoolCreateEvent e) {
      Log.Debug($"HudBark.OnObjectPoolCreate({e})");
      FillObjectPool();
    }

    protected virtual void OnHudBark(BRIREVAN.Events.UI.HudBarkEvent e) {
      Log.Debug($"HudBark.OnHudBarkEvent({e})");
      hudBarkText.Color = defaultColor;
      UpdateText(string.Format($"{e.BarkText}"));
    }

    protected virtual void OnBoardScore(BoardScoreEvent e) {
      Log.Debug($"HudBark.OnBoardScore({e})");

      if (e.GameObject != null) {
        // is score, hand, match
        Log.Debug($"HudBark.OnBoardScore({e}) GameObject.transform.localPosition={e.GameObject.transform.localPosition}");
        // The popup is parented to the main canvas with centred anchors and pivot, so the
        // converted anchored position is measured from the canvas centre.
        var scorePopup = ObjectPool.Spawn(MessageTextAsset).GetComponent<MessageText>();
        scorePopup.transform.SetParent(mainCanvas.gameObject.transform);
        
        scorePopup.transform.localScale    = Vector3.one;
        scorePopup.transform.localRotation = Quaternion.identity;
        var rt = (RectTransform)scorePopup.transform;
        rt.anchorMin        = new Vector2(0.5f, 0.5f);
        rt.anchorMax        = new Vector2(0.5f, 0.5f);
        rt.pivot            = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = mainCanvas.WorldToCanvasAnchoredPosition(e.GameObject.transform.position);
        
        var str = string.Format(scoreFormat, e.Score);
        scorePopup.Color = e.Player.Color;
        Vector3 scorePosition;
        var scoreText = mainCanvas.GetComponentInChildren<ScoreText>();
        if (scoreText != null) {
          scorePosition = mainCanvas.WorldToCanvasAnchoredPosition(scoreText.transform.position);
        }
        else {
          // With no ScoreText the popup moves toward the local origin instead.
          scorePosition = Vector3.zero;
          Log.Error($"HudBark.OnBoardScore() failed to find scoreText, setting location at center");
        }
        var duration = scorePopup.animationConfiguration.fadeInDuration + 
                       scorePopup.animationConfiguration.holdDuration +
                       scorePopup.animationConfiguration.fadeOutDuration;
        // Example: fade-in 0.5, hold 1 and fade-out 0.5 give a 3 second move, while Recycle
        // returns the popup to the pool after the unscaled 2 seconds.
        duration *= 1.5f;
        scorePopup.OnUpdate(str);
        scorePopup.transform.DOLocalMove(scorePosition, duration);
        Log.Verbose($"HudBark.OnBoardScore() fadeInDuration {scorePopup.animationConfiguration.fadeInDuration}, holdDuration {scorePopup.animationConfiguration.holdDuration}, fadeOutDuration {scorePopup.animationConfiguration.fadeOutDuration}");
        StartCoroutine(Recycle(scorePopup));
      } else {
        // Scores without a source object are shown one at a time on the bark text instead of as
        // popups.
        scoreDisplayQueue.Enqueue(e);
      }
    }

    private IEnumerator DisplayScores() {
      Log.Debug($"HudBark.DisplayScores)");
      var secondsToWait = 1f;
      while (scoreDisplayQueue.Count > 0) {
        BoardScoreEvent scoreEvent = null;
        // In short-circuit mode only the newest queued event is shown; with five queued, four are
        // dropped and the loop ends after one pass.
        if (shortCircuitAnimations) {
          Log.Debug($"HudBark.DisplayScores() shortCircuitAnimations clearing queue");
          scoreEvent             = scoreDisplayQueue.Last();
          scoreDisplayQueue.Clear();
        }
        else {
          scoreEvent = scoreDisplayQueue.Dequeue();
        }
        Log.Debug($"HudBark.DisplayScores() processing score event {scoreEvent}, remaining queue count {scoreDisplayQueue.Count}");
        // Skipped events take no wait, so the next queued score is shown at once.
        if (scoreEvent.Score == 0 && scoreEvent.Player.Matches == 0) {
          Log.Debug($"HudBark.DisplayScores() skipping bark for score = {scoreEvent.Score}, matches = {scoreEvent.Player.Matches}");
          continue;
        }

        var str = string.Empty;
        hudBarkText.Color = scoreEvent.Player.Color;
        hudBarkText.OnUpdate(str);
        if (scoreEvent.label == null) {
          str = string.Format(scoreFormat, scoreEvent.Score);
        }
        else {
          // The label is prefixed with no separator; label "Pair " and score 1500 give "Pair
          // 1,500" in an English culture.
          str = scoreEvent.label + string.Format(scoreFormat, scoreEvent.Score);
        }
        hudBarkText.Color = scoreEvent.Player.Color;
        hudBarkText.OnUpdate(str);
        if (!shortCircuitAnimations) {
          yield return WaitFor.Seconds(secondsToWait);
        }
        else {
          Log.Debug($"HudBark.DisplayScores() shortCircuitAnimations");
        }
      }
      // Events enqueued while the coroutine waits are picked up by the same loop; only after the
      // queue empties is the handle released for Update.
      displayScoresHandler = null;
    }

    protected virtual IEnumerator Recycle(MessageText mt) {
      var duration = mt.animationConfiguration.fadeInDuration 
                     + mt.animationConfiguration.holdDuration 
                     + mt.animationConfiguration.fadeOutDuration;
      // The mode is read when Recycle starts, so popups spawned during the level bonus go back to
      // the pool at once.
      if (!shortCircuitAnimations) {
        yield return WaitFor.Seconds(duration);
      }
      else {
        Log.Debug($"HudBark.Recyle(mt: {mt}) shortCircuitAnimations");
      }

      ObjectPool.Recycle(mt.gameObject);
    }

    protected virtual void OnPointerEnter(BRIREVAN.Events.UI.PointerEnterEvent e) {
      Log.Debug($"HudBark.OnPointerEnter({e})");
      hudBarkText.Color = defaultColor;
      UpdateText(string.Format($"{e.Hint}"));
    }

    protected virtual void OnPointerExit(BRIREVAN.Events.UI.PointerExitEvent e) {
      Log.Debug($"HudBark.OnPointerExit({e})");
        hudBarkText.OnUpdate(string.Empty);
    }

    protected virtual void OnGameState(GameStateEvent e) {
      Log.Debug($"HudBark.OnGameState({e})");
      switch (e.State) {
        case GameState.LevelUp:
        case GameState.NewLevel:
        case GameState.GameOver:
          hudBarkText.OnUpdate(string.Empty);
          break;
      }
    }

    private void UpdateText(string text) {
      Log.Debug($"HudBark.UpdateText(text: {text}) Game.State={Game.State}");
      // Hints and barks are dropped during GameOver and LevelUp; OnGameState blanks the text on
      // entering those states.
      if (Game.State != GameState.GameOver && Game.State != GameState.LevelUp) {
        hudBarkText.OnUpdate(text);
      }
    }
  }
}

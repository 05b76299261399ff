using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using AutoMotion;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Extensions;
using BRIREVAN.Serializers;
using BRIREVAN.Tips;

namespace BRIREVAN.Boards.Braletix
{
    /// <summary>
    /// Custom behaviour component used by the game created on this BRIREVAN template.
    /// It provides hints for moves on the game board.
    /// It inherits from BRIREVAN.Boards.BoardHint, an abstract class (and MonoBehaviour).
    /// </summary>
    public class BoardHint : BRIREVAN.Boards.BoardHint
    {
        /// <summary>
        /// The tint applied to a Void target during a hint. The field below starts at the same
        /// value and is overwritten with the real colour before each tint.
        /// </summary>
        public Color ClawHintColor = new Color(0.0627451f, 0.92156863f, 0.0627451f, 1f);
        protected Color originalClawColor = new Color(0.0627451f, 0.92156863f, 0.0627451f, 1f);

        /// <summary>
        /// Subscribe to the events used by this component
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Braletix.BoardHint.SubscribeEvents() this={0}", this));
            base.SubscribeEvents();

            // Each listener added here must be removed in UnsubscribeEvents, or a pooled instance
            // keeps handling events.
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
            Events.AddListener<BoardInvalidMoveEvent>(OnBoardInvalidMove);
            Events.AddListener<TokenSacrificeEvent>(OnTokenSacrifice);
            Events.AddListener<TokenGrabEvent>(OnTokenGrab);
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.AddListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.AddListener<SkipTutorialCommandEvent>(OnSkipTutorialCommand);
        }

        /// <summary>
        /// Unsubscribe to the events used by this component
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Braletix.BoardHint.UnsubscribeEvents() this={0}", this));
            base.UnsubscribeEvents();

            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
            Events.RemoveListener<BoardInvalidMoveEvent>(OnBoardInvalidMove);
            Events.RemoveListener<TokenSacrificeEvent>(OnTokenSacrifice);
            Events.RemoveListener<TokenGrabEvent>(OnTokenGrab);
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.RemoveListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.RemoveListener<SkipTutorialCommandEvent>(OnSkipTutorialCommand);
        }

        #region Tips
        /// <summary>
        /// Show the initial tutorial tip, if the game's Show Tips Preference is currently true,
        /// </summary>
        protected bool ShowTutorialTipInitialize()
        {
            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipInitialize() tutorial tip count={0}, index={1}",
                TutorialTips.Count, TutorialTipIndex));

            // With tips turned off, an active tutorial is ended and the preference warning is
            // shown. Returning true means a tip was shown, so callers skip their fallback.
            if (!Game.ShowTips)
            {
                if (IsTutorialActive())
                {
                    QuitTutorial();
                    ShowTipWarning("TipsPreference");
                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipInitialize() setting abandon learning set true due to tips Preference)"));
                    return true;
                }

                // With tips off and no tutorial, a display command with no tips is raised, and
                // false lets callers fall back.
                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            if (IsTutorialActive())
            {
                // add the "Don't Show" button
                Events.Raise(new SkipTutorialCommandEvent()
                {
                    Handled = false, 
                    Command = SkipTutorialCommand.ShowButton
                });

                if (TutorialTips.Count > 0)
                {
                    // On re-entering a level, step back one so the last tip reached is shown
                    // again. For example, index 3 shows tip 2 and the increment below returns it
                    // to 3.
                    if (TutorialTipIndex > 0)
                    {
                        // go back one index so looks to this as a valid starting tip)
                        TutorialTipIndex--;
                    }
                    else
                    {
                        // then this is the first tip seen, add it to the viewed Ids list
                        if (ViewedTutorialTipIds != null)
                        {
                            if (!ViewedTutorialTipIds.Contains(TutorialTips[TutorialTipIndex].Id))
                            {
                                ViewedTutorialTipIds.Add(TutorialTips[TutorialTipIndex].Id);
                                // Save right after each add, so progress survives leaving the
                                // level mid-tutorial.
                                JsonIO.Save<List<string>>(ViewedTutorialTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
                            }
                        }
                    }

                    Events.Raise(new TipDisplayCommandEvent()
                    {
                        Handled = true,
                        Tips = TutorialTips,
                        Index = TutorialTipIndex
                    });

                    // Keep the index one past the tip just shown. The hint and token handlers
                    // expect it to point at the next tip.
                    TutorialTipIndex++;
                    return true; // we showed a tip
                }

                // A learning level with an empty tip list is abandoned for good, because
                // QuitTutorial persists the marker.
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipInitialize no tutorial tips found, abandoning tutorial"));
                QuitTutorial();

                return false;
            }

            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipInitialize tutorial was abandoned, not showing tutorial tip"));

            return false;
        }


        /// <summary>
        /// Show the tutorial tip from the tip list indexed to game state,
        /// Fired as result of board hint button event and tutorial tip is active.
        /// </summary>
        protected bool ShowTutorialTipHintButton(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton({0})", e));

            if (!Game.ShowTips)
            {
                if (IsTutorialActive())
                {
                    QuitTutorial();
                    ShowTipWarning("TipsPreference");
                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton setting abandon learning set true due to Preference)"));
                    return true;
                }

                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            // state of the tips are changing, decide where you are at when they asked for a hint
            if (!IsTutorialActive())
            {
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton abandon learning is set true, no tip shown"));
                return false;
            }

            // The index can run past the list after the last tip. Reaching the end ends the
            // tutorial for good.
            if (TutorialTipIndex >= TutorialTips.Count)
            {
                QuitTutorial();
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton no more TutorialTips, TutorialTipIndex {0}, TutorialTips.Count {1}",
                    TutorialTipIndex, TutorialTips.Count));
                return false;
            }

            bool sameTip = false;
            string checkFrom = TutorialTips[TutorialTipIndex].CheckFrom;
            string checkTo = TutorialTips[TutorialTipIndex].CheckTo;
            bool skipLogicCheck = false;

            // A check pair of "0:0" and "0:0" skips the turn, already-viewed and move checks, and
            // the tip is shown unconditionally.
            if (checkFrom == "0:0" && checkTo == "0:0")
            {
                // legacy: do not do a logic check - old tip from a previous version xml file
                skipLogicCheck = true;
            }

            if (!skipLogicCheck)
            {
                // Unlike the token handlers, this uses the current turn without +1, because a hint
                // request does not come from a move in progress.
                int turn = Game.Campaign.Level.Turn; // on hint, what is the turn is showing?
                string tipTurn = null;

                if (TutorialTipIndex < TutorialTips.Count())
                {
                    tipTurn = TutorialTips[TutorialTipIndex].Turn;
                    if (tipTurn == null || tipTurn == string.Empty)
                    {
                        Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton TutorialTips.id={0}, index={1} has no turn value, abandoning tutorial",
                            TutorialTips[TutorialTipIndex].Id,
                            TutorialTipIndex));
                        QuitTutorial();
                        return false;
                    }
                }

                // are we on the correct turn on the tips list - resync if needed
                if (turn.ToString() != tipTurn)
                {
                    // if not on a valid turn, abandon the tips
                    if (TutorialTipIndex > 0)
                    {
                        Tip previousTip = TutorialTips[TutorialTipIndex - 1];
                        string previousTipTurn = previousTip.Turn;

                        // hint button again on same tip?
                        if (turn.ToString() == previousTipTurn &&
                                previousTip.MoveFrom != null &&
                                previousTip.MoveTo != null)
                        {
                            // show same tip again, and decrement the index
                            TutorialTipIndex--;
                            // sameTip skips the already-viewed rejection and the second add below.
                            // Without it, re-showing a tip would abandon the tutorial.
                            sameTip = true;
                        }
                        else
                        {
                            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton " +
                                                    "turn={0}, previousTipTurn={1} out of sync, abandoning tutorial",
                                turn,
                                previousTipTurn));

                            Events.Raise(new TipDisplayCommandEvent()
                            {
                                Handled = true
                            });
                            QuitTutorial();
                            return false;
                        }
                    }
                    else
                    {
                        Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton " +
                                                "turn={0} first tip turn={1}, abandoning tutorial",
                            turn,
                            tipTurn));

                        QuitTutorial();
                        return false;
                    }
                }
            }

            // validate
            if (TutorialTipIndex >= TutorialTips.Count())
            {
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton setting abandon leanring to true due to no more tips)"));
                QuitTutorial();
                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            // validate that tip not already viewed
            string tipId = TutorialTips[TutorialTipIndex].Id;
            // A tip already in the viewed list means the index and the saved list disagree, so the
            // tutorial is abandoned rather than repeating tips.
            if (!sameTip && ViewedTutorialTipIds != null)
            {
                if (ViewedTutorialTipIds.Contains(tipId))
                {
                    Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipHintButton(id: {0}) already viewed (index is wrong!) , abandoning tutorial",
                        tipId));
                    QuitTutorial();
                    return false;
                }
            }

            // show the tip and add it to the viewed list
            Events.Raise(new TipDisplayCommandEvent()
            {
                Handled = true,
                Tips = TutorialTips,
                Index = TutorialTipIndex
            });

            // add tip to viewed list (so can show Don't Show to the right tip)
            if (!sameTip)
            {
                ViewedTutorialTipIds.Add(TutorialTips[TutorialTipIndex].Id);
                JsonIO.Save<List<string>>(ViewedTutorialTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
            }

            string tipMoveFrom = TutorialTips[TutorialTipIndex].MoveFrom;
            string tipMoveTo = TutorialTips[TutorialTipIndex].MoveTo;

            // Only tips that carry a move get the animated move hint. Tips without one are text
            // only.
            if (tipMoveFrom != null && tipMoveTo != null)
            {
                Coordinate from = new Coordinate(tipMoveFrom);
                Coordinate to = new Coordinate(tipMoveTo);

                PlaySpecificHintButton(e, from, to);
            }

            // Incremented even for a repeated tip, which puts the index back where it was before
            // the decrement.
            TutorialTipIndex++;
            return true; // we showed a tip
        }


        /// <summary>
        ///  Show the tutorial tip from the tip list indexed to game state, when a token is sacrificed
        /// </summary>
        protected bool ShowTutorialTipSacrificeToken(TokenSacrificeEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken({0})", e));

            if (!Game.ShowTips)
            {
                if (IsTutorialActive())
                {
                    QuitTutorial();
                    ShowTipWarning("TipsPreference");
                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken setting abandon learning set true due to tips Preference"));
                    return true;
                }

                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            // Running out of tips while moves continue ends the tutorial and raises a display
            // command with no tips.
            if (TutorialTipIndex >= TutorialTips.Count)
            {
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken setting abandon leanring to true due to out of tips)"));
                QuitTutorial();
                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            // Tip triggers when event is tied to a particular tip
            string tipId = TutorialTips[TutorialTipIndex].Id;
            string checkFrom = TutorialTips[TutorialTipIndex].CheckFrom;
            string checkTo = TutorialTips[TutorialTipIndex].CheckTo;
            bool skipLogicCheck = false;

            if (checkFrom == "0:0" && checkTo == "0:0")
            {
                // legacy: do not do a logic check - old tip from a previous version xml file
                skipLogicCheck = true;
            }

            if (!skipLogicCheck)
            {
                string tipTurn = TutorialTips[TutorialTipIndex].Turn;
                if (tipTurn == null || tipTurn == string.Empty)
                {
                    QuitTutorial();
                    Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken() TutorialTips.id={0}, index={1} has no turn value, abandoning tutorial",
                        TutorialTips[TutorialTipIndex].Id,
                        TutorialTipIndex));
                    return false;
                }

                // on the correct turn on the tips list - resync if needed
                int turn = Game.Campaign.Level.Turn + 1; // on event fired, add 1 to the current turn (event is fired before CYCLE is ever called)
                if (turn.ToString() != tipTurn)
                {
                    // if not on a valid turn, abandon the tips
                    if (TutorialTipIndex > 0)
                    {
                        Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken turn={0}, TipTurn={1} out of sync, abandoning tutorial",
                            turn, tipTurn));
                        // Returns true so OnTokenSacrifice does not also show the generic
                        // sacrifice tips on top of the quit notice.
                        QuitTutorial(true);
                        return true;
                    }

                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken turn={0} first tip turn={1}, abandoning tutorial",
                        turn,
                        tipTurn));
                    // For the first tip, the tutorial is dropped silently and false lets the
                    // generic tips show.
                    QuitTutorial();
                    return false;
                }

                // validate that the tip has not been viewed before (index is wrong!)
                if (ViewedTutorialTipIds != null)
                {
                    if (ViewedTutorialTipIds.Contains(tipId))
                    {
                        Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken(id: {0}) already viewed (index is wrong!) , abandoning tutorial",
                            tipId));
                        QuitTutorial();
                        return false;
                    }
                }

                // check the move
                if (checkFrom != null && checkTo != null)
                {
                    // The sacrifice must match the tip's expected move exactly by coordinate keys.
                    // Any other move ends the tutorial with the notice.
                    if (e.FromCoord.Key != checkFrom || e.ToCoord.Key != checkTo)
                    {
                        QuitTutorial(true);
                        Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipSacrificeToken(" +
                                                "setting abandon learning due to move from={0} to={1} instead of from{2} to={3}",
                            e.FromCoord.Key, e.ToCoord.Key, checkFrom, checkTo));
                        return true;
                    }
                }
            }

            Events.Raise(new TipDisplayCommandEvent()
            {
                Handled = true,
                Tips = TutorialTips,
                Index = TutorialTipIndex
            });

            // add tip to viewed list (so can show Don't Show to the right tip)
            if (ViewedTutorialTipIds != null)
            {
                if (!ViewedTutorialTipIds.Contains(tipId))
                {
                    ViewedTutorialTipIds.Add(TutorialTips[TutorialTipIndex].Id);
                    JsonIO.Save<List<string>>(ViewedTutorialTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
                }
            }

            TutorialTipIndex++;

            return true; // we showed a tip
        }

        /// <summary>
        /// Show the tutorial tip from the tip list indexed to game state, when a Add Token event was fired.
        /// </summary>
        protected bool ShowTutorialTipAddToken(TokenAddEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken({0})", e));

            if (!Game.ShowTips)
            {
                if (IsTutorialActive())
                {
                    QuitTutorial();
                    ShowTipWarning("TipsPreference");
                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken setting abandon learning set true due to tips Preference"));
                    return true;
                }

                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            if (TutorialTipIndex >= TutorialTips.Count)
            {
                Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken setting abandon leanring to true due to out of tips)"));
                QuitTutorial();
                Events.Raise(new TipDisplayCommandEvent()
                {
                    Handled = true
                });
                return false;
            }

            // Tip triggers when event is tied to a particular tip
            string tipId = TutorialTips[TutorialTipIndex].Id;
            string checkFrom = TutorialTips[TutorialTipIndex].CheckFrom;
            string checkTo = TutorialTips[TutorialTipIndex].CheckTo;
            bool skipLogicCheck = false;

            if (checkFrom == "0:0" && checkTo == "0:0")
            {
                // legacy: do not do a logic check - old tip from a previous version xml file
                skipLogicCheck = true;
            }

            if (!skipLogicCheck)
            {
                string tipTurn = TutorialTips[TutorialTipIndex].Turn;
                if (tipTurn == null || tipTurn == string.Empty)
                {
                    QuitTutorial();
                    Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken() TutorialTips.id={0}, index={1} has no turn value, abandoning tutorial",
                        TutorialTips[TutorialTipIndex].Id,
                        TutorialTipIndex));
                    return false;
                }

                // on the correct turn on the tips list - resync if needed
                int turn = Game.Campaign.Level.Turn + 1; // on event fired, add 1 to the current turn (event is fired before CYCLE is ever called)
                if (turn.ToString() != tipTurn)
                {
                    // if not on a valid turn, abandon the tips
                    if (TutorialTipIndex > 0)
                    {
                        Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken turn={0}, TipTurn={1} out of sync, abandoning tutorial",
                            turn, tipTurn));
                        // Returns true so the caller treats the event as handled after the quit
                        // notice is shown.
                        QuitTutorial(true);
                        return true;
                    }

                    Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken turn={0} first tip turn={1}, abandoning tutorial",
                        turn,
                        tipTurn));
                    QuitTutorial();
                    return false;
                }

                // validate that the tip has not been viewed before (index is wrong!)
                if (ViewedTutorialTipIds != null)
                {
                    if (ViewedTutorialTipIds.Contains(tipId))
                    {
                        Log.Warning(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken tip id: {0}) already viewed (index is wrong!) , abandoning tutorial",
                            tipId));
                        QuitTutorial();
                        return false;
                    }
                }

                // check the move
                if (checkFrom != null && checkTo != null)
                {
                    // The move that created the token must be the exact from/to pair the tip
                    // expects. Otherwise the player has left the scripted path.
                    if (e.FromCoord.Key != checkFrom || e.ToCoord.Key != checkTo)
                    {
                        QuitTutorial(true);
                        Log.Debug(string.Format("Braletix.BoardHint.ShowTutorialTipAddToken setting abandon learning due to move from={0} to={1} instead of from{2} to={3}",
                            e.FromCoord.Key, e.ToCoord.Key, checkFrom, checkTo));
                        return true;
                    }
                }
            }

            Events.Raise(new TipDisplayCommandEvent()
            {
                Handled = true,
                Tips = TutorialTips,
                Index = TutorialTipIndex
            });

            // add tip to viewed list (so can show Don't Show to the right tip)
            if (ViewedTutorialTipIds != null)
            {
                if (!ViewedTutorialTipIds.Contains(tipId))
                {
                    ViewedTutorialTipIds.Add(TutorialTips[TutorialTipIndex].Id);
                    JsonIO.Save<List<string>>(ViewedTutorialTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
                }
            }

            TutorialTipIndex++;

            return true; // we showed a tip
        }

        /// <summary>
        /// Should the ShowTipTutorial... methods be called in this game, and are we doing so now.
        /// </summary>
        protected virtual bool IsTutorialActive()
        {
            Log.Debug(string.Format("Braletix.BoardHint.IsTutorialActive()"));
            // The "AbandonLearning" marker is kept in the same persisted list as the viewed tip
            // ids. Its presence is the only thing that turns the tutorial off, so a tip must never
            // use this id.
            string kDoneKey = "AbandonLearning";
            // This reloads the viewed list from disk on every call and replaces the field. Callers
            // rely on that: QuitTutorial and the tip methods add to the list straight after
            // calling this. Any unsaved in-memory change is lost when it is reloaded.
            ViewedTutorialTipIds = JsonIO.Load<List<string>>(Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
            
            if (ViewedTutorialTipIds != null)
            {
                if (ViewedTutorialTipIds.Contains(kDoneKey))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// if notify is true, the player clicked the button to end the tutorial.
        /// if notify is false, the player ended the tutorial (i.e., forced it) just by moving pieces:
        ///     turn too far in advance for the dynamic tips, moving forced tokens, etc.
        /// </summary>
        protected virtual void QuitTutorial(bool notify = false)
        {
            Log.Debug(string.Format("Braletix.BoardHint.QuitTutorial, displaying the quit notice tip = ({0})", notify));
            string kDoneKey = "AbandonLearning";

            // The guard makes quitting idempotent. The marker is added and saved once, and the
            // notice and HideButton are raised only on the first quit.
            if (IsTutorialActive())
            {
                if (notify)
                {
                    // The quit notice is shown before the marker is saved. The tip id equals the
                    // marker key.
                    ShowTip(new string[] { kDoneKey });
                }

                ViewedTutorialTipIds.Add(kDoneKey);
                JsonIO.Save<List<string>>(ViewedTutorialTipIds, Settings.FilenameFromKey(SettingsKey.ViewedTutorialTips));
                // Handled is false, so listeners, including OnSkipTutorialCommand here, still act
                // on it.
                Events.Raise(new SkipTutorialCommandEvent()
                {
                    Handled = false,
                    Command = SkipTutorialCommand.HideButton
                });
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// check for any auto tips and show them, or start the tutorial tips on a learning level.
        /// </summary>
        protected override void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnGameControllerInitialized({0})", e));

            // do any tutorial fixups
            if (Game.Campaign.Level.LevelDifficulty == LevelDifficulty.Learning)
            {
                if (IsTutorialActive())
                {
                    // calculate where we are in terms of tutorial tips (and set the initial tip index used for the hints)
                    TutorialTipIndex = 0;
                    if (ViewedTutorialTipIds != null)
                    {
                        // The starting tip index comes from how many ids have been saved as
                        // viewed. For example, 3 saved ids start the tutorial at tip 3. This only
                        // holds while tips are viewed strictly in list order. The marker is never
                        // counted here, because the tutorial is inactive once it is saved.
                        TutorialTipIndex = ViewedTutorialTipIds.Count();
                    }

                    ShowTutorialTipInitialize();
                }
            }
            else
            {
                ShowAutoTip();
            }
        }

        /// <summary>
        /// Received when a board hint request is asked by the user
        /// </summary>
        protected override void OnBoardHintRequest(BoardHintRequestEvent e)
        {
            // Handled requests are skipped. AnimateShowHint raises a handled request when it
            // finishes, and this stops that from starting another hint.
            if (!e.Handled)
            {
                Log.Debug(string.Format("Braletix.BoardHint.OnBoardHintRequest(e: {0})", e));

                // Order of fallbacks: tutorial tip (learning levels only), then auto tip, then a
                // plain board hint. The first that reports success stops the chain.
                if (Game.Campaign.Level.LevelDifficulty != LevelDifficulty.Learning)
                {
                    if (ShowAutoTip())
                    {
                        return;
                    }

                    base.Play(e);
                }
                else
                {
                    if (ShowTutorialTipHintButton(e))
                    {
                        return;
                    }

                    if (ShowAutoTip())
                    {
                        return;
                    }

                    base.Play(e);
                }
            }
        }

        /// <summary>
        /// Everytime a token is added, decide on showing tips
        /// </summary>
        protected virtual void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnTokenAdd({0}", e));

            // Outside learning levels, or once the tutorial is over, the generic token-created
            // tips are shown. Otherwise only the scripted tutorial tips are shown.
            if (Game.Campaign.Level.LevelDifficulty != LevelDifficulty.Learning || !IsTutorialActive())
            {
                switch (e.TokenNew.Kind)
                {
                    case TokenKind.Particle:
                        // A particle made from tokens of different flavors also gets the
                        // shape-and-colour tip first.
                        if (e.TokenFrom.Flavor != e.TokenTo.Flavor)
                        {
                            ShowTip(new string[] { "ShapeAndColor", "ParticleCreated", "ResetTips" });
                        }
                        else
                        {
                            ShowTip(new string[] { "ParticleCreated", "ResetTips" });
                        }

                        break;
                    case TokenKind.Proto:
                        // Only these Proto numbers have a creation tip. Other numbers show
                        // nothing.
                        switch (e.TokenNew.Number)
                        {
                            case 16:
                            case 17:
                            case 18:
                                ShowTip(new string[] { "PieCreated" });
                                break;
                            case 19:
                            case 20:
                                ShowTip(new string[] { "OmCreated" });
                                break;
                        }

                        break;
                    case TokenKind.Void:
                        ShowTip(new string[] { "VoidCreated1", "VoidCreated2" });
                        break;
                }
            }

            // do the tutorial tips
            else if (IsTutorialActive())
            {
                ShowTutorialTipAddToken(e);
            }
        }

        /// <summary>
        /// Every time a token is sacrificed, decide on showing tips
        /// </summary>
        protected virtual void OnTokenSacrifice(TokenSacrificeEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnTokenSacrifice({0})", e));

            // The tutorial tips are tried only on a learning level while the tutorial runs; the
            // generic sacrifice tips appear when no tutorial tip or quit notice handled the event.
            if (Game.Campaign.Level.LevelDifficulty != LevelDifficulty.Learning || !IsTutorialActive() || !ShowTutorialTipSacrificeToken(e))
            {
                ShowTip(new string[] { "Sacrifice1", "Sacrifice2" });
            }
        }

        /// <summary>
        /// Every time a token is grabbed, decide on show tips
        /// </summary>
        protected virtual void OnTokenGrab(TokenGrabEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnTokenGrab({0})", e));
            ShowTip(new string[] { "Grab1", "Grab2" });
        }

        /// <summary>
        /// Handle a skip tutorial command, quitting the tutorial when asked to skip it
        /// </summary>
        protected virtual void OnSkipTutorialCommand(SkipTutorialCommandEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnSkipTutorialCommandEvent({0})", e));
            if (!e.Handled)
            {
                // ShowButton and HideButton are raised by this class for the button owner. Only
                // SkipTutorial needs action here.
                switch (e.Command)
                {
                    case SkipTutorialCommand.SkipTutorial:
                        QuitTutorial(true);
                        break;
                    case SkipTutorialCommand.ShowButton:
                        break;
                    case SkipTutorialCommand.HideButton:
                        break;
                }
             }
        }

        /// <summary>
        /// Called when a token is invalidly moved on the board.
        /// </summary>
        protected virtual void OnBoardInvalidMove(BoardInvalidMoveEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.OnBoardInvalidMove({0})", e));

            // A null target is handled first, so every later branch can dereference ToToken.
            if (e.ToToken == null)
            {
                ShowTip(new string[] { "InvalidMove" });
            }
            else
            {
                // Both ends must lie in the move region, so one end outside is enough for this
                // tip.
                if (!e.Board.MoveRegion.Contains(e.From.Key) || !e.Board.MoveRegion.Contains(e.To.Key))
                {
                    ShowTip(new string[] { "InvalidMoveMoveRegion" });
                }
                else
                {
                    // The match region needs only one end inside. This tip appears only when
                    // neither end is.
                    if (!e.Board.MatchRegion.Contains(e.From.Key) && !e.Board.MatchRegion.Contains(e.To.Key))
                    {
                        ShowTip(new string[] { "InvalidMoveMatchRegion" });
                    }
                    else
                    {
                        // Positions that differ in both x and y mean a diagonal move.
                        if (e.From.Position.x != e.To.Position.x && e.From.Position.y != e.To.Position.y)
                        {
                            ShowTip(new string[] { "InvalidMoveDiagonal" });
                        }
                        else
                        {
                            switch (e.FromToken.Kind)
                            {
                                case TokenKind.Particle:
                                    if (e.ToToken.Kind != TokenKind.Particle && e.ToToken.Kind != TokenKind.Void)
                                    {
                                        ShowTip(new string[] { "InvalidMoveKindParticle" });
                                    }
                                    else
                                    {
                                        if (e.FromToken.Number == e.ToToken.Number || e.FromToken.Number + e.ToToken.Number == 15 ||
                                            e.ToToken.Kind == TokenKind.Void)
                                        {
                                            ShowTip(new string[] { "InvalidMoveAdjacentVoid" });
                                        }
                                        else
                                        {
                                            ShowTip(new string[] { "InvalidMoveParticle" });
                                        }
                                    }

                                    break;

                                case TokenKind.Proto:
                                    // Omega is detected by flavor, not kind, within Proto tokens.
                                    bool fromTokenWasOmega = e.FromToken.Flavor == TokenFlavor.OmegaBlack || e.FromToken.Flavor == TokenFlavor.OmegaWhite;
                                    bool toTokenIsOmega = e.ToToken.Flavor == TokenFlavor.OmegaBlack || e.ToToken.Flavor == TokenFlavor.OmegaWhite;

                                    if (fromTokenWasOmega)
                                    {
                                        if (toTokenIsOmega || e.ToToken.Kind == TokenKind.Void)
                                        {
                                            // Two omegas of different flavor, or an omega onto a
                                            // Void, get the adjacent-void tip. Same-flavor omegas
                                            // get the omega tip.
                                            if (e.FromToken.Flavor != e.ToToken.Flavor)
                                            {
                                                ShowTip(new string[] { "InvalidMoveAdjacentVoid" });
                                            }
                                            else
                                            {
                                                ShowTip(new string[] { "InvalidMoveOm" });
                                            }
                                        }
                                        else
                                        {
                                            ShowTip(new string[] { "InvalidMoveOm" });
                                        }
                                    }
                                    else
                                    {
                                        if (e.ToToken.Flavor == TokenFlavor.OmegaWhite || e.ToToken.Flavor == TokenFlavor.OmegaBlack ||
                                            e.ToToken.Kind == TokenKind.Particle)
                                        {
                                            ShowTip(new string[] { "InvalidMovePie" });
                                        }
                                        else
                                        {
                                            ShowTip(new string[] { "InvalidMoveAdjacentVoid" });
                                        }
                                    }

                                    break;
                            }
                        }
                    }

                }
            }
        }
        #endregion


        /// <summary>
        /// Called just before port back to pool, to allow for any reset code that needs to be run prior to re-use.
        /// Restore the original void claw color, if used.
        /// </summary>
        public override void Stop(bool force = true)
        {
            Log.Debug(string.Format("Braletix.BoardHint.Stop() ID={0}", GetInstanceID()));

            // The base reset runs first, then the Void's colour and the shadow alpha saved by the
            // animations are restored.
            base.Stop(force);
            
            // Braletix BoardHint color pressing token private stuff, undo it
            if (toToken != null)
            {
                // Only a Void was tinted, so only a Void gets its colour back.
                if (toToken.Kind == TokenKind.Void)
                {
                    toToken.sprite.color = this.originalClawColor;
                }
            }
            else
            {
                Log.Error(string.Format("Braletix.BoardHint.Stop() called with null toToken"));
            }
            
            if (fromToken != null)
            {
                // A zero duration restores the shadow alpha at once, even if an animation was cut
                // off.
                StartCoroutine(fromToken.spriteShadow.FadeTo(originalAlpha, 0.0f));
            }
            else
            {
                Log.Error(string.Format("Braletix.BoardHint.Stop() called with null fromToken"));
            }
        }

        /// <summary>
        /// Animate the next available move on the board as a hint.
        /// </summary>
        protected override IEnumerator AnimateShowHint(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.AnimateShowHint() State={0}", e.Board.State));

            if (e.Board.State == BoardState.Ready || e.Board.State == BoardState.Move)
            {
                List<List<Coordinate>> moves = e.Board.Moves;

                if (moves.Count > 0)
                {
                    // Wrap the cycling move index when the move list has shrunk. For example, 3
                    // moves with nextMove 3 restart at move 0.
                    if (moves.Count <= nextMove)
                    {
                        nextMove = 0;
                    }

                    List<Coordinate> swap = moves[nextMove];

                    // Each move is a coordinate list whose first and last entries are the swap
                    // ends.
                    Coordinate fromCoordinate = swap.First();
                    Coordinate toCoordinate = swap.Last();

                    fromToken = e.Board.Tokens[fromCoordinate.ToString()];
                    toToken = e.Board.Tokens[toCoordinate.ToString()];

                    // Braletix BoardHint color pressing token private stuff, save it
                    originalClawColor = toToken.sprite.color;
                    if (toToken.Kind == TokenKind.Void)
                    {
                        toToken.sprite.color = ClawHintColor;
                    }

                    // Scale and alpha are captured before animating, so the restore steps and Stop
                    // return the token to its real state.
                    scaleOriginal = fromToken.transform.localScale;
                    originalAlpha = fromToken.sprite.color.a;

                    Vector3 toVector = toToken.transform.localPosition;
                    Vector3 fromVector = fromToken.transform.localPosition;

                    Log.Debug(string.Format("Braletix.BoardHint.AnimateShowHint() from={0}, to={1}", fromCoordinate, toCoordinate));
                    Log.Debug(string.Format("Braletix.BoardHint.AnimateShowHint() scaleOriginal={0}, scaleTo={1}", scaleOriginal, scaleTo));

                    // Pulse the token up and back, lift it, slide it onto the target, fade it out,
                    // then fade it back in while it slides home.
                    yield return StartCoroutine(Auto.ScaleTo(fromToken.transform, scaleTo, e.Animations.hintDuration, e.Animations.hintEaseType));
                    yield return StartCoroutine(Auto.ScaleTo(fromToken.transform, scaleOriginal, e.Animations.hintDuration, e.Animations.hintEaseType));

                    fromToken.Raise();
                    yield return StartCoroutine(Auto.MoveTo(fromToken.transform, toVector, e.Animations.hintDuration));
                    // Not awaited, so the shadow fades alongside the sprite fade on the next line.
                    StartCoroutine(fromToken.spriteShadow.FadeTo(0.0f, e.Animations.hintDuration, e.Animations.hintEaseType));
                    yield return StartCoroutine(fromToken.sprite.FadeTo(0.0f, e.Animations.hintDuration, e.Animations.hintEaseType));
                    // Not awaited, so the fade-in runs during the slide back.
                    StartCoroutine(fromToken.sprite.FadeTo(originalAlpha, e.Animations.hintDuration, e.Animations.hintEaseType));
                    yield return StartCoroutine(Auto.MoveTo(fromToken.transform, fromVector, e.Animations.hintDuration));
                    fromToken.Lower();
                   
                    yield return StartCoroutine(fromToken.spriteShadow.FadeTo(originalAlpha, e.Animations.hintDuration, e.Animations.hintEaseType));

                    // Braletix BoardHint color pressing token private stuff, restore it before stop
                    if (toToken.Kind == TokenKind.Void)
                    {
                        toToken.sprite.color = originalClawColor;
                    }

                    // Stop(false) also restores the colour and shadow, so calling it here keeps
                    // the two restore paths consistent.
                    Stop(false);

                    // Handled is true so OnBoardHintRequest ignores it. Other listeners can use it
                    // as a signal that the hint animation finished.
                    Events.Raise(new BoardHintRequestEvent()
                    {
                        Handled = true,
                        Board = e.Board,
                        Animations = e.Animations
                    });
                }
                else
                {
                    Log.Error(string.Format("Braletix.BoardHint.AnimateShowHint() called without any available moves on the board"));
                }
            }
            else
            {
                Log.Debug(string.Format("Braletix.BoardHint.AnimateShowHint() called from invalid e.Board.State={0}", e.Board.State));
            }
        }

        /// <summary>
        /// Show a board hint.
        /// </summary>
        public override void Play(BoardHintRequestEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardHint.Play({0})", e));

            // The board hint is routed through the base tutorial play path.
            base.PlayTutorial(e);
        }

        /// <summary>
        /// Show a hint for a specific move (helper method used by tutorial tips only).
        /// </summary>
        public virtual void PlaySpecificHintButton(BoardHintRequestEvent e, 
            Coordinate From, Coordinate To)
        {
            Log.Debug(string.Format("Braletix.BoardHint.PlaySpecificHintButton.Play({0}, {1}, {2})", e, From, To));

            // Play runs first so the base hint state is set before this coroutine animates the
            // given move.
            Play(e);
            StartCoroutine(AnimateShowMoveHintButton(e, From, To));
        }

        /// <summary>
        ///  Show a hint for a specific move (helper method used by tutorial tips only).
        /// </summary>
        protected virtual IEnumerator AnimateShowMoveHintButton(BoardHintRequestEvent e, Coordinate From, Coordinate To)
        {
            Log.Debug(string.Format("Braletix.BoardHint.AnimateShowMoveHintButton() State={0} From={1}, To={2}", e.Board.State, From, To));
            
            if (e.Board.State == BoardState.Ready || e.Board.State == BoardState.Move)
            {
                if (e.Board.ValidMove(From, To) != BoardMove.None) {
                    fromToken = e.Board.Tokens[From.ToString()];
                    toToken = e.Board.Tokens[To.ToString()];

                    // Braletix BoardHint color pressing token private stuff, save it
                    originalClawColor = toToken.sprite.color;
                    if (toToken.Kind == TokenKind.Void)
                    {
                        toToken.sprite.color = ClawHintColor;
                    }

                    scaleOriginal = fromToken.transform.localScale;
                    originalAlpha = fromToken.sprite.color.a;

                    Vector3 toVector = toToken.transform.localPosition;
                    Vector3 fromVector = fromToken.transform.localPosition;

                    Log.Debug(string.Format("Braletix.BoardHint.AnimateShowMoveHintButton() from={0}, to={1}", From, To));
                    Log.Debug(string.Format("Braletix.BoardHint.AnimateShowMoveHintButton() scaleOriginal={0}, scaleTo={1}", scaleOriginal, scaleTo));

                    yield return StartCoroutine(Auto.ScaleTo(fromToken.transform, scaleTo, e.Animations.hintDuration, e.Animations.hintEaseType));
                    yield return StartCoroutine(Auto.ScaleTo(fromToken.transform, scaleOriginal, e.Animations.hintDuration, e.Animations.hintEaseType));
                    fromToken.Raise();
                    yield return StartCoroutine(Auto.MoveTo(fromToken.transform, toVector, e.Animations.hintDuration));
                    yield return StartCoroutine(fromToken.sprite.FadeTo(0.0f, e.Animations.hintDuration, e.Animations.hintEaseType));
                    // A zero duration snaps the invisible token straight back before it fades in,
                    // unlike the sliding return in AnimateShowHint.
                    yield return StartCoroutine(Auto.MoveTo(fromToken.transform, fromVector, 0.0f));
                    yield return StartCoroutine(fromToken.sprite.FadeTo(originalAlpha, e.Animations.hintDuration, e.Animations.hintEaseType));
                    fromToken.Lower();

                    // Braletix BoardHint color pressing token private stuff, restore it before stop
                    if (toToken.Kind == TokenKind.Void)
                    {
                        toToken.sprite.color = originalClawColor;
                    }

                    Stop(false);
                }
                else
                {
                    Log.Error(string.Format(
                        "BoardHint.AnimateShowMoveHintButton() called with an invalid move {0} to {1}",
                        From, To));
                }
            }
            else
            {
                Log.Debug(string.Format("BoardHint.AnimateShowMoveHintButton() called from invalid State={0}", e.Board.State));
            }
        }
    }
}

using BRIREVAN.Events;
using BRIREVAN.Tokens;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Boards.Booby {

  public class Board : Boards.Board {

    public Board() : base() {}

    #region EventHandler
    /// <inheritdoc />
    public override void SubscribeEvents() {
      Log.Debug($"Booby.Board.SubscribeEvents()");
      EasyTouch.On_SwipeStart += OnSwipeStart;
      EasyTouch.On_Swipe += OnSwipe;
      EasyTouch.On_SwipeEnd += OnSwipeEnd;
      EasyTouch.On_SimpleTap2Fingers += OnSimpleTap2Fingers;
      base.SubscribeEvents();
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Log.Debug($"Booby.UnsubscribeEvents()");
      EasyTouch.On_SwipeStart -= OnSwipeStart;
      EasyTouch.On_Swipe -= OnSwipe;
      EasyTouch.On_SwipeEnd -= OnSwipeEnd;
      EasyTouch.On_SimpleTap2Fingers -= OnSimpleTap2Fingers;
      base.UnsubscribeEvents();
    }
    #endregion // EventHandler

    #region Leaf Methods

    protected override IEnumerator DoResolveMove() {
      Log.Debug($"Booby.Board.DoResolveMove()");

      List<List<string>> matches;
      // Manual selection matches against the tiles collection; otherwise against the live tokens.
      if (Rules.HasFlag(GameRules.ManualSelection)) {
        matches = Matches(this.tiles);
      }
      else {
        matches = Matches(this.Tokens);
      }

      // look for matches and repeat until no matching tokens
      while (matches.Count > 0) {
        Events.Raise(new BoardMatchEvent() { Board = this, Campaign = Campaign, Matches = matches });

        // flash the tokens that match
        if (Rules.HasFlag(GameRules.HighlightMatchingRegion)) {
          HighlightRegion(matches);
        }

        // hide the matched tokens
        yield return StartCoroutine(AnimateDisappear(matches));

        // update state, clear matched tokens from the board
        CoordinateSelection.Clear();
        Clear(matches);

        // filling will also adjust matched tokens appropriately
        State = BoardState.Fill;

        // with manual fill, wait until filling is advanced
        if (Rules.HasFlag(GameRules.ManualFill)) {
          // An AdvancePhase swipe already moves the fill on, so there is nothing to wait for.
          if (SwipeAction != SwipeAction.AdvancePhase) {
            yield return StartCoroutine(WaitFor(BoardState.Filling));
          }
        }
        else {
          State = BoardState.Filling;
        }

        // continue with the update loop, check for more matches
        if (Rules.HasFlag(GameRules.ManualFill)) {
          // Under manual fill the swipe direction decides which way the tokens fill in.
          Fill(matches, true, SwipeDirection);
        }
        else {
          Fill(matches, true);
        }

        // Manual selection resolves only one round per move; further matches are not looked for
        // here.
        if (Rules.HasFlag(GameRules.ManualSelection)) {
          break;
        }

        // be sure all the tokens have finished moving; sorts, tweens to destinations
        yield return StartCoroutine(WaitForTokens(true));

        // get next set of matches after filling
        matches = Matches(this.Tokens);
      }
    }

    public override BoardMove ValidMove(Coordinate from, Coordinate to) {
      // The base check catches moves that are never allowed before the costlier match search.
      BoardMove moveType = base.ValidMove(from, to);
      if (moveType == BoardMove.None) {
        return moveType;
      }

      string fromKey = from.Key;
      string toKey = to.Key;

      // The swap is tried on serialized copies, so the live board does not change while checking.
      var validationMap = new Dictionary<string, TokenSerializer>();

      foreach (string key in this.Tokens.Keys) {
        if (this.Tokens[key] == null) {
          Log.Error($"Booby.Board.IsValidSwap() found missing token at {key}");
          // Missing tokens are left out of the map, so no region holding them can make a match.
          continue;
        }
        validationMap[key] = new TokenSerializer(this.Tokens[key]);
      }
      // apply the swap
      validationMap[fromKey] = new TokenSerializer(this.Tokens[toKey]);
      validationMap[toKey] = new TokenSerializer(this.Tokens[fromKey]);

      // if matches exist after swap, then the swap is valid
      List<List<string>> allMatches = Matches(validationMap);
      if (allMatches.Count > 0) {
        return BoardMove.Swap;
      }
      return BoardMove.None;
    }

    protected override void CreateInitialLayout() {
      Log.Debug($"Booby.Board.CreateInitialLayout()");
      base.CreateInitialLayout();

      // remove unwanted initial matches
      List<List<string>> matches = Matches(this.Tokens);
      // Refilling can make new matches, so clearing repeats until the opening board has none.
      while (matches.Count > 0) {
        Clear(matches);
        // loading set to false refills the cleared cells as part of building the opening layout.
        Fill(matches, animate: false);
        matches = Matches(this.Tokens);
      }
    }
    #endregion // Functions

    #region Booby
    public override List<List<string>> Matches(Dictionary<string, TokenSerializer> tokenSerializers) {
      List<List<string>> matches = new List<List<string>>();
      // Which half of the regions is checked first depends on the last move's axis.
      foreach (int index in lastMove == BoardAxis.File ? new List<int> {
        0, 1, 2, 3, 4, 5, 6, 7
      } : new List<int> {
        4, 5, 6, 7, 0, 1, 2, 3
      }) {
        List<TokenSerializer> serializers = new List<TokenSerializer>();
        // Region keys absent from the map are skipped, so edge or empty regions fall short of
        // four.
        foreach (string key in MatchRegions[index]) {
          if (tokenSerializers.ContainsKey(key)) {
            serializers.Add(tokenSerializers[key]);
          }
        }
        // only regions holding four tokens
        if (serializers.Count == 4) {
          // Groups by kind, flavor and number; one group means all four tokens are the same.
          List<TokenSerializer> matchSet = serializers.GroupBy(s => new { kind = s.Kind, flavor = s.Flavor, number = s.Number }).Select(g => g.First()).ToList();
          // make match if all the serializers are the same - no mixed
          if (matchSet.Count == 1) {
            matches.Add(MatchRegions[index]);
            continue;
          }

          // handle the Booby flavors
          List<TokenSerializer> circles = serializers.Where(s => s.Flavor == TokenFlavor.Circle).ToList();
          List<TokenSerializer> boobyCircles = serializers.Where(s => s.Flavor == TokenFlavor.BoobyCircle).ToList();
          // normal mixed with booby
          if ((matchSet.Count == 2) && (boobyCircles.Count() > 0) && (circles.Count() > 0)) {
            matches.Add(MatchRegions[index]);
            continue;
          }

          List<TokenSerializer> triangles = serializers.Where(s => s.Flavor == TokenFlavor.Triangle).ToList();
          List<TokenSerializer> boobyTriangles = serializers.Where(s => s.Flavor == TokenFlavor.BoobyTriangle).ToList();
          // normal mixed with booby
          if ((matchSet.Count == 2) && (boobyTriangles.Count() > 0) && (triangles.Count() > 0)) {
            matches.Add(MatchRegions[index]);
            continue;
          }
        }
      }
      return matches;
    }
    #endregion // Booby
  }
}

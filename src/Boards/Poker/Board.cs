/*
 * Runs a poker-style match board where players claim board tiles by swapping them, and runs of at
 * least four consecutive owned tiles in one line are scored as poker hands together with a
 * per-player hole card. Touch input raises touch-down events; OnTokenTouchDown picks tokens up,
 * and Swap claims the moved token for the current player through SelectToken, which advances the
 * phase and starts ResolveMove. DoResolveMove repeatedly asks Matches and MatchAt for hands,
 * animates and clears them, redeals hole cards to the owners, and refills the board until no match
 * remains. HoleCards is the shared per-player state; Writer and Deserialize persist it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRIREVAN.Tokens;
using BRIREVAN.Players;
using BRIREVAN.Events;
using BRIREVAN.Extensions;

namespace BRIREVAN.Boards.Poker {
	public class Board : Boards.Board {
		public Board() {
		}

		// MARK: - Properties (Public)

		public Dictionary<string, TokenSerializer> HoleCards { get; set; }
		/// <summary>
		/// Four 16-key coordinate lists built in CreateRegions.
		/// </summary>
		public List<List<string>> SearchRegions { get; set; }

		/// <summary>
		/// HoleCards is created here, after the base tokens, so CreateInitialLayout can clear and
		/// fill it.
		/// </summary>
		protected override void CreateTokens() {
			base.CreateTokens();
			HoleCards = new Dictionary<string, TokenSerializer>();
		}

		// MARK: - Configuration

		protected override void CreateInitialLayout() {
			// TokenSerializers
			base.CreateInitialLayout();

			// HoleCard
			HoleCards.Clear();
			// Deals one hole card per player. The base layout is built first.
			DealHoleCard();
		}

		/// <summary>
		/// Draws one card from the level's shuffle bag. If the bag returns null, nothing is dealt
		/// and the player keeps any previous hole card. With the SharedHoleCard rule the drawn card
		/// is wrapped in a new serializer for every player, and all players' entries are replaced,
		/// whatever player was passed.
		/// </summary>
		private void DealHoleCard(IPlayer player) {
			Log.Debug(string.Format("Poker.Board.DealHoleCard({0})", player));
			var card = Level.ShuffleBag.Next();
			if(card == null) {
				Log.Error(string.Format("Poker.Board.DealHoleCard({0}) unable to deal card, shuffleBag empty?", player));
				return;
			}

			// In shared mode each call replaces every player's entry. Dealing to two players in
			// turn therefore draws two cards, and both players end up holding the second one.
			if(Rules.HasFlag(GameRules.SharedHoleCard)) {
				foreach(var p in Campaign.Players) {
					var tokenSerializer = new TokenSerializer(card);
					tokenSerializer.Owner = p.Id;
					HoleCards[p.Id] = tokenSerializer;
					Log.Debug(string.Format("Poker.Board.DealHoleCards() dealt shared hole card={0} to player={1}", tokenSerializer, p));
					Events.Raise(new Events.Poker.BoardDealHoleCardsEvent { Board = this, TokenSerializer = tokenSerializer, Player = p });
				}
			} else {
				// In secret mode the drawn serializer itself is stored and its Owner is set to the
				// receiving player.
				card.Owner = player.Id;
				HoleCards[player.Id] = card;
				Log.Debug(string.Format("Poker.Board.DealHoleCards() dealt secret hole card={0} to player={1}", card, player));
				Events.Raise(new Events.Poker.BoardDealHoleCardsEvent { Board = this, TokenSerializer = card, Player = player });
			}
		}

		/// <summary>
		/// Calls the single-player overload once per campaign player, in list order.
		/// </summary>
		private void DealHoleCard() {
			foreach(var p in Campaign.Players) {
				DealHoleCard(p);
			}
		}

		/// <summary>
		/// Writes "holeCards" before the base properties, and only when HoleCards exists. A
		/// SortedDictionary orders entries by player id, so the output order does not depend on
		/// dictionary insertion order.
		/// </summary>
		public override LitJson.JsonWriter Writer(LitJson.JsonWriter writer) {
			Log.Debug(string.Format("Poker.Board.Writer()"));

			if(HoleCards != null) {
				var sortedHoleCards = new SortedDictionary<string, LitJson.JsonData>();
				foreach(var key in HoleCards.Keys) {
					// Each card's serialized text is parsed back into JsonData so it is written as
					// nested JSON rather than as a quoted string.
					sortedHoleCards[key] = LitJson.JsonMapper.ToObject(HoleCards[key].Serialize());
				}
				writer.WritePropertyName("holeCards");
				LitJson.JsonMapper.ToJson(sortedHoleCards, writer);
			}

			return base.Writer(writer);
		}

		/// <summary>
		/// Hole cards are rebuilt only when the data has a "holeCards" key and HoleCards already
		/// exists. Otherwise the current cards are left untouched. The base data is always
		/// deserialized afterwards.
		/// </summary>
		public override bool Deserialize(LitJson.JsonData data) {
			
			if(data.Keys.Contains("holeCards")) {
				if(HoleCards != null) {
					var holeCards = data["holeCards"];
					HoleCards.Clear();
					foreach(var key in holeCards.Keys) {
						// Each entry is rebuilt from its own JSON text. This mirrors how Writer
						// parsed Serialize() output.
						HoleCards[key] = new TokenSerializer(holeCards[key].ToJson());
					}
				}
			}
			return base.Deserialize(data);
		}

		// MARK: - Game logic

		protected override IEnumerator DoResolveMove() {
			// Flags track which of the ids "P1" and "P2" scored a hand this pass. Only those two
			// ids are ever redealt below.
			Log.Debug(string.Format("Poker.Board.DoResolveMove()"));
			var newHoleCardP1 = false;
			var newHoleCardP2 = false;
			List<Hand> hands;

			// matches and hands are parallel lists: hands[i] is the hand scored for the tile keys
			// in matches[i].
			var matches = Matches(Tokens, HoleCards, out hands);
			while(matches.Count > 0) {
				Log.Debug(string.Format("Poker.Board.DoResolveMove() Board.Phase={0}, Game.State={1}, Board.State={2}", Phase, Game.State, State));

				for(var i = 0; i < matches.Count; ++i) {
					Events.Raise(new Events.Poker.BoardHandEvent { Board = this, Campaign = Campaign, Hand = hands[i] });

					// Each hand's highlight animation finishes before the next hand's starts.
					yield return StartCoroutine(AnimateHand(hands[i], matches[i]));
					if(hands[i].Owner == "P1") {
						newHoleCardP1 = true;
					}
					if(hands[i].Owner == "P2") {
						newHoleCardP2 = true;
					}
				}

				// Reset owner
				foreach(var key in Tokens.Keys) {
					// After scoring, the current player's claimed tiles in the move area are
					// released back to unowned. Tiles owned by other players keep their owner.
					if(MoveRegion.Contains(key)) {
						var token = Tokens[key];
						if(token != null) {
							if(token.Owner == Player.Id) {
								token.Owner = null;
							}
						} else {
							Debug.LogError(string.Format("Board.DoResolveMove() found missing token at {0}", key));
						}
					}
				}

				Events.Raise(new Events.BoardMatchEvent { Board = this, Campaign = Campaign, Matches = matches });

				// Every key of each matched run is cleared, including run tiles that were not
				// among the cards the best hand used.
				Clear(matches);

				// New hole cards are dealt only after the clear, so a player who scored gets a
				// fresh card for the next pass.
				foreach(IPlayer p in Campaign.Players) {
					if(p.Id == "P1" && newHoleCardP1) {
						DealHoleCard(p);
						newHoleCardP1 = false;
					}
					if(p.Id == "P2" && newHoleCardP2) {
						DealHoleCard(p);
						newHoleCardP2 = false;
					}
				}

				// Then we fill tiles
				State = BoardState.Fill;
				// Fill is set and then Filling immediately. Any handler reacting to a state change
				// sees both.
				State = BoardState.Filling;
				Fill(matches, true);

				// The two steps below MAY cause us to recur. We wait for tokens to be in ready state
				yield return StartCoroutine(WaitForTokens(true));

				// And re-check recursively
				matches = Matches(Tokens, HoleCards, out hands);
			}
		}

		/// <summary>
		/// Converts the live tokens to serializers, keeping only tiles that have an owner. Unowned
		/// tiles can never be part of a hand.
		/// </summary>
		public virtual List<List<string>> Matches(Dictionary<string, Token> tokenDictionary, Dictionary<string, TokenSerializer> holeCards, out List<Hand> hands) {
			var tokenSerializers = new Dictionary<string, TokenSerializer>();
			foreach(var key in tokenDictionary.Keys) {
				if(!string.IsNullOrEmpty(Tokens[key].Owner)) {
					var token = Tokens[key];
					if(token != null) {
						tokenSerializers[key] = new TokenSerializer(token);
					} else {
						Debug.LogError(string.Format("Board.Matches() found missing token at {0}", key));
					}
				}
			}
			return Matches(tokenSerializers, holeCards, out hands);
		}

		/// <summary>
		/// The single-argument overload always throws. Poker matching has to go through the
		/// overloads that take hole cards.
		/// </summary>
		public override List<List<string>> Matches(Dictionary<string, TokenSerializer> tokenSerializers)
		{
			throw new System.InvalidOperationException("not implemented");
		}

		/// <summary>
		/// Scores one line of six keys. Example: if owned tiles sit at the first five keys of a
		/// six-key line, they form one run of 5. That run is returned whole, and the best of its
		/// five four-card subsets plus the hole card becomes the hand. With fewer than four owned
		/// tiles, or a longest run shorter than four, an empty list is returned and hand stays an
		/// empty Hand.
		/// </summary>
		public virtual List<string> MatchAt(List<string> region, Dictionary<string, TokenSerializer> tokenSerializers, Dictionary<string, TokenSerializer> holeCards, out Hand hand) {
			Log.Debug(string.Format("Poker.Board.MatchAt()"));
			hand = new Hand();
			var result = new List<string>();
			var regionsSet = new List<TokenSerializer>();
			foreach(var key in region) {
				if(tokenSerializers.ContainsKey(key)) {
					// Each serializer's Coordinate is set from its key so the grouping below can
					// compare positions.
					tokenSerializers[key].Coordinate = new Coordinate(key);
					regionsSet.Add(tokenSerializers[key]);
				}
			}
			if(regionsSet.Count < 4) {
				return result;
			}
			Log.Debug(string.Format("Poker.Board.MatchAt() regionsSet={0}", string.Join(",", regionsSet.Select(x => x.ToString()).ToArray())));

			// GroupWhile only compares neighbours in region order, so a gap from an unowned or
			// missing tile splits the run. Positions exactly one unit apart stay together. The
			// longest run is kept; for equal lengths, the stable sort keeps the earlier run.
			var groupedSet = regionsSet.GroupWhile((a, b) => (b.Coordinate.Position - a.Coordinate.Position).magnitude == 1).OrderByDescending(grp => grp.Count()).First().ToList();
			Log.Debug(string.Format("Poker.Board.MatchAt() grouped set={0}", string.Join(",", groupedSet.Select(x => x.Coordinate.ToString()).ToArray())));

			if(groupedSet.Count < 4) {
				return result;
			}
			var consecutiveSet = new List<string>();
			foreach(var token in groupedSet) {
				consecutiveSet.Add(token.Coordinate.Key);
			}
			Log.Debug(string.Format("Poker.Board.MatchAt() consecutive set={0}", string.Join(",", consecutiveSet.Select(x => x.ToString()).ToArray())));

			result = consecutiveSet;
			var handEvaluator = new HandEvaluator();
			// The hole card of the owner reported by HandEvaluator is used. An empty owner, or an
			// owner with no hole card, falls back to the current player's card, and the lookup
			// throws if that player has none.
			var owner = handEvaluator.Owner(groupedSet);

			TokenSerializer holeCard = null;
			if(!string.IsNullOrEmpty(owner)) {
				if(holeCards.ContainsKey(owner)) {
					holeCard = holeCards[owner];
				} else {
					Log.Error(string.Format("Poker.Board.MatchAt unable to find holeCard for owner={0}", owner));
				}
			}
			if(holeCard == null) {
				Log.Debug(string.Format("Poker.Board.MatchAt tie for hand, using holeCard for current player"));
				holeCard = holeCards[Player.Id];
			}

			// A run of exactly four plus the hole card already makes five cards. Longer runs try
			// every four-card combination: 5 for a run of 5, 15 for a run of 6.
			if(groupedSet.Count == 4) {
				groupedSet.Add(holeCard);
				hand = handEvaluator.Evaluate(groupedSet);
				Log.Debug(string.Format("Poker.Board.MatchAt() found exact set of 4 at {0} with holeCard {1}", string.Join(",", consecutiveSet.Select(x => x.ToString()).ToArray()), holeCard));
				Log.Debug(string.Format("Poker.Board.MatchAt() the five cards={0}", string.Join(",", groupedSet.Select(x => x.ToString()).ToArray())));
				Log.Debug(string.Format("Poker.Board.MatchAt() hand={0}", string.Join(",", hand.Cards.Select(x => x.ToString()).ToArray())));
			} else {
				Hand bestHand = null;

				var combinations = groupedSet.Combinations(4);
				foreach(var combination in combinations) {
					var testSet = combination.ToList();
					testSet.Add(holeCard);
					Log.Debug(string.Format("Poker.Board.MatchAt() combinations testSet={0}, holeCard={1}", string.Join(",", testSet.Select(x => x.ToString()).ToArray()), holeCard));
					hand = handEvaluator.Evaluate(testSet);

					if(bestHand == null) {
						bestHand = hand;
						Log.Debug(string.Format("Poker.Board.MatchAt() found bestHand={0}", string.Join(",", bestHand.Cards.Select(x => x.ToString()).ToArray())));
					} else {
						// A higher Id counts as a better hand. On equal Ids the first combination
						// tried is kept.
						if(hand.Id > bestHand.Id) {
							bestHand = hand;
							Log.Debug(string.Format("Poker.Board.MatchAt() found better bestHand={0}", string.Join(",", bestHand.Cards.Select(x => x.ToString()).ToArray())));
						}
					}
				}
				hand = bestHand;
			}

			return result;
		}

		/// <summary>
		/// Returns no matches when fewer than four owned tiles exist in total. Otherwise it checks
		/// each region independently, so a tile in both a rank and a file can appear in two
		/// results.
		/// </summary>
		public virtual List<List<string>> Matches(Dictionary<string, TokenSerializer> tokenSerializers, Dictionary<string, TokenSerializer> holeCards, out List<Hand> hands) {
			Log.Debug(string.Format("Poker.Board.Matches() Board.Phase={0}, Game.State={1}, Board.State={2}", Phase, Game.State, State));
			hands = new List<Hand>();
			var result = new List<List<string>>();

			// 1) If we don't have sufficient tiles then no point in continuing, there can be no matches
			if(tokenSerializers.Count < 4) {
				Log.Debug(string.Format("Poker.Board.Matches() short-circuit, only tokenSerializers.Count={0}", tokenSerializers.Count));
				return result;
			}

			// Build regions
			var regions = Ranks.ToList();
			regions.Reverse();
			regions.AddRange(Files);

			for(var i = 0; i < regions.Count; ++i) {
				Log.Debug(string.Format("Poker.Board.Matches() region={0}", string.Join(",", regions[i].ToArray())));
				Hand hand;
				var match = MatchAt(regions[i], tokenSerializers, holeCards, out hand);
				if(match.Count > 0) {
					result.Add(match);
					hands.Add(hand);
				}
			}

			if(result.Count > 0) {
				for(var i = 0; i < result.Count; ++i) {
					Log.Debug(string.Format("Poker.Board.Matches() result={0}, hand={1}", string.Join(",", result[i].Select(x => x.ToString()).ToArray()), hands[i]));
				}
			}
			return result;
		}

		// Output
		public IEnumerator AnimateHand(Hand hand, List<string> keys) {
			Log.Debug(string.Format("Board.AnimateHand(hand: {0}, keys: {1})", hand, keys));
			var _tokens = new List<Token>();
			foreach(var key in keys) {
				if(hand.Cards.Contains(Tokens[key].Serializer)) {
					_tokens.Add(Tokens[key]);
				}
			}

			Coroutine lastScaler = null;
			var scaleOriginal = Vector3.one;
			if(_tokens.Count > 0) {
				// Every highlighted token is restored to the first token's design scale, not to
				// its own.
				scaleOriginal = _tokens.First().designScale;
			}
			foreach(var token in _tokens) {
				var scaleTo = new Vector3(1.2f, 1.2f, 1.2f);
				// All scalers share the same duration and easing, so waiting on the last one
				// started waits roughly for all of them.
				lastScaler = StartCoroutine(AutoMotion.Auto.ScaleTo(token.transform, scaleTo, animations.highlightDuration, animations.highlightEaseType));
			}
			if(lastScaler != null) {
				yield return lastScaler;
			}
			yield return BRIREVAN.WaitFor.Seconds(0.75f);
			foreach(var token in _tokens) {
				lastScaler = StartCoroutine(AutoMotion.Auto.ScaleTo(token.transform, scaleOriginal, animations.highlightDuration, animations.highlightEaseType));
			}
			if(lastScaler != null) {
				yield return lastScaler;
			}
		}

		// MARK: - Layout

		protected override void CreateCoordinateSelection() {
			CoordinateSelection = new CoordinateSelection(5);
		}

		/// <summary>
		/// Match lines are eight six-key lists. In the first four the first number is fixed at 2 to
		/// 5 and the second runs 1 to 6; in the last four the second number is fixed at 2 to 5 and
		/// the first runs 1 to 6.
		/// </summary>
		protected override void CreateRegions() {
			// 1) RankRegion
			MatchRegions = new List<List<string>>();
			MatchRegions.Add(new List<string> { "2:1", "2:2", "2:3", "2:4", "2:5", "2:6" });
			MatchRegions.Add(new List<string> { "3:1", "3:2", "3:3", "3:4", "3:5", "3:6" });
			MatchRegions.Add(new List<string> { "4:1", "4:2", "4:3", "4:4", "4:5", "4:6" });
			MatchRegions.Add(new List<string> { "5:1", "5:2", "5:3", "5:4", "5:5", "5:6" });

			// 2) FileRegions
			MatchRegions.Add(new List<string> { "1:2", "2:2", "3:2", "4:2", "5:2", "6:2" });
			MatchRegions.Add(new List<string> { "1:3", "2:3", "3:3", "4:3", "5:3", "6:3" });
			MatchRegions.Add(new List<string> { "1:4", "2:4", "3:4", "4:4", "5:4", "6:4" });
			MatchRegions.Add(new List<string> { "1:5", "2:5", "3:5", "4:5", "5:5", "6:5" });

			// 3) MatchRegion: The entire Match area
			MatchRegion = new List<string>();
			foreach(var region in MatchRegions) {
				// Union drops duplicates. The 48 listed keys overlap in the 16 keys where both
				// numbers are 2 to 5, leaving 32 distinct tiles.
				MatchRegion = MatchRegion.Union(region).ToList();
			}

			// 4) MoveRegion: The entire Move area
			MoveRegion = new List<string>();
			// The move area holds the same 32 keys as the match area.
			MoveRegion = MoveRegion.Union(MatchRegion).ToList();

			// 5) For searching consecutive tiles
			SearchRegions = new List<List<string>>();
			SearchRegions.Add(new List<string> { "1:2", "1:3", "2:1", "2:2", "2:3", "3:1", "3:2", "3:3", "4:1", "4:2", "4:3", "5:1", "5:2", "5:3", "6:2", "6:3" });
			SearchRegions.Add(new List<string> { "1:4", "1:5", "2:4", "2:5", "2:6", "3:4", "3:5", "3:6", "4:4", "4:5", "4:6", "5:4", "5:5", "5:6", "6:4", "6:5" });
			SearchRegions.Add(new List<string> { "1:2", "1:3", "1:4", "1:5", "2:1", "2:2", "2:3", "2:4", "2:5", "2:6", "3:1", "3:2", "3:3", "3:4", "3:5", "3:6" });
			SearchRegions.Add(new List<string> { "6:2", "6:3", "6:4", "6:5", "5:1", "5:2", "5:3", "5:4", "5:5", "5:6", "4:1", "4:2", "4:3", "4:4", "4:5", "4:6" });

			HighlightedTiles = new List<string>();
		}

		/// <summary>
		/// A swap is allowed only if the base rules accept it, the source tile is unowned, the
		/// target is unowned or the current player's, and both tiles lie in the move area. Every
		/// other case returns None.
		/// </summary>
		public override BoardMove ValidMove(Coordinate from, Coordinate to) {
			var move = base.ValidMove(from, to);
			if(move == BoardMove.None) {
				// Short circuit if a parent class invalidates it
				return move;
			}

			// Tile must not belong to anyone
			if(!string.IsNullOrEmpty(TokenAt(from).Owner)) {
				return BoardMove.None;
			}

			// The target tile must be free or ours
			var owner = TokenAt(to).Owner;
			if(!string.IsNullOrEmpty(owner) && owner != Player.Id) {
				return BoardMove.None;
			}

			var fromKey = from.Key;
			var toKey = to.Key;
			if(!MoveRegion.Contains(fromKey) || !MoveRegion.Contains(toKey)) {
				return BoardMove.None;
			}

			return BoardMove.Swap;
		}

		// MARK: - Event Handlers

		protected override void OnBoardMoveCommand(BoardMoveCommandEvent e) {
			// Acts only on moves already handled elsewhere. Tokens are reset before both swapped
			// tokens are made selectable again, so the reset does not undo that.
			if(e.Handled) {
				Log.Debug(string.Format("Poker.Board.OnBoardMove({0})", e));

				// 2) Revert all state for both tokens to Ready
				TokensReset();
				TokensSetSelectable((Tokens.Poker.Token)TokenAt(e.From));
				TokensSetSelectable((Tokens.Poker.Token)TokenAt(e.To));
			}
		}

		/// <summary>
		/// A cleared owner turns the token white. An owner id not found among campaign players is
		/// logged, and the token's colour is left as it was.
		/// </summary>
		protected override void OnTokenSetOwner(TokenSetOwnerEvent e) {
			Log.Verbose(string.Format("Poker.Board.OnTokenSetOwner({0})", e));

			if(string.IsNullOrEmpty(e.Token.Owner)) {
				ConfigureTokenFor(e.Token, null);
			} else {
				IPlayer player = null;
				player = Campaign.Players.Find(p => p.Id == e.Token.Owner);
				if(player != null) {
					Log.Verbose(string.Format("Poker.Board.OnTokenSetOwner() player={0}", player));
					ConfigureTokenFor(e.Token, player);
				} else {
					Log.Error(string.Format("Poker.Board.OnTokenSetOwner() player Id={0} not found", e.Token.Owner));
				}
			}
		}

		/// <summary>
		/// A null player means unowned and gets opaque white. Otherwise the token takes the
		/// player's colour.
		/// </summary>
		public virtual void ConfigureTokenFor(Token token, IPlayer player) {
			if(player == null) {
				token.Color = new Color(1, 1, 1, 1);
			} else {
				token.Color = player.Color;
			}
		}

		// MARK: - Input

		protected override void HandleInput() {
			// GetMouseButton is read only when the button was not pressed this frame. Raycasting
			// happens only on the press frame, so holding the button does nothing more.
			var leftMouseDown = Input.GetMouseButtonDown(0);
			var leftMouseHeld = false;
			if(!leftMouseDown) {
				leftMouseHeld = Input.GetMouseButton(0);
			}
			if(!leftMouseDown && !leftMouseHeld) {
				return;
			}

			var layerMask = 0;
			Token token = null;
			if(leftMouseDown) {
				Log.Debug(string.Format("Poker.Board.Update() leftMousePressed"));

				// The layer index is masked to 0–31 before shifting, keeping the bit inside a
				// 32-bit layer mask.
				layerMask |= 1 << (LayerMask.NameToLayer("Tokens") & 31);// 31 = LayerMask size

				var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		        RaycastHit hit;
				if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) { 
					token = hit.collider.GetComponent<Token>();
					if(token != null) {
						Log.Debug(string.Format("Poker.Board.HandleInput() token={0}", token));
						// Only tokens that are Ready or Moving raise a touch-down, always as a
						// drag.
						if(token.State == TokenState.Ready || token.State == TokenState.Moving) {
							Events.Raise(new Events.TokenTouchDownEvent { Token = token, PointerLocation = Input.mousePosition, Drag = true });
						}
					}
				}
			}
		}

		public override void OnTokenTouchDown(TokenTouchDownEvent e) {
			Log.Debug(string.Format("Poker.Board.OnTokenTouchDown() e={0}, Board.State={1}", e, State));
			var token = e.Token;

			// The event is accepted in Ready or Select, but a pickup only happens in Ready.
			if(State == BoardState.Ready || State == BoardState.Select) {
				var coordinate = CoordinateAt(token);
				var currentlySelected = SelectedCoordinate();

				Log.Debug(string.Format("Poker.Board.OnTokenTouchDown() token.sortingOrder={0}, coordinate={1}, token.transform.position={2}, token.transform.localPosition={3}, currentlySelected={4}",
					token.sprite.sortingOrder, coordinate, token.transform.position, token.transform.localPosition, currentlySelected));
				if(coordinate == null) {
					return;
				}

				if(State == BoardState.Ready) {
					var regionContains = false;
					// The SwapInMatchAreaOnly rule limits pickups to the match area. Otherwise the
					// move area is used, which in this layout holds the same keys.
					if(Rules.HasFlag(GameRules.SwapInMatchAreaOnly)) {
						if(MatchRegion.Contains(coordinate.Key)) {
							regionContains = true;
						}
					} else {
						if(MoveRegion.Contains(coordinate.Key)) {
							regionContains = true;
						}
					}

					if(regionContains) {
						// Pickup, as long as this isn't the currently selected already
						if(coordinate != currentlySelected) {
							Events.Raise(new Events.BoardPickupEvent { Board = this, Token = token });
							SetHurryTokens(token);
							token.Pickup(e.PointerLocation, e.Drag, MapPlane.XY);
						}
						SelectedCoordinate(coordinate);
					}
				}
			}
		}

		public override void Swap(Coordinate from, Coordinate to) {
			// As swapping the tokens codrinates means their actual selection state changes
			SelectToken(TokenAt(from));
			base.Swap(from, to);
		}

		/// <summary>
		/// Claims the token for the current player and moves to the next phase. If the token is
		/// already owned or outside the move area, nothing changes.
		/// </summary>
		public virtual void SelectToken(Token token) {
			Log.Debug(string.Format("Poker.Board.SelectToken({0})", token));
			if(CanSelect(token)) {
				token.Owner = Player.Id;
				AdvancePhase();
			}
		}

		public virtual bool CanSelect(Token token)
		{
			Log.Debug(string.Format("Poker.Board.CanSelect({0})", token));

			// Already owner already the token
			if(!string.IsNullOrEmpty(token.Owner)) {
				return false;
			}

			// Token in mutable region
			var coordinate = CoordinateAt(token);
			if(!MoveRegion.Contains(coordinate.Key)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Move and Select both start move resolution as a coroutine. LevelUp keeps the player's
		/// choice and only changes state. Resolve goes straight to Filling.
		/// </summary>
		public override void AdvancePhase() {
			Log.Debug(string.Format("Poker.Board.AdvancePhase() Phase={0}, State={1}", Phase, State));

			switch(Phase) {
			case BoardPhase.None:
				break;
			case BoardPhase.LevelUp:
				// LevelUp occurs when select/move remains incomplete on Level duration exceeded
				// We maintain state here as user already chosen, otherwise we'd switch to BoardState.Selecting
				State = BoardState.LevelingUp;
				break;
			case BoardPhase.Move:
			case BoardPhase.Select:
				StartCoroutine(ResolveMove());
				break;
			case BoardPhase.Resolve:
				State = BoardState.Filling;
				break;
			default:
				Log.Error(string.Format("Poker.Board.AdvancePhase() unhandled BoardPhase"));
				break;
			}
		}

		/// <summary>
		/// During a level-up nothing is awaited. Otherwise it polls once per frame until tokens are
		/// ready, a level-up starts, or about three seconds pass; at 60 frames per second that is
		/// roughly 180 checks.
		/// </summary>
		public override IEnumerator WaitForTokens(bool allowMoving = true) {
			if(!Level.IsLevelUp) {
				if(Tokens.Count != ActiveTiles.Count) {
					Log.Warning(string.Format("Poker.Board.WaitForTokens(allowMoving: {0}) tokens.Count ({1})!= ActiveTiles.Count ({2})", allowMoving, Tokens.Count, ActiveTiles.Count));
				}

				var timer = 3.0f;
				while(!AreTokensReady(allowMoving)) {
					if(Level.IsLevelUp) {
						break;
					}
					yield return null;
					timer -= Time.deltaTime;
					if(timer <= 0) {
						Log.Error(string.Format("Poker.Board.WaitForTokens() failsafe timer aborting"));
						break;
					}
				}
			}
		}

		/// <summary>
		/// For each active tile, only the south and east neighbours are tested, in both directions.
		/// North and west pairs are found when their neighbour's turn comes, so each adjacent pair
		/// is tested once in each direction.
		/// </summary>
		protected override List<List<Coordinate>> GetMoves() {
			var results = new List<List<Coordinate>>();

			// Find all possible moves
			foreach(string key in ActiveTiles) {
				var coordinate = new Coordinate(key);

				// South
				var south = CoordinateAt(coordinate, Compass.South);
				if(ValidMove(coordinate, south) == BoardMove.Swap) {
					results.Add(new List<Coordinate> { coordinate, south });
				}
				if(ValidMove(south, coordinate) == BoardMove.Swap) {
					results.Add(new List<Coordinate> { south, coordinate });
				}

				// East
				var east = CoordinateAt(coordinate, Compass.East);
				if(ValidMove(coordinate, east) == BoardMove.Swap) {
					results.Add(new List<Coordinate> { coordinate, east });
				}
				if(ValidMove(east, coordinate) == BoardMove.Swap) {
					results.Add(new List<Coordinate> { east, coordinate });
				}
			}

			// Order by the key of each move's first coordinate
			var prioritized = new List<List<Coordinate>>();
			// The sort compares key strings, not numbers, so "5:1" comes before "4:6".
			prioritized = results.OrderByDescending(m => m.First().Key).ToList();
			return prioritized;
		}

		// MARK: - ToString

		public override string ToString()
		{
			// Without tokens, the base ToString text is returned instead of a grid.
			if(Tokens == null)
			{
				return base.ToString();
			}

			var grid = new List<List<string>>();

			// Rows are printed from the highest y down, so the top line of text is the top of the
			// board. Keys are built as "x:y".
			for(var y = height - 1; y >= 0; --y)
			{
				var row = new List<string>();
				for(var x = 0; x < width; ++x)
				{
					var key = string.Format("{0}:{1}", x, y);
					if(Tokens.ContainsKey(key))
					{
						if(Tokens[key] == null)
						{
							Log.Error(string.Format("Poker.Board.ToString() tried to reference null token at coordinate={0}", key));
							row.Add("?");
						}
						else
						{
							var notation = new BRIREVAN.Tokens.Poker.CardNotationSerializer();
							// Each card's notation is left-aligned in four characters, matching
							// the four spaces used for empty cells, so columns line up. A null
							// token prints "?" and is logged.
							row.Add(string.Format("{0,-4}", notation.ToNotation(Tokens[key].Serializer)));
						}
					}
					else
					{
						row.Add("    ");
					}
				}
				grid.Add(row);
			}

			var strRows = new List<string>();
			foreach(var row in grid)
			{
				strRows.Add(string.Join(" ", row.ToArray()));
			}
			return string.Format("Board\n{0}", string.Join("\n", strRows.ToArray()));
		}
	}
}

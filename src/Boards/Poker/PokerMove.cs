/*
 * Scores one candidate move on a board of card tokens, from one player's view, and adds the result
 * into MoveWeight. The constructor runs Evaluate. Evaluate copies the move-region tokens into a
 * scratch dictionary, swaps the From and To cards in that copy and gives To to the mover. It then
 * compares hands before and after the move along the line of the move (region A) and along the two
 * crossing lines through From (B) and To (C), and adds neighbour-move, high-value and blocking
 * terms. HandEvaluate scores cards with the hole card for the mover's view, or without it for the
 * other side's view. PipEvaluateNew and its helpers turn who has claimed which cards into signed
 * scores, and OpponentHand and DefenseFactor weigh blocking. HandEvaluate leaves its crucial-card
 * results in shared fields that PipConfigEvaluation reads right after it, so the order of calls
 * matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Players;
using BRIREVAN;
using BRIREVAN.Tokens;
using BRIREVAN.Tokens.Poker;

namespace BRIREVAN.Boards.Poker
{
    /// <summary>
    /// Each instance holds one move and the scratch state of its evaluation. The private fields
    /// below are written during Evaluate and read by the helper methods, so one instance evaluates
    /// one move at a time. MoveWeight is only ever changed with +=, so calling Evaluate a second
    /// time adds on top of the first result.
    /// </summary>
    public class PokerMove
    {
        /// <summary>
        /// Evaluation runs at once when From, To and player are all non-null. If any of them is
        /// null, only a warning is logged and MoveWeight stays at its default of 0. board is stored
        /// before the check because Evaluate reads it straight away.
        /// </summary>
        public PokerMove(Board board, IPlayer player, Coordinate from, Coordinate to)
        {
            Player = player;
            From = from;
            To = to;
            this.board = board;
            if (From == null || To == null || player == null)
            {
                Log.Warning("PokerMove() incomplete move, skipping evaluation");
            }
            else
            {
                Evaluate();
            }
        }
        public Coordinate From { get; set; }
        public Coordinate To { get; set; }
        /// <summary>
        /// These are the neighbouring coordinates set by setUpRegions. Plus and Minus are the two
        /// squares across the line of the move, FromMinusB is the square beyond From on the side
        /// away from To, and ToPlusC is the square beyond To past the end of the move. Each one is
        /// null where the board has no such neighbour.
        /// </summary>
        public Coordinate ToPlus { get; set; }
        public Coordinate ToPlusC { get; set; }
        public Coordinate FromPlus { get; set; }
        public Coordinate FromMinus { get; set; }
        public Coordinate FromMinusB { get; set; }
        public Coordinate ToMinus { get; set; }
        public IPlayer Player { get; set; }
        /// <summary>
        /// This is the total built by Evaluate, where higher means a better move for Player.
        /// Individual terms added to it may be negative.
        /// </summary>
        public float MoveWeight { get; set; }
        /// <summary>
        /// HandEvaluate sets this to 1 when the cards that make the mover's hand begin at the first
        /// card of the region, and to 0 otherwise.
        /// </summary>
        public int crucialStartPos;
        /// <summary>
        /// HandEvaluate sets this to 6 when the hand's cards end at the sixth region card, and to 0
        /// otherwise. PipConfigEvaluation reads this field together with crucialStartPos.
        /// </summary>
        public int crucialEndPos;
        /// <summary>
        /// This is the number of the mover's own cards that the last HandEvaluate counted as
        /// building the hand. HandEvaluate uses it to scale the mover's score in quarters, and it
        /// also gates PipConfigEvaluation. The code caps it at 4 on several paths and logs an error
        /// when it exceeds 4. isAStraightFlush also writes it.
        /// </summary>
        public int crucialCardCount { get; set; }
        private Board board;
        /// <summary>
        /// This is the difference between the score of a fully claimed window and the score of its
        /// whole region. The sequence handlers write it and read it straight after.
        /// </summary>
        private float handReduction = 0;
        /// <summary>
        /// PipEvaluateNew and the sequence handlers set this when a whole region or window is
        /// claimed. Evaluate clears it before each region, so after a call it describes that one
        /// region only.
        /// </summary>
        private bool isMatch = false;
        /// <summary>
        /// These flags record which of regions A, B and C reached a full claim after the move. If
        /// any of them is set, Evaluate switches to the branch that drops the scores of the regions
        /// that did not match.
        /// </summary>
        private bool wasMatch = false;
        private bool wasMatchA = false;
        private bool wasMatchB = false;
        private bool wasMatchC = false;
        /// <summary>
        /// This starts false, and Evaluate sets it true only after the neighbour evaluations. As a
        /// result those neighbour evaluations skip the "P2" branches that call OpponentHand.
        /// </summary>
        private bool checkOppMatch = false;
        /// <summary>
        /// These are the card lists for each region, in the board's order for that region. The A
        /// list is reused for the before and after states, B1 and C1 hold the cards before the
        /// move, and B2 and C2 hold them after it.
        /// </summary>
        private List<TokenSerializer> regionCardsA;
        private List<TokenSerializer> regionCardsB1;
        private List<TokenSerializer> regionCardsB2;
        private List<TokenSerializer> regionCardsC1;
        private List<TokenSerializer> regionCardsC2;
        /// <summary>
        /// These hold the coordinate keys of the line through the move (A) and of the crossing
        /// lines through From (B) and To (C).
        /// </summary>
        private List<string> regionA;
        private List<string> regionB;
        private List<string> regionC;
        /// <summary>
        /// These are the lines through the neighbouring coordinates. Each stays null unless
        /// setUpRegions found the neighbour and a valid move between it and the matching end of the
        /// move.
        /// </summary>
        private List<string> regionAPlusTo;
        private List<string> regionAPlusFrom;
        private List<string> regionAMinusTo;
        private List<string> regionAMinusFrom;
        private List<string> regionBMinusFrom;
        private List<string> regionCPlusTo;
        /// <summary>
        /// DefenseFactor sets any blocking score below defenseMinimum to 0 and multiplies the rest
        /// by defenseWeight. For example, 200 becomes 170, while 149 becomes 0.
        /// </summary>
        public float defenseMinimum = 150;
        public float defenseWeight = 0.85f;

        /// <summary>
        /// When this is true, HandEvaluate and the pip handlers skip most of their logging.
        /// Evaluate sets it true only around the neighbour evaluations and false afterwards.
        /// </summary>
        private bool quiet = true;

        /////////////////////////////////////////////////////////////////
        /// public Evaluate()
        /// 
        public void Evaluate()
        {
            // This builds MoveWeight by comparing hands before and after the simulated move. The
            // mover's hole card is added to every hand scored from the mover's view below.
            TokenSerializer holeCard = board.HoleCards[Player.Id];

            // Set up cards at A, B and C regions before the move
            regionA = board.RegionAt(From, To);
            // setUpRegions has to run here, because it fills regionB, regionC, the neighbour
            // coordinates and the neighbour lines that the rest of Evaluate reads.
            setUpRegions();

            // The scratch dictionary holds a new TokenSerializer for each key in the move region.
            // The simulated swap and owner change below are made on these objects, not on
            // board.Tokens.
            Dictionary<string, TokenSerializer> tokenSerializers = new Dictionary<string, TokenSerializer>();
            foreach (var key in board.Tokens.Keys)
            {
                if (board.MoveRegion.Contains(key))
                    tokenSerializers[key] = new TokenSerializer(board.Tokens[key]);
            }

            // These are the card lists and hand scores before the move. For the "P2" player, each
            // before-score is compared with its after-move score to zero out regions the move did
            // not improve.
            regionCardsA = board.TokenSerializersAt(regionA, tokenSerializers);
            regionCardsB1 = board.TokenSerializersAt(regionB, tokenSerializers);
            regionCardsC1 = board.TokenSerializersAt(regionC, tokenSerializers);

            float hand1A = HandEvaluate(regionCardsA, holeCard);
            float hand1B = HandEvaluate(regionCardsB1, holeCard);
            float hand1C = HandEvaluate(regionCardsC1, holeCard);

            // Change tokens to after move
            tokenSerializers[From.Key] = new TokenSerializer(board.Tokens[To.Key]);
            // Both sides of the swap are built from board.Tokens rather than from the dictionary.
            // From now holds To's card and To holds From's card, and the To entry is then marked
            // as claimed by the mover.
            tokenSerializers[To.Key] = new TokenSerializer(board.Tokens[From.Key]);
            tokenSerializers[To.Key].Owner = Player.Id;

            // regionCardsA is overwritten with the after-move cards, so PipEvaluateNew for region
            // A later receives the after-move list as both its before and after argument.
            regionCardsA = board.TokenSerializersAt(regionA, tokenSerializers);
            regionCardsB2 = board.TokenSerializersAt(regionB, tokenSerializers);
            regionCardsC2 = board.TokenSerializersAt(regionC, tokenSerializers);

            // PipConfigEvaluation reads the crucial fields left by the HandEvaluate call just
            // before it. Each PipConfigEvaluation therefore has to follow its own region's
            // after-move HandEvaluate, with no other evaluation in between.
            float hand2A = HandEvaluate(regionCardsA, holeCard);
            float pipsA = PipConfigEvaluation(regionCardsA);

            float hand2B = HandEvaluate(regionCardsB2, holeCard);
            float pipsB = PipConfigEvaluation(regionCardsB2);

            float hand2C = HandEvaluate(regionCardsC2, holeCard);
            float pipsC = PipConfigEvaluation(regionCardsC2);

            float xA1 = 0;
            float xA2 = 0;
            float xOpposite = 0;
            float xOpposite2 = 0;
            float xMin1 = 0;
            float xMin2 = 0;

            // Each neighbour evaluation simulates a further step from To or From into a
            // neighbouring square, using the after-move dictionary, and returns half of the
            // change; a null line gives 0. The two A-side pairs and the B/C pair are later
            // combined with Math.Max.
            quiet = true;
            xA1 = evaluatePlusMinusRegion(tokenSerializers, regionAPlusTo, ToPlus?.Key, To.Key, holeCard);
            xMin1 = evaluatePlusMinusRegion(tokenSerializers, regionAPlusFrom, FromPlus?.Key, From.Key, holeCard);
            xA2 = evaluatePlusMinusRegion(tokenSerializers, regionAMinusTo, ToMinus?.Key, To.Key, holeCard);
            xMin2 = evaluatePlusMinusRegion(tokenSerializers, regionAMinusFrom, FromMinus?.Key, From.Key, holeCard);
            // The B/C pair simulates From stepping away from To, and To stepping onward past the
            // end of the move.
            xOpposite2 = evaluatePlusMinusRegion(tokenSerializers, regionBMinusFrom, FromMinusB?.Key, From.Key, holeCard);
            xOpposite = evaluatePlusMinusRegion(tokenSerializers, regionCPlusTo, ToPlusC?.Key, To.Key, holeCard);
            // quiet stays false from here on, so the region evaluations below log in full.
            quiet = false;

            // Evaluate additional weight for claiming high value cards
            float highValue = 0;
            // The high-value bonus is only worked out for the player whose Id is "P2".
            if (Player.Id == "P2")
            {
                // Search regions around high value cards
                for (int rg = 0; rg < board.SearchRegions.Count(); rg++)
                {
                    List<TokenSerializer> searchRegion = board.TokenSerializersAt(board.SearchRegions[rg], tokenSerializers);
                    highValue += HighValueCardsEvaluate(4, searchRegion, holeCard);
                    if (highValue > 0)
                    {
                        // opponentCount counts every claimed card, including the mover's, so the
                        // difference is the number of cards claimed by others; fewer than 5 adds
                        // 25. For example, 6 claimed cards with 2 of them the mover's give 4, so a
                        // score of 45 becomes 70.
                        int opponentCount = searchRegion.Where(c => !string.IsNullOrEmpty(c.Owner)).Count();
                        int thisCount = searchRegion.Where(c => c.Owner == Player.Id).Count();
                        if ((opponentCount - thisCount) < 5)
                            highValue += 25;
                        break;
                    }
                }

                // If high value cards not found, look for best match possibilities
                if (highValue == 0)
                {
                    List<TokenSerializer> searchRegion = board.TokenSerializersAt(board.MatchRegion, tokenSerializers);
                    highValue += HighValueCardsEvaluate(5, searchRegion, holeCard);
                    if (highValue > 0)
                    {
                        int opponentCount = searchRegion.Where(c => !string.IsNullOrEmpty(c.Owner)).Count();
                        int thisCount = searchRegion.Where(c => c.Owner == Player.Id).Count();
                        if ((opponentCount - thisCount) < 5)
                            highValue += 25;
                    }
                }

                if (highValue != 0)
                    Debug.Log(String.Format("PokerMove.Evaluate() high value adding {0}", highValue));
            }

            // From here on PipEvaluateNew may call OpponentHand for "P2", because checkOppMatch is
            // now true. isMatch is cleared so that it describes region A alone.
            isMatch = false;
            wasMatch = false;
            checkOppMatch = true;

            // The score for region A is multiplied by PipConfigEvaluation's factor of 1 or 0.5.
            // For example, a score of 150 with factor 0.5 gives 75.
            float pipEvalA = PipEvaluateNew(regionCardsA, regionCardsA, holeCard) * pipsA;
            // For "P2", a region that has no full claim and whose mover-view hand score did not
            // change contributes nothing. For example, hand1A and hand2A both equal to 25 with
            // isMatch false give a pipEvalA of 0.
            if (Player.Id == "P2" && isMatch == false && (hand2A - hand1A) == 0)
            {
                Debug.Log("PokerMove.Evaluate() zeroing A on no improvement");
                pipEvalA = 0;
            }

            // The match flag is recorded and then reset after each region, so the next
            // PipEvaluateNew starts from false.
            if (isMatch)
            {
                wasMatch = true;
                wasMatchA = true;
            }
            isMatch = false;

            // Regions B and C receive both the before and after lists, so their bad outcomes can
            // measure how much the move raised the other side's hand there.
            float pipEvalB = PipEvaluateNew(regionCardsB1, regionCardsB2, holeCard) * pipsB;
            if (Player.Id == "P2" && isMatch == false && (hand2B - hand1B) == 0)
            {
                Debug.Log("PokerMove.Evaluate() zeroing B on no improvement");
                pipEvalB = 0;
            }

            if (isMatch)
            {
                wasMatch = true;
                wasMatchB = true;
            }
            isMatch = false;

            float pipEvalC = PipEvaluateNew(regionCardsC1, regionCardsC2, holeCard) * pipsC;
            if (Player.Id == "P2" && isMatch == false && (hand2C - hand1C) == 0)
            {
                Debug.Log("PokerMove.Evaluate() zeroing C on no improvement");
                pipEvalC = 0;
            }

            if (isMatch)
            {
                wasMatch = true;
                wasMatchC = true;
            }

            // tokenSerializers[From.Key] now holds To's original card. When that card is unclaimed
            // and the after-move C hand beats the B hand, the move gains a small bonus of 1.
            if (String.IsNullOrEmpty(tokenSerializers[From.Key].Owner))
            {
                if (hand2C > hand2B)
                    MoveWeight += 1;

                if (hand2C > hand2B)
                    Debug.Log("PokerMove.Evaluate() To key unclaimed: adding 1 to this move to claim in region C");
            }

            // When nothing matched, "P2" gets all three region scores, the better value of each
            // neighbour pair and the high-value bonus. Any other player always takes the else
            // branch, which adds only the three region scores.
            if (wasMatch == false && Player.Id == "P2")
            {
                MoveWeight += pipEvalA + pipEvalB + pipEvalC + System.Math.Max(xA1, xMin1) + System.Math.Max(xA2, xMin2) + System.Math.Max(xOpposite2, xOpposite);

                MoveWeight += highValue;
            }
            else
            {
                // When at least one region matched, "P2" keeps only the matching regions. For
                // example, a match in A alone zeroes B and C, and matches in A and B keep both and
                // zero C. Neighbour scores and the high-value bonus are not added in this branch.
                if (wasMatchA && Player.Id == "P2")
                {
                    if (!wasMatchB)
                        pipEvalB = 0;
                    if (!wasMatchC)
                        pipEvalC = 0;
                    Debug.Log("PokerMove.Evaluate() AI match on region A zeroing B and/or C");
                }

                if (wasMatchB && Player.Id == "P2")
                {
                    if (!wasMatchA)
                        pipEvalA = 0;
                    if (!wasMatchC)
                        pipEvalC = 0;
                    Debug.Log("PokerMove.Evaluate() AI match on region B zeroing A and/or C");
                }

                if (wasMatchC && Player.Id == "P2")
                {
                    if (!wasMatchA)
                        pipEvalA = 0;
                    if (!wasMatchB)
                        pipEvalB = 0;
                    Debug.Log("PokerMove.Evaluate() AI match on region C zeroing A and/or B");
                }

                MoveWeight += pipEvalA + pipEvalB + pipEvalC;
            }

            // The format indices do not follow the argument order: {12} to {17} are the six
            // neighbour values, and {5} to {11} are the hand scores, the hole card and MoveWeight.
            Debug.Log(String.Format("PokerMove.Evaluate() From {0}, To {1}, pipA {2}, pipB {3}, pipC {4}, pipA+To {12}, pipA+From {13}, pipA-To {14}, pipA-From {15}, pipB-From {16}, pipC+To {17}, handA2 {5}, handB1 {6}, handB2 {7}, handC1 {8}, handC2 {9}, holeCard {10}, MoveWeight {11}",
                    From, To, pipEvalA, pipEvalB, pipEvalC, hand2A, hand1B, hand2B, hand1C, hand2C, holeCard, MoveWeight, xA1, xMin1, xA2, xMin2, xOpposite2, xOpposite));
        }

        /////////////////////////////////////////////////////////////////////
        ///    public HighValueCardsEvaluate
        /// 
        public float HighValueCardsEvaluate(int kindNumber, List<TokenSerializer> searchRegion, TokenSerializer holeCard)
        {
            // This scores the first group of equal numbers in searchRegion that reaches kindNumber
            // cards and contains the card at To, and returns 0 when no group does. Groups are
            // visited largest first. With kindNumber 4, a group with the hole card's number needs
            // only three cards.
            float result = 0;

            // Group tokenSerializers by Number
            var numbers = searchRegion.GroupBy(s => s.Number);

            // order descending by count for possible match
            var groups = numbers
                .Select(g => new CardGroup<int, List<TokenSerializer>>(g.Key, g.ToList()))
                .OrderByDescending(ordered => ordered.Cards.Count())
                .ToList();

            // idx walks the groups in size order, and hasTo marks whether the current group holds
            // the To card.
            int idx = 0;
            bool hasTo = false;
            float xSum = 0;
            float ySum = 0;

            int count = 0;
            List<TokenSerializer> group = new List<TokenSerializer>();
            // Evaluate results
            while (true)
            {
                group = groups[idx].Cards;
                // kindNumber changes to 3 for a group matching the hole card and back to 4 on the
                // next pass. A kindNumber of 5 never changes.
                if (kindNumber == 4)
                {
                    if (group.First().Number == holeCard.Number)
                        kindNumber = 3;
                }
                else if (kindNumber == 3)
                {
                    kindNumber = 4;
                }

                count = group.Count();
                // The groups are sorted by size, so the first group below the needed size ends the
                // search for all groups after it.
                if (count < kindNumber)
                    break;

                string owner;
                int opponentTotal = 0;
                int thisTotal = 0;
                // This sums the board positions of the group's cards so their average can be
                // taken, and notes whether any of them sits at To.
                for (int c = 0; c < count; c++)
                {
                    owner = group[c].Owner;
                    if (!String.IsNullOrEmpty(owner))
                    {
                        opponentTotal++;
                        if (owner == Player.Id)
                        {
                            thisTotal++;
                        }
                    }
                    xSum += group[c].Coordinate.Position.x;
                    ySum += group[c].Coordinate.Position.y;
                    if (group[c].Coordinate == To)
                        hasTo = true;
                }

                // Evaluate stamp average and add to result
                xSum /= group.Count();
                ySum /= group.Count();
                // A hit scores 15 plus 5 per card, plus 10 more when the move steps toward the
                // group's average position. For example, four 7s including To, where To.y is above
                // From.y but still below the average y, score 15 + 20 + 10 = 45.
                if (hasTo)
                {
                    hasTo = false;

                    result += 15f + (5f * count);

                    // When the x values are equal the move runs along y, so y is compared with the
                    // average; otherwise x is compared.
                    if (To.Position.x == From.Position.x)
                    {
                        if (To.Position.y > From.Position.y)
                        {
                            if (To.Position.y < ySum)
                                result += 10;
                        }
                        else
                        {
                            if (To.Position.y > ySum)
                                result += 10;
                        }
                    }
                    else
                    {
                        if (To.Position.x > From.Position.x)
                        {
                            if (To.Position.x < xSum)
                                result += 10;
                        }
                        else
                        {
                            if (To.Position.x > xSum)
                                result += 10;
                        }
                    }

                    Debug.Log(String.Format("PokerMove.HighValueCardsEvaluate() adding weight={0} to this move, fromKey = {1})", result, From));

                    // Only the first group that contains To is scored.
                    break;
                }

                idx++;
                if (groups.Count <= idx)
                    break;

                group = groups[idx].Cards;

                count = group.Count();

                if (count < kindNumber)
                    break;
            }

            return result;
        }

        /////////////////////////////////////////////////////////////////////
        ///    public HandEvaluate
        /// 
        public float HandEvaluate(List<TokenSerializer> oldCards, TokenSerializer holeCard)
        {
            // Careful -- must be zeroed at first
            crucialCardCount = 0;
            // All three crucial fields are reset because PipConfigEvaluation reads them after this
            // call, and most paths below set them only for particular hands.
            crucialStartPos = 0;
            crucialEndPos = 0;

            int correctPlayers = 0;
            int playerCountTotal = 0;

            // This scores oldCards plus the hole card in the mover's view, or oldCards alone in
            // the other side's view when holeCard is null. The score is the higher of an
            // n-of-a-kind value and a straight or flush value, and is then weighted by how many
            // cards are claimed. PipEvaluateNew, the sequence handlers and OpponentHand compare
            // results from the two views.
            float result = 0;
            bool isOpponent = false;
            List<TokenSerializer> cards = new List<TokenSerializer>();
            for (int i = 0; i < oldCards.Count; i++)
            {
                cards.Add(oldCards[i]);
            }
            // The hole card goes last, so in the mover's view the region cards keep indices 0 to
            // Count-2. The position scans below stop before the hole card.
            if (holeCard != null)
            {
                cards.Add(holeCard);
            }
            else
            {
                isOpponent = true;
            }

            CardNotationSerializer cnSerializer = new CardNotationSerializer();
            if (quiet == false)
                Debug.Log(String.Format("PokerMove.HandEvaluate(cards: {0})", string.Join(",", cards.Select(x => cnSerializer.ToNotation(x)).ToArray())));

            // Group tokenSerializers by Number
            var numbers = cards.GroupBy(s => s.Number);
            // order descending by count for possible match
            var groups = numbers
                .Select(g => new CardGroup<int, List<TokenSerializer>>(g.Key, g.ToList()))
                .OrderByDescending(ordered => ordered.Cards.Count())
                .ToList();
            // For n of a kind
            List<TokenSerializer> nOfAKind = groups.First().Cards;

            // n of a kind
            if (nOfAKind.Count() > 1)
            {
                // This switch scores the largest group of equal numbers, and only runs when that
                // group holds at least two cards. The other side's view always scores these
                // possibilities, while the mover's view needs a made hand that often involves the
                // hole card's number.
                switch (nOfAKind.Count())
                {
                    // A pair scores 1, or 10 for the other side. Two pairs score 10, or 200 for
                    // the other side. groups[1] is read only when there are more cards than the
                    // pair, so it always exists.
                    case 2:
                        if (isOpponent)
                            result = 10;
                        else
                            result = 1;

                        // check full house possibilities
                        if (nOfAKind.Count() < cards.Count)
                        {
                            List<TokenSerializer> twoKind = groups[1].Cards;
                            if (twoKind.Count() == nOfAKind.Count())
                            {
                                if (isOpponent)
                                {
                                    result = 200;
                                    if (!quiet)
                                        Debug.Log(string.Format("PokerMove.HandEvaluate() 2 of 2 scoring 200 for possible opponent full house"));
                                }
                                else
                                    result = 10;
                            }
                        }
                        break;
                    // Three equal numbers score 500 for the other side. For the mover, a second
                    // group of two or more makes a full house worth 200 when either group's number
                    // equals the hole card's; otherwise the score is 25. If the three cards are
                    // all there is, the score stays 0.
                    case 3:
                        if (isOpponent)
                        {
                            result = 500;
                            if (!quiet)
                                Debug.Log("PokerMove.HandEvaluate() scoring 500 for possible opponent 4 of a kind");
                        }
                        else
                        {
                            if (nOfAKind.Count() < cards.Count)
                            {
                                bool isFullHouse = false;
                                List<TokenSerializer> twoKind = groups[1].Cards;
                                if (twoKind.Count() >= 2)
                                {
                                    if (nOfAKind.First().Number == holeCard.Number || twoKind.First().Number == holeCard.Number)
                                    {
                                        // The full-house crucial count is the number of the
                                        // mover's cards in both groups, less one, capped at 4. For
                                        // example, 3 owned cards plus 2 owned cards give 4.
                                        crucialCardCount = nOfAKind.Where(c => c.Owner == Player.Id).Count() + twoKind.Where(c => c.Owner == Player.Id).Count() - 1;
                                        if (crucialCardCount > 4)
                                            crucialCardCount = 4;

                                        // startPos and endPos are the first and last region
                                        // indices holding either number, and the loops skip the
                                        // hole card at the end. crucialStartPos and crucialEndPos
                                        // are set when this span touches index 0 or index 5.
                                        int startPos = 0;
                                        int endPos=0;
                                        for (int i = 0; i < cards.Count() - 1; i++)
                                        {
                                            if (cards[i].Number == nOfAKind.First().Number || cards[i].Number == twoKind.First().Number)
                                            {
                                                startPos = i;
                                                break;
                                            }
                                        }
                                        for (int i = cards.Count() - 2; i >= 0; i--)
                                        {
                                            if (cards[i].Number == nOfAKind.First().Number || cards[i].Number == twoKind.First().Number)
                                            {
                                                endPos = i;
                                                break;
                                            }
                                        }
                                        // correctPlayers counts the claimed cards in the span and
                                        // playerCountTotal is the span's length. The final return
                                        // value therefore loses one point for each unclaimed card
                                        // inside the span.
                                        for (int i = startPos; i <= endPos; i++)
                                        {
                                            if (!String.IsNullOrEmpty(cards[i].Owner))
                                                correctPlayers++;
                                        }
                                        playerCountTotal = endPos - startPos + 1;
                                        if (startPos == 0)
                                            crucialStartPos = 1;
                                        if (endPos == 5) // only 6 cards
                                            crucialEndPos = 6;

                                        if (!quiet)
                                            Debug.Log(String.Format("PokerMove.HandEvaluate() scoring 200 for AI full house"));

                                        result = 200;
                                        isFullHouse = true;
                                    }
                                }

                                if (!isFullHouse)
                                {
                                    if (!quiet)
                                        Debug.Log(string.Format("PokerMove.HandEvaluate() scoring 25 for AI 3 of a kind"));

                                    result = 25;
                                }
                            }
                        }
                        break;
                    // Four equal numbers score 5000 for the other side and 500 for the mover. The
                    // mover's crucial count is the number of its cards in the group, one fewer
                    // when the group's number is the hole card's.
                    case 4:
                        if (isOpponent)
                        {
                            result = 5000;
                            if (!quiet)
                                Debug.Log("PokerMove.HandEvaluate() scoring 5000 for possible opponent 5 of kind");
                        }
                        else
                        {
                            result = 500;
                            if (!quiet)
                                Debug.Log("PokerMove.HandEvaluate() scoring 500 for AI 4 of a kind");

                            crucialCardCount = nOfAKind.Where(c=>c.Owner== Player.Id).Count();
                            if (nOfAKind.First().Number == holeCard.Number)
                                crucialCardCount--;

                            // If possible this was always meant to be a 5 card hand so calculate pips

                            int startPos = 0;
                            int endPos = 0;

                            // find the earliest and latest positions.
                            for (int i = 0; i < cards.Count() - 1; i++)
                            {
                                if (cards[i].Number == nOfAKind.First().Number)
                                {
                                    startPos = i;
                                    break;
                                }
                            }
                            for (int i = cards.Count() - 2; i >= 0; i--)
                            {
                                if (cards[i].Number == nOfAKind.First().Number)
                                {
                                    endPos = i;
                                    break;
                                }
                            }
                            // count number of pips in target range.
                            for (int i = startPos; i <= endPos; i++)
                            {
                                if (!String.IsNullOrEmpty(cards[i].Owner))
                                    correctPlayers++;
                            }
                            playerCountTotal = endPos - startPos + 1;

                            if (startPos == 0)
                                crucialStartPos = 1;
                            if (endPos == 5) // only 6 cards
                                crucialEndPos = 6;

                        }
                        break;
                    // Five or more equal numbers score 5000 for the other side, or for the mover
                    // only when the group has the hole card's number; otherwise this case adds
                    // nothing. The mover's span is measured but correctPlayers is not counted
                    // here, so each card in the span subtracts one from the result.
                    default:
                        if (isOpponent || nOfAKind.First().Number == holeCard.Number )
                        {
                            result = 5000;
                            if (!isOpponent )
                            {
                                crucialCardCount = nOfAKind.Where(c => c.Owner == Player.Id).Count();

                                int startPos = 0;
                                int endPos = 0;
                                for (int i = 0; i < cards.Count() - 1; i++)
                                {
                                    if (cards[i].Number == nOfAKind.First().Number)
                                    {
                                        startPos = i;
                                        break;
                                    }
                                }
                                for (int i = cards.Count() - 2; i >= 0; i--)
                                {
                                    if (cards[i].Number == nOfAKind.First().Number)
                                    {
                                        endPos = i;
                                        break;
                                    }
                                }
                                playerCountTotal = endPos - startPos + 1;
                                if (startPos == 0)
                                    crucialStartPos = 1;
                                if (endPos == 5) // only 6 cards
                                    crucialEndPos = 6;

                                if (crucialCardCount > 4)
                                    crucialCardCount = 4;
                            }
                            if (!quiet)
                                Debug.Log(String.Format("PokerMove.HandEvaluate() scoring 5000 for 5 of a kind or possible opponent 5 of kind"));
                        }
                        break;
                }
            }

            // sequence given suit
            // Group TokenSerializers by number
            // Remove holes
            // Order descending by number
            IOrderedEnumerable<TokenSerializer> orderedNumbers = cards
                .GroupBy(s => s.Number)
                .Select(grpx => grpx.First())
                .OrderByDescending(c => c.Number);

            // sequence or flush given suit
            // Group card by suit
            // order groups descending by Count
            List<IGrouping<TokenFlavor, TokenSerializer>> allSuits = cards
                .GroupBy(s => s.Flavor)
                .OrderByDescending(grp => grp.Count())
                .ToList();

            // First of the suits with largest count
            IGrouping<TokenFlavor, TokenSerializer> sameSuit = allSuits.First();

            // orderedNumbers keeps the first card of each distinct number, highest number first,
            // so testing for a straight becomes testing a span. For example, five distinct numbers
            // form a straight when the top number minus the fifth is 4. sameSuit is the largest
            // suit group, and when suits tie it is the one GroupBy met first.
            bool hasFlush = false;
            bool hasMaybeFlush = false;
            bool hasStraightFlush = false;
            bool hasRoyalFlush = false;
            bool hasStraight = false;
            bool hasMaybeStraight = false;
            bool hasMaybeStraightFlush = false;
            bool hasMaybeRoyalFlush = false;
            // The other side's view accepts a four-card draw. Four cards of one suit count as a
            // possible flush, and four distinct numbers spanning 3 or 4 count as a possible
            // straight. For example, 9, 8, 7 and 5 span 4 and count.
            if (isOpponent)
            {
                if (cards.Count == 4)
                {
                    // Four of same suit or possible straight flush
                    hasMaybeFlush = sameSuit.Count() == 4;
                    if (orderedNumbers.Count() == 4)
                    {
                        int start = orderedNumbers.First().Number;
                        int lowNumber = orderedNumbers.ElementAt(3).Number;
                        hasMaybeStraight = (start - lowNumber) == 3;
                        if (!hasMaybeStraight)
                            hasMaybeStraight = (start - lowNumber) == 4;

                        hasMaybeStraightFlush = hasMaybeFlush && hasMaybeStraight;
                    }
                }
                else if (cards.Count >= 5)
                {
                    // Four or more cards of same Suit?
                    hasMaybeFlush = sameSuit.Count() >= 4;

                    if (orderedNumbers.Count() >= 4)
                    {
                        // The loop tries every window of four distinct numbers, including the
                        // last four and the case of exactly four distinct numbers.
                        for (int i = 0; i < orderedNumbers.Count() - 3; i++)
                        {
                            hasMaybeStraight = orderedNumbers.ElementAt(i).Number - orderedNumbers.ElementAt(i + 3).Number == 3;
                            if (hasMaybeStraight)
                            {
                                hasMaybeStraightFlush = isAStraightFlush(orderedNumbers, i, 4, 0);
                                if (hasMaybeStraightFlush)
                                    hasMaybeRoyalFlush = isAStraightFlush(orderedNumbers, i, 4, 13);
                                break;
                            }

                            hasMaybeStraight = orderedNumbers.ElementAt(i).Number - orderedNumbers.ElementAt(i + 3).Number == 4;
                            if (hasMaybeStraight)
                            {
                                hasMaybeStraightFlush = isAStraightFlush(orderedNumbers, i, 4, 0);
                                if (hasMaybeStraightFlush)
                                    hasMaybeRoyalFlush = isAStraightFlush(orderedNumbers, i, 4, 13);
                                break;
                            }
                        }
                    }
                }
            }
            else // is player
            {
                // The mover's view needs a made hand. With five cards, which means four region
                // cards plus the hole card, five of one suit make a flush and five distinct
                // numbers spanning 4 make a straight. Either one sets the crucial count to the
                // number of the mover's cards less one.
                if (cards.Count == 5)
                {
                    hasFlush = sameSuit.Count() == 5;
                    if (orderedNumbers.Count() == 5)
                    {
                        hasStraight = orderedNumbers.First().Number - orderedNumbers.ElementAt(4).Number == 4;
                    }

                    if (hasFlush || hasStraight)
                    {
                        crucialCardCount = cards.Where(c => c.Owner == Player.Id).Count() - 1;
                    }

                    hasStraightFlush = hasFlush && hasStraight;
                }
                else if (cards.Count >= 6)
                {
                    // With six or more cards, a flush needs five cards of one suit, and the hole
                    // card has to be in that suit.
                    hasFlush = sameSuit.Count() >= 5 && holeCard.Flavor == sameSuit.First().Flavor;
                    if (hasFlush)
                    {
                        crucialCardCount = sameSuit.Where(c => c.Owner == Player.Id).Count() - 1;
                    }

                    // Tentatively this person has a straight of len 5
                    // Do any of these three numbers belong to the person
                    // Revise the min and max array indices based on the findings
                    // The number of tokens you own are the # of pips in the match
                    if (orderedNumbers.Count() >= 5)
                    {
                        // A window of five distinct numbers spanning 4 counts only when one of its
                        // entries is the hole card object itself, compared by reference. If a
                        // region card has the same number as the hole card, that region card
                        // represents the number instead.
                        for (int i = 0; i < orderedNumbers.Count() - 4; i++)
                        {
                            hasStraight = orderedNumbers.ElementAt(i).Number - orderedNumbers.ElementAt(i + 4).Number == 4;
                            if (orderedNumbers.ElementAt(i) != holeCard &&
                                 orderedNumbers.ElementAt(i + 1) != holeCard &&
                                 orderedNumbers.ElementAt(i + 2) != holeCard &&
                                 orderedNumbers.ElementAt(i + 3) != holeCard &&
                                 orderedNumbers.ElementAt(i + 4) != holeCard)
                            {
                                hasStraight = false;
                            }
                            if (hasStraight)
                            {
                                // A straight sets the crucial count to 3, that is -1 plus four
                                // steps. isAStraightFlush then replaces it with 4 when all five
                                // share a suit. The second call, with high set to 14, marks a
                                // royal flush only when the top number is 14.
                                crucialCardCount = -1;
                                if (i == 0)
                                    crucialStartPos = 1;
                                if (i == 5)
                                    crucialEndPos = 6;

                                for (int j = i; j < i + 4; j++)
                                {
                                    crucialCardCount++;
                                }
                                hasStraightFlush = isAStraightFlush(orderedNumbers, i, 5, 0);
                                if (hasStraightFlush)
                                    hasRoyalFlush = isAStraightFlush(orderedNumbers, i, 5, 14);
                                break;
                            }
                            // For windows that are not straights, crucialStartPos or crucialEndPos
                            // is set when the first or sixth region card belongs to the largest
                            // suit.
                            if (cards[0].Flavor == sameSuit.First().Flavor)
                                crucialStartPos = 1;
                            if (cards[5].Flavor == sameSuit.First().Flavor)
                                crucialEndPos = 6;
                        }
                    }
                    // PipConfigEvaluation treats 4 as the full count and the weight below
                    // assumes at most 4 (4 × 0.25 = 1), so the count is capped.
                    if (crucialCardCount > 4)
                        crucialCardCount = 4;
                }
            }

            // The straight and flush ranks can only raise the score: 10000 for a royal flush, 3500
            // for a straight flush, 150 for a flush and 100 for a straight. A possible hand in the
            // other side's view counts the same as a made one. For example, a pair worth 1
            // together with a flush becomes 150, while four of a kind worth 500 stays at 500.
            if (hasStraightFlush)
            {
                if (hasRoyalFlush)
                {
                    if (!quiet)
                        Debug.Log(String.Format("PokerMove.HandEvaluate(is Royal Flush: {0})", hasRoyalFlush));
                    if (result < 10000)
                        result = 10000;
                }
                else
                {
                    if (!quiet)
                        Debug.Log(String.Format("PokerMove.HandEvaluate(isStraightFlush: {0})", hasStraightFlush));
                    if (result < 3500)
                        result = 3500;
                }
            }
            else if (hasMaybeStraightFlush)
            {
                if (hasMaybeRoyalFlush)
                {
                    if (!quiet)
                        Debug.Log(String.Format("PokerMove.HandEvaluate(isPossible Royal Flush: {0})", hasMaybeRoyalFlush));
                    if (result < 10000)
                        result = 10000;
                }
                else
                {
                    if (!quiet)
                        Debug.Log(String.Format("PokerMove.HandEvaluate(isPossibleStraightFlush: {0})", hasMaybeStraightFlush));
                    if (result < 3500)
                        result = 3500;
                }
            }
            else if (hasFlush)
            {
                if (!quiet)
                    Debug.Log(String.Format("PokerMove.HandEvaluate(isFlush: {0})", hasFlush));
                if (result < 150)
                    result = 150;
            }
            else if (hasMaybeFlush)
            {
                if (result < 150)
                    result = 150;
                if (!quiet)
                    Debug.Log(String.Format("PokerMove.HandEvaluate(isPossibleFlush: {0} result: {1})", hasMaybeFlush, result));
            }
            else if (hasStraight)
            {
                if (!quiet)
                    Debug.Log(String.Format("PokerMove.HandEvaluate(isStraight: {0})", hasStraight));
                if (result < 100)
                    result = 100;
            }
            else if (hasMaybeStraight)
            {
                if (!quiet)
                    Debug.Log(String.Format("PokerMove.HandEvaluate(isPossibleStraight: {0})", hasMaybeStraight));
                if (result < 100)
                    result = 100;
            }

            if (!quiet)
                Debug.Log(String.Format("PokerMove.HandEvaluate(result: {0})", result));

            // result for opponent
            float weight = 1;
            // totalPlayer counts the claimed cards and ownCount counts the mover's cards. The hole
            // card is included in these counts only when it has an owner.
            int totalPlayer = cards.Where(c => !String.IsNullOrEmpty(c.Owner)).Count();
            int ownCount = cards.Where(c => c.Owner == Player.Id).Count();

            // In the other side's view, the score is scaled by a quarter for each claimed card up
            // to four, and left whole above four. For example, three 8s among four cards score
            // 500; with three of them claimed the result is 375, and with none claimed it is 0.
            if (isOpponent)
            {
                if (totalPlayer <= 4)
                {
                    weight = totalPlayer * 0.25f;
                }

                if (!quiet)
                    Debug.Log(String.Format("PokerMove.HandEvaluate other player adjusted result: {0})", result * weight));
                return result * weight;
            }

            // Below here we're calculating for our AI as player is isOpponent and we're leaving this function
            if (crucialCardCount > 4)
                Debug.LogError(String.Format("PokerMove.HandEvaluate invalid crucialCardCount = {0}", crucialCardCount));

            // In the mover's view, a crucial count scales the score by quarters, so 3 gives 0.75.
            // Without one, while some card is still unclaimed, each owned card adds 0.125 and each
            // card claimed by someone else adds 0.065. When every card is claimed and there is no
            // crucial count, the weight stays 1.
            if (crucialCardCount > 0)
            {
                weight = crucialCardCount * 0.25f;
            }
            else if (totalPlayer < cards.Count)
            {
                weight = ownCount * 0.125f + ((totalPlayer - ownCount) * 0.065f);
            }

            if (!quiet)
                Debug.Log(String.Format("PokerMove.HandEvaluate adjusted (by {0}) result: {1})", weight, result));

            // For example, a full house of 200 with a crucial count of 3 and a span of five cards,
            // four of them claimed, gives 200 × 0.75 + 4 − 5 = 149.
            return result * weight + correctPlayers - playerCountTotal;
        }

        /////////////////////////////////////////////////////////////////////
        ///     public isAStraightFlush
        /// 
        public bool isAStraightFlush(IOrderedEnumerable<TokenSerializer> orderedNumbers, int start, int checkCount, int high)
        {
            // This checks that checkCount entries of orderedNumbers, starting at start, share the
            // suit of the first one; each entry is the first card seen with that number. With
            // checkCount 4 and a non-zero high, the top number has to be high or high+1. With
            // checkCount 5 it has to equal high. A true five-card result also sets
            // crucialCardCount to 4, the roll counter after five steps from -1.
            int roll = -1;
            // If there are fewer than start+4 entries, or checkCount is not 4 or 5, the call is
            // logged and returns false. The index check inside the loop catches a five-card window
            // that runs past the end.
            if (orderedNumbers.Count() < 4 + start || checkCount < 4 || checkCount > 5)
            {
                Debug.LogError(String.Format("PokerMove.isAStraightFlush needs 4 or 5 cards, count = {0}, checkCount = {1}", orderedNumbers.Count(), checkCount));
                return false;
            }

            TokenFlavor flavor = orderedNumbers.ElementAt(start).Flavor;
            for (int i = start; i < start + checkCount; i++)
            {
                if (i >= orderedNumbers.Count())
                {
                    Debug.LogError(String.Format("PokerMove.isAStraightFlush false due to range exception: count = {0}, start = {1}, checkCount = {2}, index = {3}",
                        orderedNumbers.Count(), start, checkCount, i));
                    return false;
                }
                if (orderedNumbers.ElementAt(i).Flavor != flavor)
                    return false;

                if (checkCount == 5)
                    roll++;
            }

            if (checkCount == 4)
            {
                if (high != 0)
                {
                    int currentNum = orderedNumbers.ElementAt(start).Number;
                    if (high != currentNum && currentNum != high + 1)
                        return false;
                }
            }

            if (checkCount == 5)
            {
                int currentNum = orderedNumbers.ElementAt(start).Number;
                if (high != currentNum && high != 0)
                    return false;
                crucialCardCount = roll;
            }

            return true;
        }

        /// <summary>
        /// Returns 0 for any input; Evaluate and the other methods shown call PipEvaluateNew
        /// instead.
        /// </summary>
        public float PipEvaluate(List<TokenSerializer> cards, float hand2, TokenSerializer holeCard)
        {
            return 0;
        }

        /// <summary>
        /// Cards must be in proper order for either player
        /// </summary>
        /// <param name="cards1"></param>
        /// <param name="cards2"></param>
        /// <param name="holeCard"></param>
        /// <returns></returns>
        public float PipEvaluateNew(List<TokenSerializer> cards1, List<TokenSerializer> cards2, TokenSerializer holeCard)
        {
            // This scores one region after the move (cards2) against the same region before it
            // (cards1), based on who has claimed which cards. Good outcomes return the mover's
            // hand, which is positive. Bad outcomes return minus the rise in the other side's
            // hand, which is positive when the move lowered that hand. The method checks four-card
            // regions first, then six-card regions by full claim, then four- and five-card
            // windows, then the count of claims; other region sizes log an error and return 0.
            float result = 0;

            int count = cards2.Count();
            // totalPips counts every claimed card, including the mover's, while validPips counts
            // only the mover's cards.
            int totalPips = cards2.Where(c => !String.IsNullOrEmpty(c.Owner)).Count();
            int validPips = cards2.Where(c => c.Owner == Player.Id).Count();

            // multi is 1, so pipAdjust and negPipAdjust act as plain signs of +1 and -1.
            float multi = 1;

            float pipAdjust = 1 * multi;
            float negPipAdjust = -1 * multi;

            // For any region size, two or fewer claimed cards are decided by HandleTwoPipsOrLess.
            if (totalPips <= 2)
            {
                // Use HandleTwoPipsOrLess()
                return result = HandleTwoPipsOrLess(totalPips, validPips, multi, cards1, cards2, holeCard);
            }

            // With four cards, every claim count of 3 or 4 returns inside this block, so four-card
            // regions never reach the six-card rules below.
            if (count == 4)
            {
                float hand2 = HandEvaluate(cards2, holeCard);
                if (totalPips == 4)
                {
                    isMatch = true;

                    // Can add or subtract opponents hand
                    if (Player.Id == "P2" && checkOppMatch)
                    {
                        if (validPips == 4)
                        {
                            Debug.Log(String.Format("4 - Deck area good match hand = {0}", hand2));
                            return pipAdjust * hand2;
                        }
                        else
                        {
                            // maybe block opponent
                            float oppFull = OpponentHand(cards2, cards1, hand2);
                            if (validPips <= 3 && validPips >= 2)
                            {
                                Debug.Log(String.Format("4 - Deck area good SUBBING match hand + opponent hand = {0} for match hand = {1}", oppFull, hand2));
                                return pipAdjust * (hand2 + oppFull);
                            }
                            else
                            {
                                Debug.Log(String.Format("4 - Deck area SUBBING reduction of opponent hand = {0} for match hand = {1}", oppFull, hand2));
                                if (oppFull - hand2 > 0)
                                    return pipAdjust * DefenseFactor(oppFull - hand2);
                                else
                                    return pipAdjust * (oppFull - hand2);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise, owning two or more cards returns the mover's hand. Owning
                        // fewer returns minus the other side's rise, and for "P2" a positive
                        // result is passed through DefenseFactor.
                        if (validPips >= 2)
                        {
                            result = pipAdjust * (hand2);
                            Debug.Log(String.Format("PokerMove.PipEvaluate 4-card deck pips: {0} playerPips: {1} returning good: {2}", totalPips, validPips, result));
                            return result;
                        }
                        else
                        {
                            result = negPipAdjust  * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                            Debug.Log(String.Format("PokerMove.PipEvaluate 4-card deck pips: {0} playerPips: {1} returning bad: {2}", totalPips, validPips, result));
                            // Plenty of opportunities still bump down AI score
                            if (Player.Id == "P2" && result > 0)
                            {
                                result = DefenseFactor(result);
                            }
                            return result;
                        }
                    }
                }
                else if (totalPips == 3)
                {
                    // Three claims among four cards count as good only when all three belong to
                    // the mover.
                    if (validPips == 3)
                    {
                        result = pipAdjust * HandEvaluate(cards2, holeCard);
                        Debug.Log(String.Format("PokerMove.PipEvaluate 4-card deck pips: {0} playerPips: {1} returning good: {2}", totalPips, validPips, result));
                        return result;
                    }
                    else
                    {
                        result = negPipAdjust * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                        Debug.Log(String.Format("PokerMove.PipEvaluate 4-card deck pips: {0} playerPips: {1} returning bad: {2}", totalPips, validPips, result));
                        return result;
                    }
                }
            }
            // Only a 6 card region for move region, not 5
            else if (count != 6)
            {
                Debug.LogError(String.Format("PokerMove.PipEvaluate expecting 6-card region, got: {0} cards", count));
                CardNotationSerializer cnSer = new CardNotationSerializer();
                Debug.LogError(String.Format("PokerMove.PipEvaluate bad region cards: {0})", string.Join(",",cards2.Select(x => cnSer.ToNotation(x)).ToArray())));
                return 0;
            }

            // When all six cards are claimed, owning fewer than three scores the move as defence.
            // Owning three or more scores it as the mover's hand, and "P2" holding three or four
            // also adds OpponentHand's score.
            if (totalPips == 6)
            {
                isMatch = true;

                // Player has no visibility in 6 card case, just assume not a good hand        
                if (validPips < 3)
                {
                    // For "P2", when OpponentHand's score beats the other side's current hand, the
                    // difference is returned; otherwise the result is minus that hand. If
                    // OpponentHand finds no eligible neighbour it returns hand2B itself, which
                    // leads to -hand2B. For example, 250 against 150 returns 100.
                    if (Player.Id == "P2" && checkOppMatch)
                    {
                        float hand2B = HandEvaluate(cards2, null);
                        float oppFull = OpponentHand(cards2, cards1, hand2B);
                        if (oppFull > hand2B)
                        {
                            Debug.Log(String.Format("6a Full 6-card hand SUBBING reduction of opponent hand = {0} for opponent hand = {1}", oppFull, hand2B));
                            return pipAdjust * (oppFull - hand2B);
                        }
                        else
                        {
                            Debug.Log(String.Format("6a Full 6-card hand bad hand = {0}", hand2B));
                            return negPipAdjust *  hand2B;
                        }
                    }
                    else
                    {
                        Debug.Log("6a return bad-- may be + if made worse hand or - if made better hand");
                        return negPipAdjust  * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                    }
                }
                else
                {
                    if (Player.Id == "P2" && validPips <= 4 && validPips >= 3 && checkOppMatch)
                    {
                        float hand2A = HandEvaluate(cards2, holeCard);
                        float oppFull = OpponentHand(cards2, cards1, hand2A);
                        Debug.Log(String.Format("6b Full 6-card hand SUBBING match hand + opponent hand = {0} for match hand = {1}", oppFull, hand2A));
                        return pipAdjust * (hand2A + oppFull);
                    }
                    else
                    {
                        Debug.Log("6b return good");
                        return pipAdjust * HandEvaluate(cards2, holeCard);
                    }
                }
            }

            // Four-card windows covering cards 0–3, 1–4 and 2–5 are tried first, then the
            // five-card windows 0–4 and 1–5. The first handler that returns true decides the
            // result.
            foreach (int sequence in new int[] { 1, 2, 3 })
            {
                if (Handle4CardSequences(out result, sequence, cards1, cards2, holeCard))
                {
                    return result;
                }
            }


            foreach (int sequence in new int[] { 0, 1 })
            {
                if (Handle5CardSequences(out result, sequence, cards1, cards2, holeCard))
                {
                    return result;
                }
            }

            // (totalPips == 5) 
            if (totalPips == 5)
            {
                // Five claims that no window caught are good when the mover owns four or more.
                // Otherwise the result is minus the other side's rise.
                if (validPips < 4)
                {
                    Debug.Log("6a return bad");
                    return negPipAdjust * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                }
                else
                {
                    Debug.Log("6b return good");
                    return pipAdjust * HandEvaluate(cards2, holeCard);
                }
            }


            // (totalPips == 4)
            if (totalPips == 4)
            {
                // With four claims, if the middle cards at indices 2 and 3 are both claimed, two
                // owned cards are enough. Otherwise three are needed, and the bad result is minus
                // the other side's whole hand rather than its rise.
                if (!String.IsNullOrEmpty(cards2[2].Owner) && !String.IsNullOrEmpty(cards2[3].Owner))
                {
                    if (validPips < 2)
                    {
                        Debug.Log("6c return bad");
                        return negPipAdjust * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                    }
                    else
                    {
                        Debug.Log("6d return good");
                        return pipAdjust * HandEvaluate(cards2, holeCard);
                    }
                }
                else if (validPips < 3)
                {
                    Debug.Log("6e return bad");
                    return negPipAdjust * HandEvaluate(cards2, null);
                }
                else
                {
                    Debug.Log("6f return good");
                    return pipAdjust * HandEvaluate(cards2, holeCard);
                }
            }

            // Only three claims can remain here, since two or fewer returned earlier. If others
            // hold at least one more card than the mover, meaning the mover owns at most one, the
            // result is minus the other side's rise, or -1 when the move left that hand unchanged.
            // Otherwise the mover's hand is returned.
            if ((totalPips - validPips) >= (validPips + 1))
            {
                float val = HandEvaluate(cards2, null) - HandEvaluate(cards1, null);
                if (val == 0)
                {
                    Debug.Log("pipeval 6-card 3 pips return bad (without any hand score value)");
                    return negPipAdjust;
                }
                Debug.Log("pipeval 6-card 3 pips return hand reduction (may be + or -)");
                return negPipAdjust * val;
            }

            Debug.Log("pipeval 6-card 3 pips return good");
            return pipAdjust * HandEvaluate(cards2, holeCard);
        }

        /// <summary>
        /// This sorts zero to two claims into good or bad. No claims is good, one claim is good
        /// only if it is the mover's, and two claims are good when the mover has at least one.
        /// result first holds the sign +1 or -1, which selects the formula below. PipEvaluateNew
        /// passes 1 as pipAdjust.
        /// </summary>
        public float HandleTwoPipsOrLess(int pips, int playerPips, float pipAdjust, List<TokenSerializer> cards1, List<TokenSerializer> cards2, TokenSerializer holeCard)
        {
            float result = 0;
            float multi = 1;
            float negMultiplier = -1;
            if (pips == 0)
            {
                if (!quiet)
                    Debug.Log("PokerMove.HandleTwoPipsOrLess 0 pips = good");
                result = multi;
            }
            else if (pips == 1)
            {
                if (playerPips == 1)
                {
                    if (!quiet)
                        Debug.Log("PokerMove.HandleTwoPipsOrLess 1 pip (this player) = good");
                    result = multi;
                }
                else
                {
                    if (!quiet)
                        Debug.Log("PokerMove.HandleTwoPipsOrLess 1 pip (other player) = bad");
                    result = negMultiplier;
                }
            }
            else if (pips == 2)
            {
                if (playerPips >= 1)
                {
                    if (!quiet)
                        Debug.Log("PokerMove.HandleTwoPipsOrLess 2 pips, (1 or 2 this player) = good");
                    result = multi;
                }
                else
                {
                    if (!quiet)
                        Debug.Log("PokerMove.HandleTwoPipsOrLess 2 pips (both other player) = bad");
                    result = negMultiplier;
                }
            }

            // A good result returns the mover's after-move hand. A bad result returns minus the
            // other side's rise, so it is positive when the move lowered that hand. A pips value
            // above 2 matches neither case, is logged, and returns 0.
            if (result == multi)
            {
                result = result * HandEvaluate(cards2, holeCard) * pipAdjust;
                return result;
            }
            else if (result == negMultiplier)
            {
                result = result * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null)) * pipAdjust;
                return result;
            }
            else
            {
                Debug.LogError("PokerMove.HandleTwoPipsOrLess() no result!");
            }
            return result;
        }

        /// <summary>
        /// This examines one four-card window of a six-card region and returns true with a result
        /// when that window decides the region. Sequence 1 takes cards 0–3 and needs card 4
        /// unclaimed. Sequence 2 takes cards 1–4 with cards 0 and 5 unclaimed. Sequence 3 takes
        /// cards 2–5 with card 1 unclaimed. Sequence 0 takes cards 0–3 with no condition, and an
        /// unknown sequence is logged and starts at 0.
        /// </summary>
        public bool Handle4CardSequences(out float result, int sequence, List<TokenSerializer> cards1, List<TokenSerializer> cards2, TokenSerializer holeCard)
        {
            result = 0;
            float multi = 1;
            float negMultiplier = -1;
            // Opponent is more likely to block a forced block
            float forcedMulti = 2;
            float negForcedMulti = -2;
            int start = 0;
            switch (sequence)
            {
                case 0:
                    start = 0;
                    break;
                case 1:
                    if (!String.IsNullOrEmpty(cards2[4].Owner))
                        return false;
                    start = 0;
                    break;
                case 2:
                    if (!String.IsNullOrEmpty(cards2[0].Owner) || (!String.IsNullOrEmpty(cards2[5].Owner)))
                        return false;
                    start = 1;
                    break;
                case 3:
                    if (!String.IsNullOrEmpty(cards2[1].Owner))
                        return false;
                    start = 2;
                    break;
                default:
                    Debug.LogError(String.Format("Handle4cards bad sequence number = {0}", sequence));
                    break;
            }

            List<TokenSerializer> c4cards = new List<TokenSerializer>();
            int c4pips = 0;
            int c4playerPips = 0;

            for (int i = start; i < 4 + start; i++)
            {
                c4cards.Add(cards2[i]);
                string owner = cards2[i].Owner;
                if (!String.IsNullOrEmpty(owner))
                {
                    c4pips++;
                    if (owner == Player.Id)
                    {
                        c4playerPips++;
                    }
                }
            }

            Debug.Log(String.Format("4-card sequence {0} pips = {1}", sequence, c4pips));

            // Three claims in the window, without the mover owning all three, is bad. If the mover
            // owns two, the result is minus the other side's window hand; if fewer, it is minus
            // the other side's rise over the whole region.
            if (c4pips == 3 && c4playerPips < 3)
            {
                if (c4playerPips == 2)
                {
                    if (!quiet)
                        Debug.Log("wab return bad * 4-card hand");
                    result = negMultiplier * HandEvaluate(c4cards, null);
                }
                else
                {
                    if (!quiet)
                        Debug.Log("wab return bad * 6-card hand reduction (may be 0)");
                    result = negMultiplier * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                }
                return true;
            }

            // A fully claimed window is a match. With fewer than two owned cards it is scored from
            // the other side's view. If the window alone scores the same as the whole region, the
            // region's rise is used; otherwise the window's rise is used, and for players other
            // than "P2" it is doubled.
            if (c4pips == 4)
            {
                isMatch = true;

                if (c4playerPips < 2)
                {
                    float hand2 = HandEvaluate(cards2, null);
                    float hand1 = HandEvaluate(c4cards, null);
                    handReduction = hand1 - hand2;
                    if (handReduction == 0)
                    {
                        float hand1n = HandEvaluate(cards1, null);
                        result = negMultiplier * (hand2 - hand1n);

                        if (result > 0)
                        {
                            if (!quiet)
                                Debug.Log(String.Format("4-card sequence positive from bad * (hand2={0} - hand1={1})", hand2, hand1n));
                            if (Player.Id == "P2")
                            {
                                // For "P2", a positive result means the move lowered the other
                                // side's hand, and it counts only if it reaches defenseMinimum.
                                result = DefenseFactor(result);
                            }
                        }
                        else
                        {
                            if (!quiet)
                                Debug.Log(String.Format("4-card sequence return bad * (hand2={0} - hand1={1})", hand2, hand1n));
                        }
                        return true;
                    }

                    if (!quiet)
                        Debug.Log("wbb return bad2 (P1 only) or bad");

                    if (Player.Id == "P2")
                    {
                        result = negMultiplier * (hand1 - HandEvaluate(cards1, null));

                        if (result > 0)
                        {
                            result = DefenseFactor(result);
                        }
                    }
                    else
                    {
                        result = negForcedMulti * (hand1 - HandEvaluate(cards1, null));
                    }
                    return true;
                }

                // With two or more owned cards, result2 is the mover's hand over the whole region
                // and result1 is the mover's hand over the window. "P2" with blocking checks on
                // returns the window hand plus OpponentHand's score.
                int opponentCount = cards2.Where(c => !String.IsNullOrEmpty(c.Owner)).Count();
                float result2 = HandEvaluate(cards2, holeCard);
                float result1 = HandEvaluate(c4cards, holeCard);

                handReduction = result1 - result2;

                if (Player.Id == "P2" && (c4playerPips <= 3) && checkOppMatch)
                {
                    if (c4playerPips <= 3)
                    {
                        float oppFull = OpponentHand(c4cards, cards1, result1);
                        if (!quiet)
                            Debug.Log(String.Format("4-card 1 SUBBING match hand + opponent match hand = {0} for match hand = {1}", oppFull, result1));
                        result = result1 + oppFull;
                        return true;
                    }
                    else
                    {
                        int thisCount = cards2.Where(c => c.Owner == Player.Id).Count();
                        if ((opponentCount - thisCount) > 2)
                        {
                            float hand2C = HandEvaluate(cards2, null);
                            if (!quiet)
                                Debug.Log(String.Format("4-card 2 SUBBING match hand + opponent full sequence hand = {0} for match hand = {1}", hand2C, result1));
                            result = result1 + hand2C;
                            return true;
                        }
                    }
                }

                // Otherwise, equal window and region scores return the region hand, doubled for
                // players other than "P2". When opponentCount is 4, the region's only claims are
                // the window's four, and the window's excess over the region is returned. Any
                // other case returns minus the window hand.
                if (handReduction == 0)
                {
                    if (!quiet)
                        Debug.Log("wbg return good2 (P1 only) or good");
                    if (Player.Id == "P2")
                    {
                        result = multi * result2;
                    }
                    else
                    {
                        result = forcedMulti * result2;
                    }
                }
                else if (opponentCount == 4)
                {
                    if (!quiet)
                        Debug.Log("wbg return good (=bad on hand reduction)");
                    result = multi * (result1 - result2);
                }
                else
                {
                    if (!quiet)
                        Debug.Log("wbg return bad on hand reduction");
                    result = negMultiplier * result1;
                }
                return true;
            }

            // When the window shows no three-claim or four-claim pattern, the caller moves on to
            // the next window.
            return false;
        }

        /// <summary>
        /// This applies the same approach to the five-card windows: sequence 0 covers cards 0–4 and
        /// sequence 1 covers cards 1–5, with no condition on the card left out. A window with all
        /// five cards claimed is a match. Fewer than three owned cards is scored from the other
        /// side's view as in the four-card case, with the result doubled for players other than
        /// "P2".
        /// </summary>
        public bool Handle5CardSequences(out float result, int sequence, List<TokenSerializer> cards1, List<TokenSerializer> cards2, TokenSerializer holeCard)
        {
            result = 0;
            float multi = 1;
            float negMultiplier = -1;
            // Opponent is more likely to block a forced block
            float forcedMulti = 2;
            float negForcedMulti = -2;
            // This tripling is used for players other than "P2" who own fewer than four region
            // cards when the window and region hands score the same.
            float firstCrucialMulti = 3;
            int start = 0;
            switch (sequence)
            {
                case 0:
                    start = 0;
                    break;
                case 1:
                    start = 1;
                    break;
                default:
                    Debug.LogError(String.Format("Handle5cards bad sequence number = {0}", sequence));
                    break;
            }

            List<TokenSerializer> c5cards = new List<TokenSerializer>();
            int c5total = cards2.Where(c => !String.IsNullOrEmpty(c.Owner)).Count();
            int c5pips = 0;
            int c5playerPips = 0;

            // For a 5 card sequence
            for (int i = start; i < 5 + start; i++)
            {
                c5cards.Add(cards2[i]);
                string owner = cards2[i].Owner;
                if (!String.IsNullOrEmpty(owner))
                {
                    c5pips++;
                    if (owner == Player.Id)
                    {
                        c5playerPips++;
                    }
                }
            }

            Debug.Log(String.Format("5-card sequence {0} pips = {1}", sequence, c5pips));

            if (c5pips == 5)
            {
                isMatch = true;

                // Perhaps force a block in this situation
                if (c5playerPips < 3)
                {
                    float hand2 = HandEvaluate(cards2, null);
                    float hand1 = HandEvaluate(c5cards, null);
                    handReduction = hand1 - hand2;
                    if (handReduction == 0)
                    {
                        float hand1n = HandEvaluate(cards1, null);
                        result = negMultiplier * (hand2 - hand1n);

                        if (result > 0)
                        {
                            if (!quiet)
                                Debug.Log(String.Format("5-card unexpected positive from bad * (hand2={0} - hand1={1})", hand2, hand1n));
                            if (Player.Id == "P2")
                            {
                                result = DefenseFactor(result);
                            }
                        }
                        else
                        {
                            if (!quiet)
                                Debug.Log(String.Format("5-card return bad * (hand2={0} - hand1={1})", hand2, hand1n));
                        }
                        return true;
                    }

                    if (!quiet)
                        Debug.Log("5-card return bad2 (P1 only) or bad");

                    if (Player.Id == "P2")
                    {
                        result = negMultiplier * (hand1 - HandEvaluate(cards1, null));

                        if (result > 0)
                        {
                            result = DefenseFactor(result);
                        }
                    }
                    else
                    {
                        result = negForcedMulti * (hand1 - HandEvaluate(cards1, null));
                    }
                    return true;
                }

                // With three or more owned cards, "P2" owning exactly three adds OpponentHand's
                // score to the window hand. For other players whose window and region hands tie,
                // the region hand is tripled when they own fewer than four cards and doubled
                // otherwise. Every other case returns the window hand.
                float result2 = HandEvaluate(cards2, holeCard);
                float result1 = HandEvaluate(c5cards, holeCard);

                handReduction = result1 - result2;

                // AI can add or subtract his match for best decision
                if (Player.Id == "P2" && (c5playerPips == 3) && checkOppMatch)
                {
                    float oppFull = OpponentHand(c5cards, cards1, result1);
                    if (!quiet)
                        Debug.Log(String.Format("5-card SUBBING match hand + opponent hand = {0} for hand = {1}", oppFull, result1));
                    result = result1 + oppFull;
                    return true;
                }

                if (Player.Id != "P2" && handReduction == 0)
                {
                    int mine = cards2.Where(c => c.Owner == Player.Id).Count();
                    if (mine < 4)
                    {
                        if (!quiet)
                            Debug.Log("5-card return good3");
                        result = firstCrucialMulti * result2;
                        return true;
                    }
                    else
                    {
                        if (!quiet)
                            Debug.Log("5-card return good2");
                        result = forcedMulti * result2;
                        return true;
                    }
                }

                if (!quiet)
                    Debug.Log("5-card return good");
                result = multi * result1;
                return true;
            }
            // These two checks only write to the log.
            if (c5total == 5 && c5pips == 5 && c5playerPips > 2)
            {
                Debug.LogError("w5g -- No action  ***should not get here***");
            }
            if (c5total == 5 && c5pips == 4 && c5playerPips > 3)
            {
                Debug.Log("w5h -- No action");
            }
            // When the window holds all of the region's claims, four claims with fewer than three
            // owned, or three claims with fewer than two owned, give minus the other side's rise.
            // Anything else returns false, so PipEvaluateNew falls through to its claim-count
            // rules.
            if (c5pips == 4 && c5total == 4)
            {
                // Opponent has 2 cards close to forming 4 card sequence
                if (c5playerPips < 3)
                {
                    result = negMultiplier * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));
                    if (!quiet)
                        Debug.Log(String.Format("wf -- 5-card return bad * hand2 - hand1 = {0}", result));
                    return true;
                }
            }
            else if (c5pips == 3 && c5total == 3)
            {
                if (c5playerPips < 2)
                {
                    if (!quiet)
                        Debug.Log("wg returning bad");
                    result = negMultiplier * (HandEvaluate(cards2, null) - HandEvaluate(cards1, null));

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This estimates what the other side, fixed as "P1", could build in sCards after this
        /// move. It swaps a neighbouring card in next to the target square and scores the result
        /// from the other side's view. The best such score goes through DefenseFactor. When no
        /// neighbour in the move region is "P1"'s or unclaimed, ourScore is returned unchanged.
        /// </summary>
        public float OpponentHand(List<TokenSerializer> sCards, List<TokenSerializer> fullCards, float ourScore)
        {
            Coordinate adjCoordinate;
            BoardAxis axisFromTo = board.MatchAxis(From, To);
            // The region's axis is taken from its first two cards, so sCards must hold at least
            // two cards.
            BoardAxis axisSCards = board.MatchAxis(sCards[0].Coordinate, sCards[1].Coordinate);
            float scoreInline1 = 0;
            float score = 0;
            float scoreInline2 = 0;
            bool oppFound = false;
            List<TokenSerializer> cards = new List<TokenSerializer>();
            Coordinate targetCoord;
            Coordinate ownerCoord;
            // board.Tokens still shows the board before the simulated move. If the real To token
            // already belongs to the mover, the target is From; otherwise it is To. ownerCard is
            // the sCards entry at that coordinate. If no entry is there, ownerCard stays a new
            // empty serializer, and the later Remove calls fail and log an error.
            if (board.Tokens[To.Key].Owner == Player.Id)
            {
                targetCoord = From;
                ownerCoord = From;
            }
            else
            {
                targetCoord = To;
                ownerCoord = To;
            }
            TokenSerializer ownerCard = new TokenSerializer();
            for (int i = 0; i < sCards.Count; i++)
            {
                cards.Add(sCards[i]);

                if (sCards[i].Coordinate == targetCoord)
                {
                    ownerCard = sCards[i];
                }
            }

            // Get cross compass points 
            Compass crossDir1 = Compass.None;
            Compass crossDir2 = Compass.None;
            Compass inlineDir1 = Compass.None;
            Compass inlineDir2 = Compass.None;
            // If both axes are Rank, or a File move crosses a region of another axis, the cross
            // directions are North/South and the inline directions East/West. Any other pairing
            // gives East/West crosses and North/South inline directions.
            if ((axisFromTo == axisSCards && axisFromTo == BoardAxis.Rank) || (axisFromTo != axisSCards && axisFromTo == BoardAxis.File))
            {
                crossDir1 = Compass.North;
                crossDir2 = Compass.South;
                inlineDir1 = Compass.East;
                inlineDir2 = Compass.West;
            }
            else
            {
                crossDir1 = Compass.East;
                crossDir2 = Compass.West;
                inlineDir1 = Compass.North;
                inlineDir2 = Compass.South;
            }

            // check crosspoints for equal owner
            adjCoordinate = board.CoordinateAt(targetCoord, crossDir1, 1);
            // Each cross neighbour inside the move region that is "P1"'s or unclaimed is tried in
            // place of ownerCard. A copy of it marked "P1" replaces the target card, the list is
            // scored, and the list is then rebuilt from sCards. scoreInline1 keeps the higher of
            // the two cross scores.
            if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
            {
                // Get serializer for adjacent card to evaluate
                TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                {
                    oppFound = true;
                    if (cards.Remove(ownerCard))
                    {
                        // Adjusts the score as if our card was placed here
                        string tempOwn = adjToken.Owner;
                        adjToken.Owner = "P1";

                        cards.Add(adjToken);
                        scoreInline1 = HandEvaluate(cards, null);

                        adjToken.Owner = tempOwn;
                        Debug.Log(String.Format("PokerMove.OpponentHand crossDir1 score: {0}", scoreInline1));
                        cards.Clear();
                        for (int i = 0; i < sCards.Count; i++)
                        {
                            cards.Add(sCards[i]);
                        }
                    }
                    else
                    {
                        Debug.LogError(String.Format("PokerMove.OpponentHand couldn't find card: {0} for crossdir1 {1}", ownerCard, crossDir1));
                    }
                }
            }
            adjCoordinate = board.CoordinateAt(targetCoord, crossDir2, 1);
            if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
            {
                // Get serializer for adjacent card to evaluate
                TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                {
                    oppFound = true;
                    if (cards.Remove(ownerCard))
                    {
                        string tempOwn = adjToken.Owner;
                        adjToken.Owner = "P1";

                        cards.Add(adjToken);
                        scoreInline2 = HandEvaluate(cards, null);

                        adjToken.Owner = tempOwn;
                        Debug.Log(String.Format("PokerMove.OpponentHand crossDir2 score: {0}", scoreInline2));
                        if (scoreInline2 > scoreInline1)
                            scoreInline1 = scoreInline2;

                        cards.Clear();
                        for (int i = 0; i < sCards.Count; i++)
                        {
                            cards.Add(sCards[i]);
                        }
                    }
                    else
                    {
                        Debug.LogError(String.Format("PokerMove.OpponentHand couldn't find card: {0} for crossdir2 {1}", ownerCard, crossDir2));
                    }
                }
            }

            // Check if inline the same (match axis and sCards axis are the same)
            // The opponent likes to build near his cards.
            // Fill out one side or the other.
            if (axisFromTo == axisSCards)
            {
                // When the axes match, an eligible inline neighbour on either side leads to
                // scoring sCards as they stand from the other side's view. score keeps the higher
                // of the two sides.
                adjCoordinate = board.CoordinateAt(targetCoord, inlineDir1, 1);
                if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
                {
                    TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                    if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                    {
                        oppFound = true;
                        string tempOwn = adjToken.Owner;
                        adjToken.Owner = "P1";

                        score = HandEvaluate(sCards, null);

                        adjToken.Owner = tempOwn;
                        Debug.Log(String.Format("PokerMove.OpponentHand axis=match inlineDir1 score: {0}", score));
                    }
                }
                adjCoordinate = board.CoordinateAt(targetCoord, inlineDir2, 1);
                if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
                {
                    TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                    if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                    {
                        oppFound = true;
                        string tempOwn = adjToken.Owner;
                        adjToken.Owner = "P1";

                        scoreInline2 = HandEvaluate(sCards, null);

                        adjToken.Owner = tempOwn;
                        Debug.Log(String.Format("PokerMove.OpponentHand axis=match inlineDir1 score: {0}", scoreInline2));
                        if (scoreInline2 > score)
                            score = scoreInline2;
                    }
                }
            }
            else
            {
                // When the axes differ, an eligible inline neighbour leads to scoring the list
                // with the target card replaced by a copy of the board token at ownerCoord, marked
                // "P1".
                adjCoordinate = board.CoordinateAt(targetCoord, inlineDir1, 1);
                if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
                {
                    TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                    if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                    {
                        oppFound = true;
                        if (cards.Remove(ownerCard))
                        {
                            TokenSerializer oppToken = new TokenSerializer(board.Tokens[ownerCoord.Key]);
                            oppToken.Owner = "P1";
                            cards.Add(oppToken);
                            score = HandEvaluate(cards, null);
                            Debug.Log(String.Format("PokerMove.OpponentHand inlineDir1 score: {0}", score));
                            cards.Clear();
                            for (int i = 0; i < sCards.Count; i++)
                            {
                                cards.Add(sCards[i]);
                            }
                        }
                        else
                        {
                            Debug.LogError(String.Format("PokerMove.OpponentHand couldn't find card: {0} for inlineDir1 {1}", ownerCard, inlineDir1));
                        }
                    }
                }
                adjCoordinate = board.CoordinateAt(targetCoord, inlineDir2, 1);
                if (adjCoordinate != null && board.MoveRegion.Contains(adjCoordinate.Key))
                {
                    TokenSerializer adjToken = new TokenSerializer(board.Tokens[adjCoordinate.Key]);
                    if (adjToken.Owner == "P1" || String.IsNullOrEmpty(adjToken.Owner))
                    {
                        oppFound = true;
                        if (cards.Remove(ownerCard))
                        {
                            TokenSerializer oppToken = new TokenSerializer(board.Tokens[ownerCoord.Key]);
                            oppToken.Owner = "P1";
                            cards.Add(oppToken);
                            scoreInline2 = HandEvaluate(cards, null);
                            Debug.Log(String.Format("PokerMove.OpponentHand inlineDir2 score: {0}", scoreInline2));
                            if (scoreInline2 > score)
                                score = scoreInline2;
                            cards.Clear();
                        }
                        else
                        {
                            Debug.LogError(String.Format("PokerMove.OpponentHand couldn't find card: {0} for inlineDir2 {1}", ownerCard, inlineDir2));
                        }
                    }
                }
            }
            // For example, a best score of 400 returns 340. A best score of 120 returns 0 through
            // DefenseFactor, even though a neighbour was found.
            if (oppFound)
            {
                float res = Math.Max(scoreInline1, score);
                res = DefenseFactor(res);
                return res;
            }
            return ourScore;
        }

        /// <summary>
        /// This simulates a further move of the token at fromKey onto the unclaimed square toKey,
        /// using the after-move dictionary. It returns half of the change in PipEvaluateNew's score
        /// for the given region, with the same list passed as before and after. It returns 0 when
        /// region is null or toKey is claimed. For example, a score of 40 before and 100 after
        /// gives 30.
        /// </summary>
        public float evaluatePlusMinusRegion(Dictionary<string, TokenSerializer> tokenSerializers, List<string> region, string toKey, string fromKey, TokenSerializer holeCard)
        {
            float result = 0;
            if (region != null && String.IsNullOrEmpty(tokenSerializers[toKey].Owner))
            {
                List<TokenSerializer> serializerBefore = board.TokenSerializersAt(region, tokenSerializers);
                // These PipEvaluateNew calls also set isMatch and the crucial fields. Evaluate
                // clears isMatch again before it scores the regions.
                float handBefore = PipEvaluateNew(serializerBefore, serializerBefore, holeCard);

                // change tokens to after move
                TokenSerializer temp = tokenSerializers[fromKey];
                // The swap and the owner change are undone below in reverse order, so the
                // dictionary is back in its after-move state for the next call.
                tokenSerializers[fromKey] = tokenSerializers[toKey];
                tokenSerializers[toKey] = temp;

                string origOwner = tokenSerializers[toKey].Owner;
                tokenSerializers[toKey].Owner = Player.Id;

                List<TokenSerializer> serializerAfter = board.TokenSerializersAt(region, tokenSerializers);
                float handAfter = PipEvaluateNew(serializerAfter, serializerAfter, holeCard);

                handAfter = 0.5f * (handAfter - handBefore);

                tokenSerializers[toKey].Owner = origOwner;
                tokenSerializers[toKey] = tokenSerializers[fromKey];
                tokenSerializers[fromKey] = temp;

                // A loss is ignored when the moved token is claimed, as with the To token that
                // Evaluate gave to the mover. Losses can still come back from moves whose token is
                // unclaimed.
                if (handAfter < 0 && !string.IsNullOrEmpty(temp.Owner))
                {
                    handAfter = 0;
                }

                result = handAfter;
            }
            return result;
        }

        /// <summary>
        /// For a move along a file, Plus and Minus are the East and West neighbours, and the B/C
        /// neighbours lie on the file beyond each end; for any other axis the directions swap
        /// roles. A neighbour line is recorded only when the neighbour exists and ValidMove reports
        /// a move between it and the matching end. The To-side Plus and Minus lines check only the
        /// direction toward To.
        /// </summary>
        private void setUpRegions()
        {
            BoardAxis fromto = board.MatchAxis(From, To);
            if (fromto == BoardAxis.File)
            {
                ToPlus = board.CoordinateAt(To, Compass.East, 1);       // B region
                FromPlus = board.CoordinateAt(From, Compass.East, 1);
                ToMinus = board.CoordinateAt(To, Compass.West, 1);      // B region
                FromMinus = board.CoordinateAt(From, Compass.West, 1);
                // For example, when To.y is greater than From.y, FromMinusB is From's South
                // neighbour and ToPlusC is To's North neighbour.
                if (To.Position.y > From.Position.y)
                {
                    FromMinusB = board.CoordinateAt(From, Compass.South, 1); // C region
                    ToPlusC = board.CoordinateAt(To, Compass.North, 1);   // C region
                }
                else
                {
                    FromMinusB = board.CoordinateAt(From, Compass.North, 1); // C region
                    ToPlusC = board.CoordinateAt(To, Compass.South, 1);   // C region
                }

                if (ToPlus != null)
                {
                    if (board.ValidMove(ToPlus, To) != BoardMove.None)  // Covers occupied
                    {
                        // The A-side neighbour lines run parallel to the move, as files here,
                        // while the B/C-side lines cross it, as ranks.
                        regionAPlusTo = board.FileAt(ToPlus);
                    }
                }
                if (FromPlus != null)
                {
                    if (board.ValidMove(FromPlus, From) != BoardMove.None || board.ValidMove(From, FromPlus) != BoardMove.None)  // Covers occupied
                    {
                        regionAPlusFrom = board.FileAt(FromPlus);
                    }
                }
                if (ToMinus != null)
                {
                    if (board.ValidMove(ToMinus, To) != BoardMove.None) // Covers occupied
                    {
                        regionAMinusTo = board.FileAt(ToMinus);
                    }
                }
                if (FromMinus != null)
                {
                    if (board.ValidMove(FromMinus, From) != BoardMove.None || board.ValidMove(From, FromMinus) != BoardMove.None)  // Covers occupied
                    {
                        regionAMinusFrom = board.FileAt(FromMinus);
                    }
                }
                if (FromMinusB != null)
                {
                    if (board.ValidMove(From, FromMinusB) != BoardMove.None || board.ValidMove(FromMinusB, From) != BoardMove.None)  // Covers occupied
                    {
                        regionBMinusFrom = board.RankAt(FromMinusB);
                    }
                }
                if (ToPlusC != null)
                {
                    if (board.ValidMove(To, ToPlusC) != BoardMove.None || board.ValidMove(ToPlusC, To) != BoardMove.None)  // Covers occupied
                    {
                        regionCPlusTo = board.RankAt(ToPlusC);
                    }
                }

                // regionB and regionC are the ranks through From and To, which cross the move's
                // file.
                regionB = board.RankAt(From);
                regionC = board.RankAt(To);
            }
            else
            {
                // This is the same layout turned: North/South neighbours across the move, and
                // East/West squares beyond the ends depending on whether x increases.
                ToPlus = board.CoordinateAt(To, Compass.North, 1);
                FromPlus = board.CoordinateAt(From, Compass.North, 1);
                ToMinus = board.CoordinateAt(To, Compass.South, 1);
                FromMinus = board.CoordinateAt(From, Compass.South, 1);
                if (To.Position.x > From.Position.x)
                {
                    FromMinusB = board.CoordinateAt(From, Compass.West, 1); // C region
                    ToPlusC = board.CoordinateAt(To, Compass.East, 1);   // C region
                }
                else
                {
                    FromMinusB = board.CoordinateAt(From, Compass.East, 1); // C region
                    ToPlusC = board.CoordinateAt(To, Compass.West, 1);   // C region
                }
                if (ToPlus != null)
                {
                    if (board.ValidMove(ToPlus, To) != BoardMove.None)  // Covers occupied
                    {
                        regionAPlusTo = board.RankAt(ToPlus);
                    }
                }
                if (FromPlus != null)
                {
                    if (board.ValidMove(FromPlus, From) != BoardMove.None || board.ValidMove(From, FromPlus) != BoardMove.None)  // Covers occupied
                    {
                        regionAPlusFrom = board.RankAt(FromPlus);
                    }
                }
                if (ToMinus != null)
                {
                    if (board.ValidMove(ToMinus, To) != BoardMove.None) // Covers occupied
                    {
                        regionAMinusTo = board.RankAt(ToMinus);
                    }
                }
                if (FromMinus != null)
                {
                    if (board.ValidMove(FromMinus, From) != BoardMove.None || board.ValidMove(From, FromMinus) != BoardMove.None)  // Covers occupied
                    {
                        regionAMinusFrom = board.RankAt(FromMinus);
                    }
                }
                if (FromMinusB != null)
                {
                    if (board.ValidMove(From, FromMinusB) != BoardMove.None || board.ValidMove(FromMinusB, From) != BoardMove.None)  // Covers occupied
                    {
                        regionBMinusFrom = board.FileAt(FromMinusB);
                    }
                }
                if (ToPlusC != null)
                {
                    if (board.ValidMove(To, ToPlusC) != BoardMove.None || board.ValidMove(ToPlusC, To) != BoardMove.None)  // Covers occupied
                    {
                        regionCPlusTo = board.FileAt(ToPlusC);
                    }
                }
                regionB = board.FileAt(From);
                regionC = board.FileAt(To);
            }
        }

        /// <summary>
        /// This turns a blocking gain into weight. A gain below defenseMinimum is dropped, and a
        /// gain at or above it is multiplied by defenseWeight. A negative input is logged as an
        /// error and, being below the minimum, returns 0.
        /// </summary>
        private float DefenseFactor(float score)
        {
            if (score < 0)
            {
                Debug.LogError(String.Format("PokerMove.DefenseFactor(score) was sent negative score: {0}", score));
            }

            float res = score;
            if (score >= defenseMinimum)
            {
                res = score * defenseWeight;
            }
            else
            {
                res = 0;
            }

            Debug.Log(String.Format("PokerMove.DefenseFactor(score) score was: {0}, returning {1} using defenseWeight={2}, defenseMinimum={3}", score, res, defenseWeight, defenseMinimum));

            return res;
        }
        /// <summary>
        /// This returns a factor of 1 or 0.5 for a region's after-move score, using the crucial
        /// fields from the HandEvaluate call just before it. Only six-card regions are checked, and
        /// only when the crucial count is at least 4 and the hand reaches the first or sixth card.
        /// Reaching both ends halves the factor when cards 1–2 or cards 3–4 are both unclaimed.
        /// Reaching only the first card halves it when card 2 is unclaimed, and reaching only the
        /// sixth halves it when card 4 is unclaimed.
        /// </summary>
        private float PipConfigEvaluation(List<TokenSerializer> cards)
        {
            float result = 1;
            float deductionValue = .5f;
            if (cards.Count != 6)
                return result;

            if (crucialCardCount < 4)
                return result;

            if (crucialStartPos != 1 && crucialEndPos != 6)
                return result;

            if (crucialStartPos == 1 && crucialEndPos == 6)
            {
                if (String.IsNullOrEmpty(cards[1].Owner) && String.IsNullOrEmpty(cards[2].Owner))
                    result = deductionValue;
                if (String.IsNullOrEmpty(cards[3].Owner) && String.IsNullOrEmpty(cards[4].Owner))
                    result = deductionValue;
            }
            else if (crucialStartPos == 1)
            {
                if (String.IsNullOrEmpty(cards[2].Owner))
                    result = deductionValue;
            }
            else
            {
                if (String.IsNullOrEmpty(cards[4].Owner))
                    result = deductionValue;
            }

            if (result != 1)
                Debug.Log(String.Format("PokerMove.PipConfigEvaluation reducing by factor: {0}", result));

            return result;
        }

        /// <summary>
        /// This gives a log form of the move: base.ToString supplies the type's name, followed by
        /// the move and its weight.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}, From {1}, To {2}, MoveWeight {3}", base.ToString(), From, To, MoveWeight);
        }
    }
}

/*
 * Classifies a list of card tokens as a poker hand. Evaluate groups the cards by number, checks
 * for a straight and for a single flavor, then tests the hand kinds from strongest to weakest, so
 * the first branch that matches wins. Owner decides which player, if any, the hand belongs to.
 */
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Tokens;
using BRIREVAN.Utilities;
using UnityEngine;

namespace BRIREVAN.Boards.Poker {
    public class HandEvaluator {
        public string Owner(List<TokenSerializer> cards) {
            string owner = null;
            // Owner needs a strict majority. With five cards the largest owner group must hold at
            // least three, since 5 / 2 is 2 in integer division; a 2-2-1 split returns null.
            if (cards != null && cards.Count > 0) {
                var groupsByCount =
                    from c in cards
                    group c by c.Owner into grp
                    orderby grp.Count() descending
                    select grp;
                var first = groupsByCount.First();
                if ((first.Count() > (cards.Count / 2))) {
                    owner = first.First().Owner;
                }
            }
            return owner;
        }

        public Hand Evaluate(List<TokenSerializer> cards) {
            Hand hand = new Hand();
            hand.Owner = Owner(cards);
            // Each entry pairs a card number with how many cards share it, ordered by count
            // descending, so the first entry is the largest group. For 7,7,7,9,9 the entries are
            // (7,3) then (9,2).
            var numberSet = (from s in cards
                             group s by s.Number into g
                             select new Tuple<int, int>(g.Key, g.Count()) 
                            ).OrderByDescending(grp => grp.Count).ToList();
            var cardsByDescendingNumber = 
                from c in cards 
                orderby c.Number descending
                select c;
            TokenSerializer highCard = cardsByDescendingNumber.First();
            // A straight needs five distinct numbers whose highest minus lowest is exactly 4, as
            // in 10 to 14. With 9,10,11,12,14 the gap is 5, so it fails.
            bool isStraight = numberSet.Count() == Hand.handSize && cardsByDescendingNumber.First().Number - cardsByDescendingNumber.Last().Number == 4;
            if (numberSet.Count() == 1) {
                hand.Id = PokerHand.FiveOfAKind;
                hand.Cards =  cards.Where(c => c.Number == numberSet.First().Number).ToList();
            }
            else if (numberSet.Count() == 2 && numberSet.First().Count == 4) {
                hand.Id = PokerHand.FourOfAKind;
                hand.Cards = cards.Where(c => c.Number == numberSet.First().Number).ToList();
            }
            else if (numberSet.Count() == 2 && numberSet.First().Count < 4) {
                hand.Id = PokerHand.FullHouse;
                hand.Cards = cards;
            }
            else if (cards.GroupBy(s => s.Flavor).ToList().Count() == 1) {
                if (isStraight) {
                    if (highCard.Number == 14) {
                        hand.Id = PokerHand.RoyalFlush;
                    }
                    else {
                        hand.Id = PokerHand.StraightFlush;
                    }
                }
                else {
                    hand.Id = PokerHand.Flush;
                }
                hand.Cards = cards;
            }
            else if (isStraight) {
                hand.Id = PokerHand.Straight;
                hand.Cards = cards;
            }
            else if (numberSet.Count() == 3 && numberSet.First().Count == 3) {
                hand.Id = PokerHand.ThreeOfAKind;
                hand.Cards = cards.Where(c => c.Number == numberSet.First().Number).ToList();
            }
            else if (numberSet.Count() == 3 && numberSet.First().Count == 2) {
                hand.Id = PokerHand.TwoPair;
                // Collects the cards of both pairs. For 4,4,8,8,12 the result holds the two 4s and
                // the two 8s.
                hand.Cards = cards.Where(c => c.Number == numberSet[0].Number).ToList();
                hand.Cards = hand.Cards.Union(cards.Where(c => c.Number == numberSet[1].Number).ToList()).ToList();
            }
            else if (numberSet.Count() == 4) {
                hand.Id = PokerHand.Pair;
                hand.Cards = cards.Where(c => c.Number == numberSet.First().Number).ToList();
            }
            else {
                hand.Id = PokerHand.NoHand;
                hand.Cards = cards;
            }
            return hand;
        }
    }
}

/*
 * Shows which poker hands a player has formed by switching ten Text icons between full opacity and
 * a dimmed alpha. Awake maps each PokerHand kind to its icon. On Start, one frame in, and on each
 * CampaignChangePlayerEvent, the icons are redrawn from the current player's recorded hands. Each
 * BoardHandEvent lights the icon of the hand just formed. Game.Campaign and Game.Controller are
 * read on each access and not cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Events.Poker;
using BRIREVAN.Players.Poker;
using UnityEngine;

namespace BRIREVAN.Boards.Poker {
    public class HandIconController : EventHandler {
        //--------------------------------
        // Properties
        //--------------------------------
        public Text handIconPair;
        public Text handIconTwoPair;
        public Text handIconThreeOfAKind;
        public Text handIconStraight;
        public Text handIconFlush;
        public Text handIconFullHouse;
        public Text handIconFourOfAKind;
        public Text handIconStraightFlush;
        public Text handIconFiveOfAKind;
        public Text handIconRoyalFlush;

        /// <summary>
        /// The dimmed alpha that ClearHandIcons restores. Awake takes it from the Pair icon's
        /// starting color, so all icons are expected to start at that alpha.
        /// </summary>
        private float handIconDisabledAlpha;
        private Dictionary<PokerHand, Text> handIcons;

        public ICampaign Campaign {
            get { return Game.Campaign; }
        }

        public IBoard Board {
            get { return (IBoard)Game.Controller; }
        }

        //--------------------------------
        // Mono
        //--------------------------------
        private void Awake() {
            Log.Debug($"HandIconController.Awake() this={this}");
            handIconDisabledAlpha = handIconPair.color.a;
            // NoHand has no entry, so looking it up would throw; the callers below skip it or rely
            // on recorded hands being mapped kinds.
            handIcons = new Dictionary<PokerHand, Text>();
            handIcons[PokerHand.Pair] = handIconPair;
            handIcons[PokerHand.TwoPair] = handIconTwoPair;
            handIcons[PokerHand.ThreeOfAKind] = handIconThreeOfAKind;
            handIcons[PokerHand.Straight] = handIconStraight;
            handIcons[PokerHand.Flush] = handIconFlush;
            handIcons[PokerHand.FullHouse] = handIconFullHouse;
            handIcons[PokerHand.FourOfAKind] = handIconFourOfAKind;
            handIcons[PokerHand.StraightFlush] = handIconStraightFlush;
            handIcons[PokerHand.FiveOfAKind] = handIconFiveOfAKind;
            handIcons[PokerHand.RoyalFlush] = handIconRoyalFlush;
        }

        virtual protected IEnumerator Start() {
            Log.Debug($"HandIconController.Start() this={this}");
            // Defers the first redraw by one frame, until after the Start of other objects enabled
            // in the same frame.
            yield return null;
            OnChangePlayer(new CampaignChangePlayerEvent(){ Campaign = Campaign, Player = Campaign.Player });        }

        //--------------------------------
        // Event Handling
        //--------------------------------
        override public void SubscribeEvents() {
            Events.AddListener<BoardHandEvent>(OnBoardHand);
            Events.AddListener<CampaignChangePlayerEvent>(OnChangePlayer);
        }

        override public void UnsubscribeEvents() {
            Events.RemoveListener<BoardHandEvent>(OnBoardHand);
            Events.RemoveListener<CampaignChangePlayerEvent>(OnChangePlayer);
        }

        //--------------------------------
        // Protected
        //--------------------------------
        protected virtual void OnChangePlayer(CampaignChangePlayerEvent e) {
            Log.Debug($"Poker.HandIconController.OnChangePlayer({e})");
            // Only a poker Player carries the Hands list read below. Any other player type is
            // logged as an error and leaves the icons unchanged.
            if (e.Player is Player) {
                AnimateHandIcons((Player)e.Player);
            }
            else {
                Log.Error($"Poker.HandIconController.OnChangePlayer() passed in non Poker player");
            }
        }

        //--------------------------------
        // Private
        //--------------------------------
        private void ClearHandIcons() {
            Log.Debug($"Poker.HandIconController.ClearHandIcons()");
            foreach (var handIcon in handIcons.Values) {
                handIcon.color = new Color(handIcon.color.r, handIcon.color.g, handIcon.color.b, handIconDisabledAlpha);
            }
        }

        private void AnimateHandIcons(Player player) {
            Log.Debug($"Poker.HandIconController.AnimateHandIcons(player: {player})");
            // Dims every icon first, so hands of the previous player do not stay lit.
            ClearHandIcons();
            // Each recorded hand must be one of the ten mapped kinds; the dictionary indexer
            // throws for any other key.
            foreach (var hand in player.Hands) {
                Text handIcon = handIcons[hand];
                handIcon.color = new Color(handIcon.color.r, handIcon.color.g, handIcon.color.b, 1f);
            }
        }

        private void OnBoardHand(BoardHandEvent e) {
            Log.Debug($"Poker.HandIconController.OnBoardHand({e})");
            // NoHand is skipped because it has no icon. The icon lights for whichever hand was
            // formed and stays lit until the next player change redraws the set.
            if (e.Hand.Id != PokerHand.NoHand) {
                Text handIcon = handIcons[e.Hand.Id];
                handIcon.color = new Color(handIcon.color.r, handIcon.color.g, handIcon.color.b, 1f);
            }
        }
    }
}

/*
 * A Poker progress bar that counts hands in the level's shuffle bag instead of campaign levels.
 * The segment count is the full bag less 48 cards, divided by the hand size and rounded. The lit
 * count is the hands already drawn, plus one during a BoardHandEvent so the hand in play is shown.
 * For example, with hand size 5, a full bag of 73 and 15 cards left, there are 5 segments and 2
 * lit, or 3 lit on a board hand.
 */
using FullSerializer;
using BRIREVAN.Events;
using System;
using UnityEngine;
using BRIREVAN.Events.Poker;
using BRIREVAN.UI;
using BRIREVAN.Events.UI;

namespace BRIREVAN.Campaigns.Poker {
    /// <summary>
    /// [PROGRESS BAR|5 hands win/lose]
    /// </summary>
    public class CampaignProgressBar : Campaigns.CampaignProgressBar {
        public CampaignProgressBar() {
        }

        public override void SubscribeEvents() {
            Log.Debug($"Poker.CampaignProgressBar.SubscribeEvents() this={this}");
            base.SubscribeEvents();
            // The base subscription stays in place, so Ready and NewLevel still redraw through the
            // UpdateProgressBar override here.
            this.Events.AddListener<BoardHandEvent>(OnBoardHand);
        }

        public override void UnsubscribeEvents() {
            Log.Debug($"Poker.CampaignProgressBar.UnsubscribeEvents() this={this}");
            base.UnsubscribeEvents();
            this.Events.RemoveListener<BoardHandEvent>(OnBoardHand);
        }

        private void OnBoardHand(BoardHandEvent e) {
            Log.Debug($"Poker.CampaignProgressBar.OnBoardHand({e})");
            EventManager.Instance.Raise(new ProgressBarUpdateEvent() {
                Sender = this,
                Id = ProgressBarId.CampaignProgress,
                SegmentCount = HandsInFullBag(),
                SegmentsOn = HandsPlayedFromBag() + 1 // current hand
            });
        }

        protected override void UpdateProgressBar() {
            Log.Debug($"Poker.CampaignProgressBar.UpdateProgressBar() Campaign.Levels.Count={Game.Campaign.Levels.Count}, Campaign.Level.Number={Game.Campaign.Level.Number}");
            EventManager.Instance.Raise(new ProgressBarUpdateEvent() {
                Sender = this,
                Id = ProgressBarId.CampaignProgress,
                SegmentCount = HandsInFullBag(),
                SegmentsOn = HandsPlayedFromBag()
            });
        }

        private int HandsInFullBag() {
            // subtract 48 oo account for braletix half deck and cheated draw
            int hands = (int)(Math.Round(((double)Level.ShuffleBag.fullBag.Count - 48) / Boards.Poker.Hand.handSize));
            Log.Debug($"Poker.Hud.HandsInFullBag() returning {hands}");
            return hands;
        }

        private int HandsInBag() {
            int hands = (int)(Math.Round((double)Level.ShuffleBag.contents.Count / Boards.Poker.Hand.handSize));
            Log.Debug($"Poker.Hud.HandsInBag() returning {hands}");
            return hands;
        }

        private int HandsPlayedFromBag() {
            // Both terms are rounded separately before subtracting, so a partly drawn hand can
            // shift the result by one.
            int handsPlayed = HandsInFullBag() - HandsInBag();
            Log.Debug($"Poker.Hud.HandsPlayedFromBag() returning {handsPlayed}");
            return handsPlayed;
        }
    } // class
} // namespace

/*
 * Poker board events: one for dealing hole cards to a player and one carrying a Hand. Both are
 * plain Event subclasses filled through auto-properties; ToString prints the serializer and player
 * for the deal, and only the hand for BoardHandEvent.
 */
using BRIREVAN.Boards;
using BRIREVAN.Boards.Poker;
using BRIREVAN.Campaigns;
using BRIREVAN.Players;
using BRIREVAN.Tokens;

namespace BRIREVAN.Events.Poker
{
    /// <summary>
    /// Board deal hole cards event.
    /// </summary>
    public class BoardDealHoleCardsEvent : Event
    {
        public BoardDealHoleCardsEvent()
        {

        }

        public IBoard Board
        {
            get;
            set;
        }

        /// <summary>
        /// The deal carries a TokenSerializer rather than token objects, printed through its own
        /// ToString.
        /// </summary>
        public TokenSerializer TokenSerializer
        {
            get;
            set;
        }

        public IPlayer Player
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, TokenSerializer {1}, Player {2}",
                          base.ToString(),
                          TokenSerializer,
                          Player);
        }
    }

    /// <summary>
    /// Board hand event.
    /// </summary>
    public class BoardHandEvent : Event
    {
        public BoardHandEvent()
        {
        }

        public IBoard Board
        {
            get;
            set;
        }

        public ICampaign Campaign
        {
            get;
            set;
        }

        public Hand Hand
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Formats as base text, a comma, then the Hand; Board and Campaign are not printed.
            return string.Format("{0}, {1}",
                          base.ToString(),
                          Hand);
        }
    }
}

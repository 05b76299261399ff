/*
 * Token events for the Braletix board: an add, a grab and a sacrifice. Each is a plain Event
 * subclass whose board, campaign, tokens and coordinates are set through auto-properties after the
 * empty constructor, and whose ToString prints only token fields after the base text.
 */
using BRIREVAN.Boards;
using BRIREVAN.Campaigns;
using BRIREVAN.Entities;
using BRIREVAN.Tokens;

namespace BRIREVAN.Events.Braletix
{
    /// <summary>
    /// Token add event.
    /// </summary>
    public class TokenAddEvent : Event
    {
        public TokenAddEvent()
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

        /// <summary>
        /// A BoardAnimations value travels with the add, so a listener receives it together with
        /// the tokens.
        /// </summary>
        public BoardAnimations Animations
        {
            get;
            set;
        }

        /// <summary>
        /// The add carries three tokens, TokenFrom, TokenTo and TokenNew, plus FromCoord and
        /// ToCoord; ToString prints only TokenFrom and TokenTo.
        /// </summary>
        public Token TokenFrom
        {
            get;
            set;
        }

        public Token TokenTo
        {
            get;
            set;
        }

        public Token TokenNew
        {
            get;
            set;
        }

        public Coordinate ToCoord
        {
            get;
            set;
        }

        public Coordinate FromCoord
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, TokenFrom {1}, TokenTo {2}",
                          base.ToString(),
                          TokenFrom,
                          TokenTo);
        }
    }

    /// <summary>
    /// Braletix token grab event.
    /// </summary>
    public class TokenGrabEvent : Event
    {
        public TokenGrabEvent()
        {

        }

        /// <summary>
        /// The grab carries no coordinates, only board, campaign and one token.
        /// </summary>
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

        public Token Token
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}",
                          base.ToString(),
                          Token);
        }
    }

    /// <summary>
    /// Token sacrifice event.
    /// </summary>
    public class TokenSacrificeEvent : Event
    {
        public TokenSacrificeEvent()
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

        public Token Token
        {
            get;
            set;
        }

        /// <summary>
        /// Sacrifice has the same FromCoord and ToCoord pair as the add but a single Token; its
        /// ToString leaves both coordinates out.
        /// </summary>
        public Coordinate ToCoord
        {
            get;
            set;
        }

        public Coordinate FromCoord
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}, Token {1}",
                          base.ToString(),
                          Token);
        }
    }
}

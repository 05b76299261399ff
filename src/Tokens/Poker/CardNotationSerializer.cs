using BRIREVAN.Boards;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// <summary>
// 
// Poker cards are composed of a number and a suit, Take 7D as an example
//
// 1. The number is 2 through 10. J-Q-K-A are also valid.
// 2. The suite is heart, diamond, spade or club. They're indicated by the letter H, D, S or C.
// 3. An optional + or - gives the owner, + for P1 and - for P2. No sign means no owner.
// 
// </summary>

namespace BRIREVAN.Tokens.Poker
{
    /// <summary>
    /// This serializer use the card notation (2H, KD, AS, etc to build a token).
    /// </summary>
    public class CardNotationSerializer : TokenSerializer
    {
        public CardNotationSerializer() : base() { }
        public CardNotationSerializer(Token token) : base(token) { }

        /////////////////////////////////////////////////////////////////////////////////////////////
        //
        // Functions to be used
        //
        // FromNotation()               returns bool    converts a string to the token
        // ToNotation()                 returns         converts the token to a string
        public virtual bool FromNotation(string notation)
        {
            bool returnCode = false;

            try
            {
                Initialize();
                Kind = TokenKind.Card;
                // The match is unanchored, so it can start anywhere in the string and extra text
                // before or after it is ignored. "10" is tried before any single character, so
                // "10S" reads as 10 of spades rather than 1 of suit "0".
                Regex regex = new Regex(@"(?<number>10|.)(?<flavor>.)(?<owner>[+-]?)");
                // A null notation makes Match throw; the catch below turns that into a logged
                // error and a false result.
                Match match = regex.Match(notation);

                // A string of one character, or an empty one, does not match and returns false
                // without logging anything.
                if (match.Success)
                {
                    switch (match.Groups["number"].Value)
                    {
                        case "J":
                            Number = 11;
                            break;

                        case "Q":
                            Number = 12;
                            break;

                        case "K":
                            Number = 13;
                            break;

                        case "A":
                            Number = 14;
                            break;

                        // Any other single character goes to int.Parse, so "1H" gives Number 1 and
                        // this still returns true. A non-digit such as "X" throws and is caught
                        // below.
                        default:
                            Number = int.Parse(match.Groups["number"].Value);
                            break;
                    }

                    switch (match.Groups["flavor"].Value)
                    {
                        case "H":
                            Flavor = TokenFlavor.Heart;
                            break;

                        case "S":
                            Flavor = TokenFlavor.Spade;
                            break;

                        case "C":
                            Flavor = TokenFlavor.Club;
                            break;

                        case "D":
                            Flavor = TokenFlavor.Diamond;
                            break;

                        default:
                            throw new System.InvalidOperationException(string.Format("CardNotationSerializer.FromNotation() unknown flavor"));
                    }

                    // The owner group is optional, so when it is empty Owner stays at whatever
                    // Initialize() left. The group only matches + or -, so the default case cannot
                    // be reached from the regex.
                    if (!string.IsNullOrEmpty(match.Groups["owner"].Value))
                    {
                        switch (match.Groups["owner"].Value)
                        {
                            case "+":
                                Owner = "P1";
                                break;

                            case "-":
                                Owner = "P2";
                                break;

                            default:
                                throw new System.InvalidOperationException(string.Format("CardNotationSerializer.FromNotation() unknown owner"));
                        }
                    }

                    returnCode = true;
                }
            }
            catch (System.Exception e)
            {
                // Fields set before the failure, such as Kind and Number, are kept, so a false
                // result can leave the serializer partly filled.
                Log.Error(string.Format("CardNotationSerializer.FromNotation() failed with {0}", e.ToString()));
                returnCode = false;
            }

            return returnCode;
        }

        // ToNotation takes a tokenSerializer as an argument
        // usually 'this' will be set as the argument
        // but it doesn't have to be
        public string ToNotation(TokenSerializer tokenSerializer = null)
        {
            if (tokenSerializer == null)
            {
                tokenSerializer = this;
            }

            string number = string.Empty;
            string flavor = string.Empty;
            string owner = string.Empty;

            // An unhandled value only logs, and that part is left out of the output. For example,
            // Number 1 with hearts gives "H".
            switch (tokenSerializer.Number)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    number = tokenSerializer.Number.ToString();
                    break;

                case 11:
                    number = "J";
                    break;

                case 12:
                    number = "Q";
                    break;

                case 13:
                    number = "K";
                    break;

                case 14:
                    number = "A";
                    break;

                default:
                    Log.Error(string.Format("CardNotationSerializer.ToNotation() unhandled tokenSerializer.Number {0}", tokenSerializer.Number));
                    break;
            }

            switch (tokenSerializer.Flavor)
            {
                case TokenFlavor.Heart:
                    flavor = "H";
                    break;

                case TokenFlavor.Spade:
                    flavor = "S";
                    break;

                case TokenFlavor.Club:
                    flavor = "C";
                    break;

                case TokenFlavor.Diamond:
                    flavor = "D";
                    break;

                default:
                    Log.Error(string.Format("CardNotationSerializer.ToNotation() unhandled tokenSerializer.Flavor {0}", tokenSerializer.Flavor));
                    break;
            }

            // A null or empty owner writes no sign, which matches how FromNotation reads a code
            // with no sign.
            if (!string.IsNullOrEmpty(tokenSerializer.Owner))
            {
                switch (tokenSerializer.Owner)
                {
                    case "P1":
                        owner = "+";
                        break;

                    case "P2":
                        owner = "-";
                        break;

                        default:
                        Log.Error(string.Format("CardNotationSerializer.ToNotation() unhandled tokenSerializer.Owner {0}", tokenSerializer.Owner));
                        break;
                }
            }

            return string.Format("{0}{1}{2}", number, flavor, owner);
        }


        /// <summary>
        /// Fills the columns 0 through 7 of a board rank from card notations; empty entries are skipped.
        /// </summary>
        /// <param name="rank">The rank of the board to fill.</param>
        public void FillBoardRank(IBoard board, int rank, List<string> cardNotation)
        {
            // The list must hold at least eight entries, or indexing throws. Column i becomes the
            // x part of the "x:rank" key, so entry 3 in rank 5 fills "3:5".
            for (int i = 0; i <= 7; i++)
            {
                string token = cardNotation[i];
                // A null entry is not equal to string.Empty, so it still reaches FromNotation,
                // which logs the failure and returns false.
                if (token != string.Empty)
                {
                    string coordinate = string.Format("{0}:{1}", i, rank);
                    // The result is not checked. A code that fails to parse is still applied,
                    // using whatever fields this serializer holds by then.
                    FromNotation(token);
                    // The same serializer instance is reused for every column, so the token must
                    // copy its values when assigned. Poker.Token.SetSerializer does this through
                    // its property setters.
                    board.Tokens[coordinate].Serializer = this;
                }
            }
        }

        public override string ToString()
        {
            if (Coordinate != null)
            {
                return string.Format("Card={0}, Coordinate={1}", ToNotation(), Coordinate);
            }
            else
            {
                return ToNotation();
            }
        }
    }
}

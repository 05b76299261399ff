/*
 * Draws a poker card token. Setting its kind, suit or rank updates the number text, suit glyph and
 * glyph overlay on screen. Assigning a serializer first resets every backing field to a default
 * card, then copies the serializer's values through the property setters so that each visual
 * update runs. SetFlavor, SetNumber and Reset read their colors from cardColors, so it must be set
 * before they are called. Reset restores the overlay's scale and star color after the base reset.
 */
using TMPro;
using UnityEngine;

namespace BRIREVAN.Tokens.Poker
{
    /// <summary>
    /// A poker card.
    /// </summary>
    public class Token : BRIREVAN.Tokens.Token
    {
        public TokenCardColors cardColors;

        public Token() : base() { }

        protected override Color GetColor()
        {
            return color;
        }

        protected override void SetKind(TokenKind value)
        {
            // The value is stored before the switch so that the switch and the later setters see
            // the new kind.
            kind = value;
            switch (Kind)
            {
                case TokenKind.Card:
                    // A card shows the overlay here, but SetNumber hides it again for ranks 2
                    // through 10.
                    textNumber.gameObject.SetActive(true);
                    textGlyphOverlay.gameObject.SetActive(true);
                    break;

                case TokenKind.Flare:
                    // A flare swaps the sprite and hides both text fields, so it shows no rank or
                    // suit.
                    sprite.sprite = SpriteManager.Sprite(SpriteName(Kind));
                    textNumber.gameObject.SetActive(false);
                    textGlyphOverlay.gameObject.SetActive(false);
                    break;

                default:
                    Log.Error(string.Format("Token.SetKind kind={0} not handled", Kind));
                    break;
            }
        }

        /// <summary>
        /// 
        /// Points to text color and size
        /// --------------- ----------
        /// ♥ hearts        0 red    12
        /// ♦ diamonds      1 red    14
        /// ♣ clubs         2 black  13
        /// ♠ spade         3 black  13
        /// 
        /// </summary>
        /// <param name="value"></param>
        protected override void SetFlavor(TokenFlavor value)
        {
            flavor = value;
            switch (Flavor)
            {   
                // None leaves the glyph text, color and size as they were.
                case TokenFlavor.None:
                    break;
                    
                case TokenFlavor.Heart:
                    textGlyph.text = "♥";
                    // Only RGB comes from cardColors and the glyph's current alpha is kept, so a
                    // fade set elsewhere survives a suit change.
                    textGlyph.color = new Color(cardColors.red.r, cardColors.red.g, cardColors.red.b, textGlyph.color.a);
                    textGlyph.fontSize = 12;
                    // The overlay copies the glyph's text and size. For the king of hearts it
                    // shows ♥ at size 12.
                    textGlyphOverlay.text = textGlyph.text;
                    textGlyphOverlay.fontSize = textGlyph.fontSize;
                    break;

                case TokenFlavor.Diamond:
                    textGlyph.text = "♦";
                    textGlyph.color = new Color(cardColors.red.r, cardColors.red.g, cardColors.red.b, textGlyph.color.a);
                    textGlyph.fontSize = 14;
                    textGlyphOverlay.text = textGlyph.text;
                    textGlyphOverlay.fontSize = textGlyph.fontSize;
                    break;

                case TokenFlavor.Club:
                    textGlyph.text = "♣";
                    textGlyph.color = new Color(cardColors.black.r, cardColors.black.g, cardColors.black.b, textGlyph.color.a);
                    textGlyph.fontSize = 13;
                    textGlyphOverlay.text = textGlyph.text;
                    textGlyphOverlay.fontSize = textGlyph.fontSize;
                    break;

                case TokenFlavor.Spade:
                    textGlyph.text = "♠";
                    textGlyph.color = new Color(cardColors.black.r, cardColors.black.g, cardColors.black.b, textGlyph.color.a);
                    textGlyph.fontSize = 13;
                    textGlyphOverlay.text = textGlyph.text;
                    textGlyphOverlay.fontSize = textGlyph.fontSize;
                    break;

                default:
                    Log.Error(string.Format("Poker.Token.SetFlavor(value: {0}) not handled", value));
                    break;
            }
        }

        /// <summary>
        /// 
        /// Points to
        /// --------------- ----------
        /// 2 through 10
        /// J, Q, K, A
        /// 
        /// </summary>
        /// <param name="value"></param>
        protected override void SetNumber(int value)
        {
            number = value;
            switch (number)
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
                    textNumber.text = number.ToString();
                    // The overlay appears only for 11 through 14. A 7 hides it, while 13 shows it
                    // under the text "K".
                    textGlyphOverlay.gameObject.SetActive(false);
                    break;

                case 11:
                    textNumber.text = "J";
                    textGlyphOverlay.gameObject.SetActive(true);
                    break;

                case 12:
                    textNumber.text = "Q";
                    textGlyphOverlay.gameObject.SetActive(true);
                    break;

                case 13:
                    textNumber.text = "K";
                    textGlyphOverlay.gameObject.SetActive(true);
                    break;

                case 14:
                    textNumber.text = "A";
                    textGlyphOverlay.gameObject.SetActive(true);
                    break;

                // Values such as 1 or 15 are still stored in number, but the text keeps its
                // previous value.
                default:
                    Log.Error(string.Format("Poker.Token.SetNumber(value: {0}) not handled", value));
                    break;
            }
            // The number color is applied for every value, valid or not, and keeps the current
            // alpha.
            textNumber.color = new Color(cardColors.number.r, cardColors.number.g, cardColors.number.b, textNumber.color.a);
        }

        protected override void SetSerializer(TokenSerializer value)
        {
            // first reset
            // in case any serializer does not set a parameter like owner/owning side
            kind = TokenKind.Card;
            // These defaults go to the backing fields directly, so no display update runs for
            // them; only the copied values below refresh the visuals.
            flavor = TokenFlavor.Diamond;
            number = 2;
            charge = TokenCharge.None;
            power = 0;
            owner = null;

            // Copy
            Kind = value.Kind;
            // Kind is copied before Number on purpose. SetKind turns the overlay on for a card,
            // and SetNumber then hides it again for ranks 2 through 10.
            Flavor = value.Flavor;
            Number = value.Number;
            Charge = value.Charge;
            Power = value.Power;
            // If the serializer has no owner, the reset above leaves owner null instead of keeping
            // the previous card's owner.
            Owner = value.Owner;
        }

        public override void Reset()
        {
            base.Reset();

            // After the base reset the overlay returns to unit scale and the star color with full
            // alpha.
            textGlyphOverlay.transform.localScale = new Vector3(1, 1, 1);
            textGlyphOverlay.color = new Color(cardColors.star.r, cardColors.star.g, cardColors.star.b, 1);
        }
    }

    /// <summary>
    /// Directly assign color to UI token
    /// </summary>
    [System.Serializable]
    public class TokenCardColors
    {
        /// <summary>
        /// These defaults apply unless serialized values replace them. Red is used for hearts and
        /// diamonds, and black for clubs and spades.
        /// </summary>
        public Color red = new Color(0.80784315f, 0.023529412f, 0.101960786f);
        public Color black = new Color(0f, 0f, 0.0f);
        /// <summary>
        /// Reset uses the star color to tint the glyph overlay.
        /// </summary>
        public Color star = new Color(0.45882353f, 0.38039216f, 0.05490196f); // 75610E
        public Color border = Color.white;
        public Color number = Color.white;
    }
}

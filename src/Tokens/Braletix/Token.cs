/*
 * Braletix token whose property setters drive its look: assigning kind, flavor, number, power or
 * charge updates sprites, text and 3D meshes straight away. Flavor picks one of three optional
 * meshes and points colorable at that mesh's vertex colorer, while kind decides whether the 2D
 * sprite shows. GetColor derives the body color from kind plus number or power, and as a side
 * effect sets text colors and, for proto tokens, the number glyph. SetNumber and SetPower read
 * Kind to decide what to show, so kind should be assigned before them.
 */
using System;
using System.Collections.Generic; // GetType
using UnityEngine; // Mathf
using TMPro; // TMP_FontAsset
using BRIREVAN.Colors; // IColorable

namespace BRIREVAN.Tokens.Braletix
{
    public class Token : BRIREVAN.Tokens.Token
    {
        /// <summary>
        /// Optional meshes, one per flavor group; SetFlavor tests each for presence and turns on at
        /// most one, so any may be left unassigned.
        /// </summary>
        public GameObject triangleMesh;
        public GameObject squareMesh;
        public GameObject circleMesh;
        /// <summary>
        /// Inspector-editable palettes used by GetColor for Proto tokens numbered 16 to 20; body
        /// and text colors are looked up by the same member name.
        /// </summary>
        public TokenProtoColors protoColors;
        public TokenProtoTextColors protoTextColors;

        // ********************************************************************
        // methods

        public Token() : base() {}

        /// <summary>
        /// A token can be touched only while it has a flavor; SetKind(Void) clears the flavor
        /// field, so a void stays untouchable until a flavor is assigned again.
        /// </summary>
        protected override bool GetCanTouch()
        {
            return Flavor != TokenFlavor.None;
        }

        // ********************************************************************
        // properties

        protected override void SetCharge(TokenCharge value)
        {
            charge = value;
            switch (charge)
            {
                case TokenCharge.None:
                // None, Positive and Negative all hide the charge text, so charge never shows on
                // Braletix tokens.
                case TokenCharge.Positive:
                case TokenCharge.Negative:
                    textCharge.gameObject.SetActive(false);
                    break;

                // Any other charge only logs an error; the charge field is still stored and the
                // text visibility is left as it was.
                default:
                    Log.Error(string.Format("Braletix.Token.SetCharge(value: {0}) not handled", value));
                    break;
            }
        }

        protected override void SetKind(TokenKind value)
        {
            kind = value;

            switch (kind)
            {
                case TokenKind.Particle:
                    // When a circle mesh is assigned, the sprite object is hidden; otherwise its
                    // active state is not touched here.
                    if (circleMesh)
                    {
                        sprite.gameObject.SetActive(false);
                    }
                    break;

                case TokenKind.Flare:
                    // Flares use a sprite named from their kind and never show their number text.
                    sprite.sprite = SpriteManager.Sprite(SpriteName(kind));                    
                    sprite.gameObject.SetActive(true);
                    textNumber.gameObject.SetActive(false);
                    break;

                case TokenKind.Proto:
                    if (circleMesh)
                    {
                        sprite.gameObject.SetActive(false);
                    }
                    break;

                case TokenKind.Void:
                    sprite.sprite = SpriteManager.Sprite("TokensClaw");
                    // Writes the field directly rather than through SetFlavor, so the active mesh
                    // and colorable are not switched off by this line.
                    flavor = TokenFlavor.None;
                    sprite.gameObject.SetActive(true);

                    // black claws have a soft shadow
                    spriteShadow.sprite = SpriteManager.Sprite("TokensClawShadow");
                    ShowShadow = true;
                    break;

                // Other kinds only log an error; the kind field has already been stored.
                default:
                    Log.Error(string.Format("Token.SetKind kind={0} not handled", kind));
                    break;
            }
        }

        protected override void SetFlavor(TokenFlavor value)
        {
            flavor = value;

            // Tokens with a circle mesh get no shadow sprite; sprite-based tokens with a flavor
            // load the flavor sprite and a shadow whose name is that sprite name with Shadow
            // appended. A None flavor without a circle mesh leaves both sprites unchanged.
            if (circleMesh)
            {
                spriteShadow.sprite = null;
            }
            else if (flavor != TokenFlavor.None)
            {
                var name = SpriteName(flavor);
                sprite.sprite = SpriteManager.Sprite(name);

                spriteShadow.sprite = SpriteManager.Sprite(name + "Shadow");
                // The shadow is loaded but kept inactive unless ShowShadow is set; a shadow that
                // is already inactive is left alone.
                if (!ShowShadow && spriteShadow.gameObject.activeSelf)
                {
                    spriteShadow.gameObject.SetActive(false);
                }
            }
            
            // Each handled flavor group turns off the other two meshes, turns on its own and takes
            // that mesh's VertexColorable as colorable, or null if its mesh is missing; for
            // example, PiLemon deactivates the triangle and circle meshes and activates the square
            // one.
            switch (flavor)
            {
                case TokenFlavor.None:
                    if (triangleMesh)
                    {
                        triangleMesh.SetActive(false);
                    }
                    if (squareMesh)
                    {
                        squareMesh.SetActive(false);
                    }
                    if (circleMesh)
                    {
                        circleMesh.SetActive(false);
                    }
                    // None hides every mesh and drops the colorable.
                    colorable = null;
                    break;

                case TokenFlavor.Triangle:
                case TokenFlavor.PiBlueberry:
                    if (squareMesh)
                    {
                        squareMesh.SetActive(false);
                    }
                    if (circleMesh)
                    {
                        circleMesh.SetActive(false);
                    }
                    if (triangleMesh)
                    {
                        triangleMesh.SetActive(true);
                        // GetComponent gives null when the mesh has no VertexColorable, so
                        // colorable can be null even while a mesh shows.
                        colorable = triangleMesh.GetComponent<BRIREVAN.Colors.VertexColorable>();
                    } else {
                        colorable = null;
                    }
                    break;
                case TokenFlavor.Square:
                case TokenFlavor.PiLemon:
                    if (triangleMesh)
                    {
                        triangleMesh.SetActive(false);
                    }
                    if (circleMesh)
                    {
                        circleMesh.SetActive(false);
                    }
                    if (squareMesh)
                    {
                        squareMesh.SetActive(true);
                        colorable = squareMesh.GetComponent<BRIREVAN.Colors.VertexColorable>();
                    } else {
                        colorable = null;
                    }
                    break;
                case TokenFlavor.Circle:
                case TokenFlavor.PiCherry:
                case TokenFlavor.OmegaWhite:
                case TokenFlavor.OmegaBlack:
                    if (triangleMesh)
                    {
                        triangleMesh.SetActive(false);
                    }
                    if (squareMesh)
                    {
                        squareMesh.SetActive(false);
                    }
                    if (circleMesh)
                    {
                        circleMesh.SetActive(true);
                        colorable = circleMesh.GetComponent<BRIREVAN.Colors.VertexColorable>();
                    } else {
                        colorable = null;
                    }
                    break;

                // Unlisted flavors leave the meshes and colorable as they were.
                default:
                    break;
            }
        }

        protected override void SetNumber(int value)
        {
            number = value;

            // hide number on voids
            var showNumber = Kind != TokenKind.Void;

            string text = number.ToString();
            // Text is rewritten only when it changes and only for numbers up to 15; higher numbers
            // keep their existing text here, and the Proto branch of GetColor writes its own glyph
            // through TextByNumber.
            if (textNumber.text != text && number <= 15)
            {
                Log.Verbose(string.Format("Token.SetNumber({0}) setting text from={1} to {2}", value, textNumber.text, text));
                textNumber.text = text;
            }
            textNumber.gameObject.SetActive(showNumber);
            
            // Recolors the sprite from the Color property on every number change, since the
            // particle color depends on Number.
            sprite.color = Color;
        }

        protected override void SetPower(int value)
        {
            // Clamping keeps power in 0 to 22, for example 30 becomes 22 and -3 becomes 0, so the
            // switch below covers every possible value.
            power = Mathf.Clamp(value, 0, 22);

            if (Kind == TokenKind.Void)
            {
                // For voids the computed color goes to the shadow, while the claw body is painted
                // black with the shadow's alpha.
                spriteShadow.color = Color;
                sprite.color = new Color(0, 0, 0, spriteShadow.color.a);

                switch (power)
                {
                    case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9:
                    case 10: case 11: case 12: case 13: case 14: case 15: case 16: case 17: case 18: case 19:
                        sprite.sprite = SpriteManager.Sprite("TokensClaw");
                        break;
                    // Powers 20 to 22 switch to the hot claw sprite; lower powers restore the
                    // normal claw.
                    case 20: case 21: case 22:
                        sprite.sprite = SpriteManager.Sprite("TokensClawHot");
                        break;
                }
            }
        }

        // number has a unique design for radial markers
        protected virtual string TextByNumber(int value)
        {
            string result;
            // Numbers 16 to 18 share one glyph and 19 to 20 share another; any other value becomes
            // its decimal text, for example 7 gives 7.
            switch (value)
            {
                case 16: case 17: case 18:
                    result = "┤";
                    break;
                case 19: case 20:
                    result = "─";
                    break;

                default:
                    result = value.ToString();
                    break;
            }
            return result;
        }

        protected override Color GetColor()
        {
            // Starts from the None flavor color, so an unhandled kind falls back to it with the
            // sprite's current alpha.
            Color color = flavorColors.none;
            switch (Kind)
            {
                case TokenKind.Particle:
                    // Particles 1 to 14 each take a matching body and text color; any other number
                    // logs an error, uses the number1 body color and leaves the text color
                    // unchanged.
                    switch (Number)
                    {
                        case 1:
                            color = numberColors.number1;
                            textNumber.color = numberTextColors.number1;
                            break;
                        case 2:
                            color = numberColors.number2;
                            textNumber.color = numberTextColors.number2;
                            break;
                        case 3:
                            color = numberColors.number3;
                            textNumber.color = numberTextColors.number3;
                            break;
                        case 4:
                            color = numberColors.number4;
                            textNumber.color = numberTextColors.number4;
                            break;
                        case 5:
                            color = numberColors.number5;
                            textNumber.color = numberTextColors.number5;
                            break;
                        case 6:
                            color = numberColors.number6;
                            textNumber.color = numberTextColors.number6;
                            break;
                        case 7:
                            color = numberColors.number7;
                            textNumber.color = numberTextColors.number7;
                            break;
                        case 8:
                            color = numberColors.number8;
                            textNumber.color = numberTextColors.number8;
                            break;
                        case 9:
                            color = numberColors.number9;
                            textNumber.color = numberTextColors.number9;
                            break;

                        case 10:
                            color = numberColors.number10;
                            textNumber.color = numberTextColors.number10;
                            break;
                        case 11:
                            color = numberColors.number11;
                            textNumber.color = numberTextColors.number11;
                            break;
                        case 12:
                            color = numberColors.number12;
                            textNumber.color = numberTextColors.number12;
                            break;
                        case 13:
                            color = numberColors.number13;
                            textNumber.color = numberTextColors.number13;
                            break;
                        case 14:
                            color = numberColors.number14;
                            textNumber.color = numberTextColors.number14;
                            break;
                        default:
                            Log.Error(string.Format("Braletix.Token.GetColor0 unexpected Number={0}", Number));
                            color = numberColors.number1;
                            break;
                    }
                    break;
                case TokenKind.Proto:
                    // Proto numbers 16 to 20 pick palette colors and overwrite the number text
                    // with TextByNumber's glyph, and 19 and 20 also tint the charge text; any
                    // other number shows an exclamation mark in the cherry colors.
                    switch (Number)
                    {
                        case 16:
                            color = protoColors.PiCherry;
                            textNumber.color = protoTextColors.PiCherry;
                            textNumber.text = TextByNumber(16);
                            break;
                        case 17:
                            color = protoColors.PiLemon;
                            textNumber.color = protoTextColors.PiLemon;
                            textNumber.text = TextByNumber(17);
                            break;
                        case 18:
                            color = protoColors.PiBlueberry;
                            textNumber.color = protoTextColors.PiBlueberry;
                            textNumber.text = TextByNumber(18);
                            break;

                        case 19:
                            color = protoColors.OmPlus;
                            textNumber.color = protoTextColors.OmPlus;
                            textNumber.text = TextByNumber(19);
                            textCharge.color = protoTextColors.OmPlus;
                            break;
                        case 20:
                            color = protoColors.OmMinus;
                            textNumber.color = protoTextColors.OmMinus;
                            textNumber.text = TextByNumber(20);
                            textCharge.color = protoTextColors.OmMinus;
                            break;
                        default:
                            Log.Warning(string.Format("Braletix.Token.GetColor() unexpected Proto Number={0}", Number));
                            color = protoColors.PiCherry;
                            textNumber.color = protoTextColors.PiCherry;
                            textNumber.text = "!";
                            break;
                    }
                    break;

                case TokenKind.Void:
                    // At or above the board's HotPower the hot claw sprite replaces the normal
                    // one, and below it the normal claw returns; each swap happens only when the
                    // renderer's name matches the other sprite.
                    if (Power >= Boards.Braletix.Board.HotPower)
                    {
                        if(sprite.name == "TokensClaw")
                        {
                            sprite.sprite = SpriteManager.Sprite("TokensClawHot");
                        }
                    }
                    else if (sprite.name == "TokensClawHot")
                    {
                        sprite.sprite = SpriteManager.Sprite("TokensClaw");
                    }

                    // Powers 0 to 10 fade from transparent black to opaque white in steps of 0.1,
                    // for example 4 gives r=g=b=a=0.4. Powers 11 to 20 keep red at 1 and drop
                    // green and blue by 0.1 per step, for example 15 gives (1, 0.5, 0.5, 1).
                    // Powers 21 and 22 give opaque magenta.
                    float fadeOut = 0.1f;
                    color.a = 1;
                    switch (Power)
                    {
                        case 0: case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: case 9: case 10:
                            color.r = Math.Min(Power * fadeOut, 1);
                            color.g = Math.Min(Power * fadeOut, 1);
                            color.b = Math.Min(Power * fadeOut, 1);
                            color.a = Math.Min(Power * fadeOut, 1);
                            break;
                        case 11: case 12: case 13: case 14: case 15: case 16: case 17: case 18: case 19: case 20:
                            color.r = 1;
                            color.g = Math.Min(1 - (Power - 10) * fadeOut, 1);
                            color.b = Math.Min(1 - (Power - 10) * fadeOut, 1);
                            break;
                        case 21: case 22:
                            color.r = 1;
                            color.g = 0;
                            color.b = 1;
                            break;
                        // A power outside 0 to 22 logs a warning and keeps the None color with
                        // alpha forced to 1.
                        default:
                            Log.Warning(string.Format("Braletix.Token.GetColor() unexpected Power={0}", Power));
                            break;
                    }
                    // voids keep their own alpha rather than the sprite's
                    return new Color(color.r, color.g, color.b, color.a);

                default:
                    Log.Error(string.Format("Braletix.Token.GetColor Kind={0} not handled", Kind));
                    break;
            }

            // Non-void colors take the sprite's current alpha, so changing the color here never
            // changes the sprite's transparency.
            return new Color(color.r, color.g, color.b, this.sprite.color.a);
        }
    }

    // ********************************************************************
    // color palettes

    [System.Serializable]
    public class TokenProtoColors
    {
        /// <summary>
        /// Default proto body colors; as serializable fields they can be overridden per token in
        /// the inspector.
        /// </summary>
        public Color PiCherry = new Color(253f / 255f, 2f / 255f, 2f / 255f, 255f / 255f);
        public Color PiLemon = new Color(255f / 255f, 255f / 255f, 18f / 255f, 255f / 255f);
        public Color PiBlueberry = new Color(16f / 255f, 8f / 255f, 255f / 255f, 255f / 255f);

        public Color OmPlus = new Color(237f / 255f, 235f / 255f, 235f / 255f, 255f / 255f);
        public Color OmMinus = new Color(17f / 255f, 6f / 255f, 6f / 255f, 255f / 255f);
    }
    [System.Serializable]
    public class TokenProtoTextColors
    {
        /// <summary>
        /// Text colors set against the matching body color: the OmPlus text uses the OmMinus body
        /// value, and the OmMinus text is white.
        /// </summary>
        public Color PiCherry = new Color(246f / 255f, 190f / 255f, 190f / 255f, 255f / 255f);
        public Color PiLemon = new Color(91f / 255f, 92f / 255f, 5f / 255f, 255f / 255f);
        public Color PiBlueberry = new Color(153f / 255f, 227f / 255f, 227f / 255f, 255f / 255f);

        public Color OmPlus = new Color(17f / 255f, 6f / 255f, 6f / 255f, 255f / 255f);
        public Color OmMinus = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
    }
}

/*
 * Builds level icons as small square textures. Token colours come from shared palette objects that
 * are created on first use. GenerateIconTexture reads a level's token layout JSON from a file or
 * from Resources and paints one solid block for each occupied cell of an 8 by 8 grid. Icon wraps
 * that texture in a sprite unless the SpriteManager already holds one for the level id, and falls
 * back to the sprite stored under "Default" when there is no metadata or no texture.
 * IconByLeaderboardId only finds the metadata in the campaign builder's level list and hands it to
 * Icon.
 */
using UnityEngine;
using BRIREVAN.Sprites;
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Tokens;
using System;
using BRIREVAN.Tokens.Braletix;
using BRIREVAN.Campaigns;
using BRIREVAN.Products;

namespace BRIREVAN.Levels
{
    /// <summary>
    /// Define token colors for icon.
    /// </summary>
    public static class LevelIcon
    {
        // single shared instance
        private static TokenProtoColors tokenProtoColors;
        /// <summary>
        /// Created on the first read of the TokenNumberColors property and then shared by all
        /// callers, the same as tokenProtoColors.
        /// </summary>
        private static TokenNumberColors tokenNumberColors = null;

        /// <summary>
        /// Initialize token colors from DefaultSettings.
        /// </summary>
        public static TokenNumberColors TokenNumberColors
        {
            get
            {
                // The palette object is built only the first time a colour is looked up.
                if (tokenNumberColors == null)
                {
                    tokenNumberColors = new TokenNumberColors();
                }

                return tokenNumberColors;
            }
        }

        /// <summary>
        /// Initializes token colors from DefaultSettings.
        /// </summary>
        public static TokenProtoColors TokenProtoColors
        {
            get
            {
                if (tokenProtoColors == null)
                {
                    tokenProtoColors = new TokenProtoColors();
                }

                return tokenProtoColors;
            }
        }

        /// <summary>
        /// Lookup the color for the supplied token serializer.
        /// </summary>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public static Color TokenColor(TokenSerializer serializer)
        {
            Log.Debug($"LevelIcon.TokenColor(serializer: {serializer})");

            // Black is the result for Void tokens and for any Kind the switch does not handle.
            Color color = Color.black;

            switch (serializer.Kind)
            {
                case TokenKind.Particle:
                    // Particle numbers 1 to 14 map one to one onto the numbered palette entries;
                    // for example, Number 3 gives number3.
                    switch (serializer.Number)
                    {
                        case 1: color = TokenNumberColors.number1; break;
                        case 2: color = TokenNumberColors.number2; break;
                        case 3: color = TokenNumberColors.number3; break;
                        case 4: color = TokenNumberColors.number4; break;
                        case 5: color = TokenNumberColors.number5; break;
                        case 6: color = TokenNumberColors.number6; break;
                        case 7: color = TokenNumberColors.number7; break;
                        case 8: color = TokenNumberColors.number8; break;
                        case 9: color = TokenNumberColors.number9; break;
                        case 10: color = TokenNumberColors.number10; break;
                        case 11: color = TokenNumberColors.number11; break;
                        case 12: color = TokenNumberColors.number12; break;
                        case 13: color = TokenNumberColors.number13; break;
                        case 14: color = TokenNumberColors.number14; break;
                        // An out of range number, such as 0 or 15, is logged as an error and drawn
                        // with the first palette colour instead of failing.
                        default:
                            Log.Error($"LevelIcon.TokenColor() unexpected Number={serializer.Number}");
                            color = TokenNumberColors.number1;
                            break;
                    }
                    break;
                case TokenKind.Proto:
                    // Proto tokens use a separate numbering, 16 to 20, and each number maps to one
                    // named proto colour.
                    switch (serializer.Number)
                    {
                        case 16: color = TokenProtoColors.PiCherry; break;
                        case 17: color = TokenProtoColors.PiLemon; break;
                        case 18: color = TokenProtoColors.PiBlueberry; break;
                        case 19: color = TokenProtoColors.OmPlus; break;
                        case 20: color = TokenProtoColors.OmMinus; break;
                        // Unknown proto numbers only log a warning and fall back to the PiCherry
                        // colour.
                        default:
                            Log.Warning($"LevelIcon.TokenColor() unexpected Proto Number={serializer.Number}");
                            color = TokenProtoColors.PiCherry;
                            break;
                    }

                    break;
                case TokenKind.Void:
                    color = Color.black;
                    break;
                // Unhandled kinds are logged and keep the initial black.
                default:
                    Log.Error($"LevelIcon.TokenColor() Kind={serializer.Kind} not handled");
                    break;
            }

            return color;
        }

        /// <summary>
        /// Generate an icon (Background, tokens etc.) from layout json.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="blockSize"></param>
        /// <param name="padding"></param>
        /// <returns></returns>
        public static Texture2D GenerateIconTexture(LevelMetadata metadata, int blockSize = 22, int padding = 4, bool transparent = true)
        {
            Log.Debug($"LevelIcon.GenerateIconTexture(metadata: {metadata}, blockSize: {blockSize}, padding: {padding}, transparent: {transparent})");

            // json stays null unless one of the three sources below yields text. filename is
            // reassigned at each attempt, so the later log lines name the last source tried.
            string json = null;
            string filename = metadata.Icon;
            Texture2D texture = null;

            // Maps a "col:row" key string to the token found at that cell of the layout.
            Dictionary<string, TokenSerializer> serializers = new Dictionary<string, TokenSerializer>();

            // Any exception from file access, JSON parsing or texture work is caught below and
            // logged, and the method then returns whatever texture reference exists at that point.
            try
            {
                // use the icon file if it exists to quickly generate a sprite
                if (System.IO.File.Exists(filename))
                {
                    Log.Verbose($"LevelIcon.GenerateIconTexture(metadata: {metadata}, blockSize: {blockSize}, padding: {padding}, transparent: {transparent}) loading filename {filename}");
                    // metadata.Icon is first treated as a file path on disk; if the file exists,
                    // its whole content is taken as the layout JSON.
                    json = System.IO.File.ReadAllText(filename);

                }
                // otherwise, generate a new icon (slower)
                else
                {
                    // try resources
                    filename = $"{Product.ProductCode}/Campaigns/C1/{metadata.Icon}";
                    // Resources.Load returns null when no TextAsset exists at this path, which
                    // leaves json null so that the Layout resource is tried next.
                    var textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
                    if (textAsset != null)
                    {
                        json = textAsset.text;
                    }

                    // A missing or empty icon resource falls back to the level's Layout resource,
                    // which is parsed the same way.
                    if (string.IsNullOrEmpty(json))
                    {
                        // try resources
                        filename = $"{Product.ProductCode}/Campaigns/C1/{metadata.Layout}";
                        textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
                        if (textAsset != null)
                        {
                            json = textAsset.text;
                        }
                    }

                }

                // if the json exists either way, use it to build the icon
                if (!string.IsNullOrEmpty(json))
                {
                    // Only the "tokens" object is read. Its keys are cell coordinates, and each
                    // value becomes a TokenSerializer built from its own JSON text. A layout
                    // without "tokens" still produces a texture that shows only the background.
                    LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
                    if (data.Keys.Contains("tokens"))
                    {
                        var jsonTokens = data["tokens"];
                        serializers.Clear();
                        // clone the list
                        foreach (var key in jsonTokens.Keys)
                        {
                            serializers[key] = new TokenSerializer(jsonTokens[key].ToJson());
                        }
                    }

                    Log.Verbose($"LevelIcon.GenerateIconTexture() loaded TextAsset at filename={filename}");

                }
                else
                {
                    // With no JSON from any source there is no icon, and Icon then falls back to
                    // the default sprite.
                    Log.Verbose($"LevelIcon.GenerateIconTexture() failed to load json at filename={filename}");
                    return null;
                }

                // locations
                int columns = 8;
                int rows = 8;
                // The side length is one leading padding plus one block and one padding for each
                // column. With the defaults 22 and 4 this is 4 + 22*8 + 4*8 = 212 pixels, so the
                // last block ends at 208 and leaves a 4 pixel margin on each edge.
                int width = padding + (blockSize * columns) + (padding * columns);
                int height = width;
                int x = 0;
                int y = 0;

                // One block's pixel count, 22*22 = 484 by default; the same array is refilled and
                // reused for every painted block.
                int perBlockSize = blockSize * blockSize;
                Log.Verbose($"LevelIcon.GenerateIconTexture() creating Color array of length {perBlockSize}");
                Color[] colors = new Color[perBlockSize];

                Log.Verbose($"LevelIcon.GenerateIconTexture() creating Texture2D width {width}, height {height}");
                // ARGB32 with no mipmap chain, so each Apply uploads a single level.
                texture = new Texture2D(width, height, TextureFormat.ARGB32, false);

                // select background color
                Color background = transparent ? Color.clear : new Color(236 / 255.0f, 230 / 255.0f, 208 / 255.0f, 1.0f);

                Log.Verbose($"LevelIcon.GenerateIconTexture() setting background color {background}");
                // Every pixel is set to the background first, so empty cells and the padding gaps
                // show it.
                for (int dy = 0; dy < height; dy++)
                {
                    for (int dx = 0; dx < width; dx++)
                    {
                        texture.SetPixel(dx, dy, background);
                    }
                }

                // makeNoLongerReadable false keeps the pixel data readable, which the SetPixels
                // calls below require.
                texture.Apply(updateMipmaps: false, makeNoLongerReadable: false);

                // fill each block
                for (int row = (rows - 1); row >= 0; row--)
                {
                    // Rows are visited top down and columns left to right; blocks never overlap,
                    // so the order does not change the image.
                    for (int col = 0; col < columns; col++)
                    {
                        // The key format must match the layout JSON keys, column first: the cell
                        // at column 2, row 5 is looked up as "2:5".
                        string matchCoord = string.Format("{0}:{1}", col, row);
                        Log.Verbose($"LevelIcon.GenerateIconTexture() coord={matchCoord}");
                        x = padding + (col * blockSize) + (padding * col);
                        // Same spacing rule as x. Unity texture coordinates start at the
                        // bottom-left, so row 0 runs along the bottom edge; with the defaults, row
                        // 7 starts at y = 4 + 154 + 28 = 186.
                        y = padding + (row * blockSize) + (padding * row); ;

                        // Cells with no token keep the background colour.
                        if (serializers.ContainsKey(matchCoord))
                        {
                            TokenSerializer serializer = serializers[matchCoord];
                            Color color = TokenColor(serializer);
                            Log.Verbose($"LevelIcon.GenerateIconTexture() serializer {serializer}, color {color}");
                            // Alpha is forced to 1 so every token block is opaque, even on a
                            // transparent background.
                            color = new Color(color.r, color.g, color.b, 1.0f);

                            for (int i = 0; i < perBlockSize; i++)
                            {
                                colors[i] = color;
                            }
                            Log.Verbose($"LevelIcon.GenerateIconTexture() serializer {serializer}, alpha corrected color {color}");

                            texture.SetPixels(x, y, blockSize, blockSize, colors);
                            // Applied after each painted block, so the texture is uploaded once
                            // per occupied cell.
                            texture.Apply(updateMipmaps: false, makeNoLongerReadable: false);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After a failure the texture may be null or only partly drawn, and it is still
                // returned.
                Log.Error($"LevelIcon.GenerateIconTexture(metadata: {metadata}, blockSize: {blockSize}, padding: {padding}, transparent: {transparent}) failed {e}");
            }

            return texture;
        }

        /// <summary>
        /// Generates an icon sprite from the level metadata.
        /// Prefers a cached icon if available, otherwise generates a new icon from the level files.
        /// </summary>
        /// <param name="metadata">Level metadata.</param>
        /// <returns></returns>
        public static Sprite Icon(LevelMetadata metadata = null)
        {
            Log.Debug($"LevelIcon.IconById(metadata: {metadata})");

            Sprite sprite = null;
            const string defaultKey = "Default";

            if (metadata != null)
            {
                // The level id also serves as the SpriteManager key for a cached icon.
                string key = metadata.Id;

                // try to get a cached icon by level id
                if (SpriteManager.Instance.HasSprite(key))
                {
                    sprite = SpriteManager.Instance.Sprite(key);
                }
                else
                {
                    // This method does not store the generated sprite in SpriteManager.
                    var texture = LevelIcon.GenerateIconTexture(metadata);
                    if (texture != null)
                    {
                        sprite = SpriteIO.TextureToSprite(texture, 200.0f);
                    }
                }

            }

            // fallback to a generic icon
            if ((sprite == null) && (SpriteManager.Instance.HasSprite(defaultKey)))
            {
                // Reached with null metadata, a failed generation or a missing icon. If no
                // "Default" sprite exists either, null is returned.
                sprite = SpriteManager.Instance.Sprite(defaultKey);
            }

            return sprite;
        }


        /// <summary>
        /// Generates an icon sprite for the level with the supplied leaderboard id.
        /// </summary>
        /// <param name="leaderboardId"></param>
        /// <returns></returns>
        public static Sprite IconByLeaderboardId(string leaderboardId)
        {
            Log.Debug($"LevelIcon.IconByLeaderboardId(leaderboardId: {leaderboardId})");

            List<LevelMetadata> levels = CampaignFactory.Builder.Levels;
            // Find returns null when no level has this leaderboard id, and Icon(null) then yields
            // the default sprite.
            var level = levels.Find(l => l.LeaderboardId == leaderboardId);

            return Icon(metadata: level);
        }
    }
}

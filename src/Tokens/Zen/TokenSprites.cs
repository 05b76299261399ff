/*
 * Maps a campaign level number and a token value to the numeric id of a stone sprite. Levels
 * repeat in cycles of 32, so each level number is first folded into 1 to 32. Each position in the
 * cycle has a pair of sprite ids: one for a value of zero and one for every other value. The only
 * difference between the first cycle and later cycles is one sprite id shared by levels 1 and 2.
 */
using BRIREVAN.Events;
using System.Linq;

namespace BRIREVAN.Tokens.Zen
{
	public class TokenSprites
    {
        #region Constructors (1) 

        public TokenSprites()
        {

        }
        #endregion Constructors 

        /// <summary>
        /// Returns the first id of the level's pair when value is 0 and the second id for any other
        /// value, including negative ones.
        /// </summary>
        public static int SpriteId(int levelNumber, int value)
        {            
            Log.Verbose(string.Format("TokenSprites.SpriteId(levelNumber: {0}, value: {1})", levelNumber, value));
            int from = 0;
            int to = 0;

            int cycleLength = 32;
            // Only levels above 32 count as a later cycle, so level 32 itself still uses the
            // first-cycle ids.
            bool isCycle2 = levelNumber > cycleLength;
            // Folds the level into 1 to 32. For example, 33 gives 1, 64 gives 0 and is then mapped
            // to 32, and level 0 also maps to 32.
            int cycleLevelNumber = levelNumber % cycleLength;
            if (cycleLevelNumber == 0)
                cycleLevelNumber = cycleLength;

            // For most cases within each block of eight levels, one level's second id equals the
            // next level's first id, as in case 3 ending at 27 and case 4 starting at 27.
            switch (cycleLevelNumber)
            {
                case 01:
                    from = 01;
                    // In a later cycle, the id shared with level 2's first id is 40 instead of 02.
                    // For example, level 33 with a value of 1 returns 40.
                    to = isCycle2 ? 40 : 02;
                    break;
                case 02:
                    from = isCycle2 ? 40 : 02;
                    to = 14;
                    break;
                case 03:
                    from = 14;
                    to = 27;
                    break;
                case 04:
                    from = 27;
                    to = 19;
                    break;
                case 05:
                    from = 19;
                    to = 28;
                    break;
                case 06:
                    from = 28;
                    to = 15;
                    break;
                case 07:
                    from = 15;
                    to = 21;
                    break;
                case 08:
                    from = 21;
                    to = 38;
                    break;

                case 9:
                    from = 12;
                    to = 23;
                    break;
                case 10:
                    from = 23;
                    to = 18;
                    break;
                case 11:
                    from = 18;
                    to = 10;
                    break;
                case 12:
                    from = 10;
                    to = 24;
                    break;
                case 13:
                    from = 24;
                    to = 17;
                    break;
                case 14:
                    from = 17;
                    to = 6;
                    break;
                case 15:
                    from = 6;
                    to = 25;
                    break;
                case 16:
                    from = 25;
                    to = 38;
                    break;

                case 17:
                    from = 11;
                    to = 30;
                    break;
                case 18:
                    from = 30;
                    to = 03;
                    break;
                case 19:
                    from = 03;
                    to = 29;
                    break;
                case 20:
                    from = 29;
                    to = 16;
                    break;
                case 21:
                    from = 16;
                    to = 27;
                    break;
                case 22:
                    from = 27;
                    to = 14;
                    break;
                case 23:
                    from = 14;
                    to = 08;
                    break;
                case 24:
                    from = 08;
                    to = 38;
                    break;

                case 25:
                    from = 22;
                    to = 09;
                    break;
                case 26:
                    from = 09;
                    to = 20;
                    break;
                case 27:
                    from = 20;
                    to = 26;
                    break;
                case 28:
                    from = 26;
                    to = 15;
                    break;
                case 29:
                    from = 15;
                    to = 28;
                    break;
                case 30:
                    from = 28;
                    to = 12;
                    break;
                case 31:
                    from = 12;
                    to = 01;
                    break;
                case 32:
                    from = 38;
                    to = 39;
                    break;
                // Reached only for negative level numbers that are not multiples of 32, because C#
                // remainder keeps the sign of the dividend; for example, -1 gives -1. Such levels
                // are logged and fall back to the ids 01 and 02.
                default:
                    Log.Error(string.Format("TokenSprites.SpriteId(levelNumber: {0}, value: {1}) unhandled levelNumber at index={2}", levelNumber, value, cycleLevelNumber));
                    from = 01;
                    to = 02;
                    break;
            }

            // Any nonzero value, not just 1, selects the second id.
            if (value == 0)
                return from;
            return to;
        }
    }
}

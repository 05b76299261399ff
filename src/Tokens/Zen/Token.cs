/*
 * Overrides the number setter so that, after the base class stores the new number, the token's
 * sprite is replaced by a stone sprite chosen from the current campaign level and that number.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Tokens.Zen
{
	public class Token: BRIREVAN.Tokens.Token
    {
        #region Constructors (2) 

        public Token()
        {

        }

        #endregion Constructors 

        #region Protected Methods (1) 

        protected override void SetNumber(int value)
        {
            Log.Verbose(string.Format("Token.SetNumber({0}) number={1}, ID={2}, Game.Campaign={3}", value, number, GetInstanceID(), Game.Campaign));
            base.SetNumber(value);

            // Reads Number after the base call, so the sprite follows the stored value rather than
            // the raw argument.
            int spriteId = TokenSprites.SpriteId(Game.Campaign.Level.Number, Number);
            string spriteName = string.Format("Stones-{0}", spriteId.ToString());
            sprite.sprite = SpriteManager.Sprite(spriteName);
        }
        #endregion Protected Methods 
    }
}

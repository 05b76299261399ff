/*
 * Creates the player type that matches a product code, defaulting to the running product's code.
 * Several codes share the base Player while others get their own subclass. An unknown code is
 * logged as an error and still receives a base Player, so every call returns a new instance.
 */
using BRIREVAN.Products;

namespace BRIREVAN.Players
{
    /// <summary>
    /// <see cref="Players.Player"/> Factory.
    /// </summary>
    public class PlayerFactory : IPlayerFactory
    {
        #region constructors

        /// <summary>Default constructor.</summary>
        public PlayerFactory()
        {
        }

        #endregion

        #region public API

        public IPlayer Create()
        {
            // Uses the running product's code from Product.ProductCode.
            return Create(Product.ProductCode);
        }

        /// <summary>
        /// Factory method to create a <see cref="Players.Player"/>.
        /// </summary>
        public IPlayer Create(ProductCode code)
        {
            Log.Verbose(string.Format("PlayerFactory.Factory(code: {0})", code));
            switch (code)
            {
                case ProductCode.Core:
                case ProductCode.Puz:
                case ProductCode.Booby:
                    return new Player();
                case ProductCode.Zen:
                    return new Zen.Player();
                case ProductCode.Braletix:
                    return new Braletix.Player();
                case ProductCode.Poker:
                    return new Poker.Player();
                default:
                    Log.Error(string.Format("PlayerFactory.Factory(code: {0}) unhandled ProductCode", code));
                    return new Players.Player();
            }
        }

        #endregion
    }
}

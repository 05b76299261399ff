/*
 * Each button handler logs and passes a URL to Application.OpenURL, which opens it outside the
 * game. Two targets are fixed strings. The FAQ address comes from Product.Instance's product
 * settings, so it can differ per product without changes to this screen.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Products;
using System.Collections.Generic;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class MoreScreen : BRIREVAN.UI.Screen
    {
        public List<GameObject> hiddenOnBrandingEnabled;

        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("MoreScreen.OnEnable() this={0}", this));
            base.OnEnable();
        }

        //---------------------------------------------------
        public void OnBRIREVANGames()
        {
            Log.Debug(string.Format("MoreScreen.OnBRIREVANGames()"));
            Application.OpenURL("http://studio.example/games/");
        }

        //---------------------------------------------------
        public void OnFAQ()
        {
            Log.Debug(string.Format("MoreScreen.OnBRIREVANGames()"));
            // urlFAQ is read at click time, so a change to the product settings applies from the
            // next click.
            Application.OpenURL(Product.Instance.ProductSettings.urlFAQ);
        }

        //---------------------------------------------------
        public void OnFourtexZen()
        {
            Log.Debug(string.Format("MoreScreen.OnFourtexZen()"));
            Application.OpenURL("http://studio.example/zen/");
        }
    }
}

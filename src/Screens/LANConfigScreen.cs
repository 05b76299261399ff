/*
 * Entry screen for local network play, where hosting, joining or connecting sets
 * NetworkManager.Mode and moves on. Enabling disconnects any existing network session and fills an
 * empty host field with a loopback default. Creating a game switches to server mode and hands over
 * to level selection. Join and connect both switch to client mode and raise a MenuOpenEvent for
 * the LAN launcher screen, but only connect also passes the typed address on as the server
 * address.
 */
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Network;

namespace BRIREVAN.Screens
{
    public class LANConfigScreen : BRIREVAN.UI.Screen
    {
        // ------------------------------------------------------------------
        // Member variables
        // ------------------------------------------------------------------

        // Assign in inspector

        public InputField inputHost;

        // ------------------------------------------------------------------
        #region MONOBEHAVIOUR METHODS
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------


        protected override void OnEnable()
        {
            Log.Debug(string.Format("LANConfigScreen.OnEnable() this={0}", this));
            base.OnEnable();
            // Disconnecting on every enable means that returning to this screen drops any session
            // started earlier.
            NetworkManager.NetworkController.Disconnect();
            if (string.IsNullOrEmpty(inputHost.text))
            {
                // Only a blank field is filled, with the loopback address, so a server on the same
                // machine works by default. Any text typed earlier stays in place.
                inputHost.text = "127.0.0.1";
            }
        }

        #endregion

        // ------------------------------------------------------------------
        #region UI CALLBACKS
        // ------------------------------------------------------------------

        public void OnCreateNew()
        {
            Log.Debug(string.Format("LANConfigScreen.OnCreateNew()"));

            // The mode must be set before level selection starts, since that step follows straight
            // after.
            NetworkManager.Mode = NetworkMode.Server;
            Game.SelectLevel();
        }

        public void OnJoin()
        {
            Log.Debug(string.Format("LANConfigScreen.OnJoin()"));
            NetworkManager.Mode = NetworkMode.Client;

            // Unlike OnConnect, this does not set the server address, so the controller keeps
            // whatever address it already had.
            Events.Raise(new BRIREVAN.Events.UI.MenuOpenEvent() {ScreenId = ScreenId.LANLauncher});
        }

        public void OnConnect()
        {
            Log.Debug(string.Format("LANConfigScreen.OnConnect()"));
            NetworkManager.Mode = NetworkMode.Client;
            // The address is read from inputHost.text rather than from the field's displayed
            // text component.
            NetworkManager.NetworkController.ServerAddress = inputHost.text;

            Events.Raise(new BRIREVAN.Events.UI.MenuOpenEvent() {ScreenId = ScreenId.LANLauncher});
        }

        #endregion

    }
}

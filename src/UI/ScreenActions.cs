using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Achievements;
using BRIREVAN.Commands;
using BRIREVAN.Scenes;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Screen actions class.
    /// </summary>
    public class ScreenActions : BehaviourBase
    {
        public AchievementManager Achievements
        {
            get
            {
                return AchievementManager.Instance;
            }
        }

        /// <summary>
        /// Start playing the game.
        /// </summary>
        public void OnPlay()
        {
            Log.Debug($"ScreenActions.OnPlay() this={this}");
            // The command event is raised unhandled so a listener can claim it.
            this.Events.Raise(new GamePlayCommandEvent() { Handled = false });
        }

        /// <summary>
        /// Replay game.
        /// </summary>
        public virtual void OnReplay()
        {
            Log.Debug($"ScreenActions.OnReplay() Campaign.Level.Number={Game.Campaign.Level.Number}");
            // The replay event is raised only when ExpendPlayItemOrWatchAd returns true; otherwise
            // nothing happens.
            if(Game.ExpendPlayItemOrWatchAd())
            {
                // ContentId repeats the current campaign level, so the same level is replayed.
                this.Events.Raise(new GamePlayCommandEvent() { Handled = false, ContentId = Game.Campaign.Level.Id });
            }
        }

        /// <summary>
        /// Level select screen.
        /// </summary>
        public virtual void OnLevelSelect()
        {
            Log.Debug($"ScreenAction.OnLevelSelect()");
            this.Events.Raise(new MenuOpenEvent() { ScreenId = ScreenId.LevelSelect });
        }

        /// <summary>
        /// Select a new game.
        /// </summary>
        public virtual void OnSelectNewGame()
        {
            Log.Debug($"ScreenActions.OnSelectNewGame()");
            Game.SelectNewGame();
        }

        /// <summary>
        /// Exit game.
        /// </summary>
        public void OnExit()
        {
            Log.Debug($"ScreenActions.OnExit()");
            ApplicationHelper.Quit();
        }

        /// <summary>
        /// More screen.
        /// </summary>
        public void OnMore()
        {
            Log.Debug($"ScreenActions.OnMore()");
            this.Events.Raise(new MenuOpenEvent() { ScreenId = ScreenId.More });
        }

        /// <summary>
        /// Disconnect and return to the start scene.
        /// </summary>
        public void OnQuit()
        {
            Log.Debug($"ScreenActions.OnQuit()");
            // Disconnects only when a network manager exists, so offline play still reaches the
            // Start scene.
            if(NetworkManager != null)
            {
                NetworkManager.NetworkController.Disconnect();
            }

            // Single mode replaces every loaded scene with "Start".
            this.Events.Raise(new LoadSceneCommandEvent() { Handled = false, SceneName = "Start", Mode = LoadSceneMode.Single });
        }

        /// <summary>
        /// Go to steam store
        /// </summary>
        public void OnSteamStore()
        {
            Log.Debug($"ScreenActions.OnSteamStore()");
            Application.OpenURL("http://store.steampowered.com/app/STEAM_APP_ID");
        }

        /// <summary>
        /// Go back to previous screen.
        /// </summary>
        public void OnBack()
        {
            Log.Debug($"ScreenActions.OnBack()");
            this.Events.Raise(new MenuBackEvent());
        }

        /// <summary>
        /// Show achievements.
        /// </summary>
        public void OnAchievements()
        {
            Log.Debug($"ScreenActions.OnAchievements()");
            // With no active social platform, turns on auto authentication and saves it before
            // activating, so later sessions sign in on their own.
            if (Achievements.ActiveSocialPlatform == SocialPlatform.None)
            {
                Log.Debug($"ScreenActions.OnAchievements() setting platform active");
                Game.AutoAuthenticate = true;
                Game.SaveSettings();
                Achievements.Activate();
            }
            // Show Game Center or Google Play achievements
            Social.ShowAchievementsUI();
        }

        /// <summary>
        /// Show leaderboards.
        /// </summary>
        public void OnLeaderboards()
        {
            Log.Debug($"ScreenActions.OnLeaderboards()");
            // Same platform activation as OnAchievements, so either button can be the first to
            // sign in.
            if (Achievements.ActiveSocialPlatform == SocialPlatform.None)
            {
                Log.Debug($"ScreenActions.OnLeaderboards() setting platform active");
                Game.AutoAuthenticate = true;
                Game.SaveSettings();
                Achievements.Activate();
            }
            // Show Game Center or Google Play Leaderboards
            Social.ShowLeaderboardUI();
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREVAN.Boards;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.UI;
using Host;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Recording and playback as the program started by host/ runs them: a game
    /// played with drag lines on the first level is recorded by the CommandRecorder prefab, saved
    /// and loaded the way the local social platform asks for it (CommandRecorderSaveEvent,
    /// CommandPlayerLoadEvent), and stepped with the playback HUD's buttons.
    /// </summary>
    [Collection("Player")]
    public class RecordingTests : PlayerTest
    {
        private static BoardCommandPlayer CommandPlayer => UnityEngine.Object.FindObjectOfType<BoardCommandPlayer>();

        /// <summary>Plays the board's first possible move n times; returns them as "from>to".</summary>
        private static List<string> PlayMoves(int n)
        {
            var moves = new List<string>();
            for (int i = 0; i < n; i++)
            {
                List<Coordinate> move = Board.Moves.First();
                moves.Add(move[0].Key + ">" + move[1].Key);
                Player.Run(Drag(move[0].Key, move[1].Key));
            }
            // the checkpoint manager saves on its next poll once the board is idle
            Player.Run("wait 1s");
            return moves;
        }

        /// <summary>Saves the running recording under a name and loads it into the command player, then waits for its board.</summary>
        private static void SaveAndLoad(string name)
        {
            EventManager.Instance.Raise(new CommandRecorderSaveEvent { Handled = false, Filename = name });
            EventManager.Instance.Raise(new CommandPlayerLoadEvent { Handled = false, Filename = name });
            for (int i = 0; i < 20 && CommandPlayer.State != CommandPlayerState.Ready; i++)
            {
                Player.Run("wait 0.5s");
            }
            Assert.Equal(CommandPlayerState.Ready, CommandPlayer.State);
        }

        private static void Step()
        {
            Player.Run("click OnStep");
            for (int i = 0; i < 20 && CommandPlayer.State == CommandPlayerState.Stepping; i++)
            {
                Player.Run("wait 0.5s");
            }
        }

        [Fact]
        public void GameRecordedAndSavedIsPlayedBackMoveForMove()
        {
            Play();
            string levelId = GameManager.Instance.Campaign.Level.Id;
            string dealt = Tokens();
            List<string> recorded = PlayMoves(3);
            var played = new List<string>();
            EventManager.Instance.AddListener<BoardMoveCommandEvent>(e =>
            {
                if (!e.Handled && e.Sender is CommandPlayer)
                {
                    played.Add(e.From.Key + ">" + e.To.Key);
                }
            });

            string recording = File.ReadAllText(CommandRecorder.Filename);
            SaveAndLoad("game");
            Assert.Equal(ApplicationMode.Playback, GameManager.Mode);
            Assert.Equal(levelId, GameManager.Instance.Campaign.Level.Id);
            Assert.Equal(dealt, Tokens());
            for (int i = 0; i < recorded.Count; i++)
            {
                Step();
            }

            Assert.Equal(recorded, played);
            Assert.Equal(CommandPlayerState.Finished, CommandPlayer.State);
            Assert.Equal(recording, File.ReadAllText(CommandRecorder.Filename));
        }

        [Fact]
        public void QuittingAPlaybackGoesBackToTheSavedGame()
        {
            Play();
            PlayMoves(2);
            string saved = Tokens();
            SaveAndLoad("game");
            Step();

            Player.Run("click OnQuit");

            Assert.Equal(ApplicationMode.Normal, GameManager.Mode);
            Assert.Equal(ScreenId.Game, MenuManager.Instance.CurrentScene.ScreenId);
            Assert.Equal(BoardState.Ready, Board.State);
            Assert.Equal(saved, Tokens());
        }

        [Fact]
        public void RecordingWithoutMovesIsNotSaved()
        {
            Play();
            string name = Settings.FilenameFromKey(SettingsKey.Recordings.ToString() + "empty", ".txt");

            EventManager.Instance.Raise(new CommandRecorderSaveEvent { Handled = false, Filename = "empty" });

            Assert.Equal(2, File.ReadAllLines(CommandRecorder.Filename).Length);
            Assert.False(File.Exists(name));
        }
    }
}

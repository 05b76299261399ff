using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using BRIREVAN.Campaigns;
using Host;
using UnityEngine;
using Xunit;
using Board = BRIREVAN.Boards.Braletix.Board;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// What the tests of the Player collection share: each test starts on an empty world with a
    /// data folder of its own, and leaves the world, the folder and what the program or the test
    /// set for the whole process (Settings.DataPath, Player.Out, Application.persistentDataPath,
    /// Resources.Root, the campaign cache) as it found them. Launch starts the program as host/
    /// starts it; the board helpers read and load the Braletix board of the level being played.
    /// </summary>
    public abstract class PlayerTest : IDisposable
    {
        /// <summary>The test's data folder, deleted at the end.</summary>
        protected readonly string data;
        private readonly string dataPathBefore = Settings.DataPath;
        private readonly TextWriter outBefore = Player.Out;
        private readonly string persistentBefore = Application.persistentDataPath;
        private readonly string resourcesBefore = Resources.Root;

        protected PlayerTest()
        {
            data = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Path.GetRandomFileName());
            Player.Out = TextWriter.Null;
            Player.Reset();
        }

        public virtual void Dispose()
        {
            Player.Reset();
            Player.Out = outBefore;
            Resources.Root = resourcesBefore;
            CampaignFactory.Reset();
            Settings.DataPath = dataPathBefore;
            Application.persistentDataPath = persistentBefore;
            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
        }

        /// <summary>A fresh process on the same data folder: an empty world and no --settings-folder.</summary>
        protected void Launch()
        {
            Player.Reset();
            Settings.DataPath = null;
            Player.Start(new[] { "--data", data });
        }

        /// <summary>Launches the program and takes the Start screen's Play: the first level of C1.</summary>
        protected void Play()
        {
            Launch();
            Player.Run("click OnPlay");
        }

        /// <summary>A host process of its own (Program.Main, then Player.Start) with these arguments, its output and log redirected.</summary>
        protected static ProcessStartInfo HostProcess(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppContext.BaseDirectory };
            start.ArgumentList.Add(typeof(Player).Assembly.Location);
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            return start;
        }

        /// <summary>
        /// Campaign C1 in a Resources folder in the data folder, read from there from now on: its
        /// metadata.json and any further files (name, text) such as level packs.
        /// </summary>
        protected void WriteCampaign(string metadata, params (string Name, string Text)[] files)
        {
            var c1 = Path.Combine(data, "Resources", "Braletix", "Campaigns", "C1");
            Directory.CreateDirectory(c1);
            File.WriteAllText(Path.Combine(c1, "metadata.json"), metadata);
            foreach (var (name, text) in files)
            {
                File.WriteAllText(Path.Combine(c1, name), text);
            }
            Resources.Root = Path.Combine(data, "Resources");
            CampaignFactory.Reset();
        }

        protected static Board Board => UnityEngine.Object.FindObjectOfType<Board>();

        protected static Players.IPlayer Human => GameManager.Instance.Campaign.Players.First();

        /// <summary>The board's tiles in key order, each with the kind, flavor and number of its token or "-".</summary>
        protected static string Tokens()
        {
            return string.Join(" ", Board.Tokens.OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Value == null ? p.Key + " -" : $"{p.Key} {p.Value.Kind} {p.Value.Flavor} {p.Value.Number}"));
        }

        /// <summary>The input line that drags from one tile to another.</summary>
        protected static string Drag(string from, string to)
        {
            return $"drag {from.Replace(':', ' ')} {to.Replace(':', ' ')}";
        }

        /// <summary>The text of a TMP_Text on the board scene's canvas, e.g. "Prompt".</summary>
        protected static string CanvasText(string path)
        {
            return GameObject.Find("BoardBraletix/Canvas/" + path).GetComponent<TMPro.TMP_Text>().text;
        }

        protected static string Particle(int number)
        {
            return $"{{\"kind\":\"Particle\",\"flavor\":\"Circle\",\"number\":{number}}}";
        }

        protected const string OmegaWhite = "{\"kind\":\"Proto\",\"number\":19}";

        protected static string Void(int power)
        {
            return $"{{\"kind\":\"Void\",\"power\":{power}}}";
        }

        /// <summary>
        /// Loads a board: every tile holds filler(key) unless tokens names it; highlighted are the
        /// tiles already visited.
        /// </summary>
        protected static void Layout(Func<Coordinate, string> filler, Dictionary<string, string> tokens, IEnumerable<string> highlighted = null)
        {
            Board board = Board;
            var json = new StringBuilder("{\"tokens\":{");
            json.Append(string.Join(",", board.ActiveTiles.Select(key =>
                $"\"{key}\":{(tokens.ContainsKey(key) ? tokens[key] : filler(new Coordinate(key)))}")));
            json.Append("}");
            if (highlighted != null)
            {
                json.Append(",\"highlightedTiles\":[" + string.Join(",", highlighted.Select(k => $"\"{k}\"")) + "]");
            }
            json.Append("}");
            Assert.True(board.Deserialize(json.ToString()));
        }

        /// <summary>
        /// Loads a board one move from the level's end: every match tile but 3:3 visited; 1s and 2s
        /// in a checkerboard make no move, but the 4s on 3:2 and 3:3 do.
        /// </summary>
        protected static void LayoutLastMove()
        {
            List<string> visited = Board.MatchRegion.Where(k => k != "3:3").ToList();
            Layout(c => Particle(((int)(c.Position.x + c.Position.y)) % 2 + 1), new Dictionary<string, string> { { "3:2", Particle(4) }, { "3:3", Particle(4) } }, visited);
        }

        /// <summary>Wins the level being played with its last move (LayoutLastMove); then waits for the level-up panel's three stars.</summary>
        protected static void WinLevel()
        {
            LayoutLastMove();
            Player.Run("drag 3 2 3 3");
            Player.Run("wait 7s");
            Assert.Equal(GameState.LevelUp, GameManager.Instance.State);
        }
    }
}

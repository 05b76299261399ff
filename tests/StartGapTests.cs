using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREVAN.Commands;
using Host;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Start-side jobs of the program started as host/ starts it: the recorder across a reload
    /// of the product's prefabs, the board stats shown by the debug toggle.
    /// </summary>
    [Collection("Player")]
    public class StartGapTests : PlayerTest
    {
        private readonly DebugFlags debugFlagsBefore = ApplicationManager<GameManager>.DebugFlags;

        public override void Dispose()
        {
            base.Dispose();
            ApplicationManager<GameManager>.DebugFlags = debugFlagsBefore;
        }

        [Fact]
        public void MoveIsRecordedOnceAfterUsageStatsAreTurnedOffAndOn()
        {
            Launch();
            Player.Run("click OpenScreen Settings");
            Player.Run("toggle checkboxAllowAnonymousUsageStats off");
            Player.Run("toggle checkboxAllowAnonymousUsageStats on");
            Player.Run("click OnBack");
            Player.Run("click OnPlay");

            List<Coordinate> move = Board.Moves.First();
            Player.Run(Drag(move[0].Key, move[1].Key));

            Assert.Single(File.ReadLines(CommandRecorder.Filename), line => line.StartsWith("{\"turn\""));
        }

        [Fact]
        public void FiveAction4PressesOnTheBoardShowTheBoardStats()
        {
            Play();

            for (int i = 0; i < 5; i++)
            {
                Player.Run("action Action4");
            }

            Assert.StartsWith("G:Ready", GameObject.Find("Scene/Canvas/BoardStats").GetComponent<UnityEngine.UI.Text>().text);
        }
    }
}

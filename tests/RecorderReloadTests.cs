using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREVAN.Commands;
using Host;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Start-side jobs of the program started as host/ starts it: the recorder across a reload
    /// of the product's prefabs.
    /// </summary>
    [Collection("Player")]
    public class RecorderReloadTests : PlayerTest
    {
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
    }
}

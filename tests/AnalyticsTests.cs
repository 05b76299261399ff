using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// Analytics as the program started by host/ runs it: the product's Analytics prefab records
    /// each hit in the offline cache file, unless anonymous usage stats are turned off on the
    /// Settings screen.
    /// </summary>
    [Collection("Player")]
    public class AnalyticsTests : PlayerTest
    {
        private string[] Hits()
        {
            var path = Path.Combine(Application.persistentDataPath, "GUA-offline-queue.dat");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        [Fact]
        public void WonLevelIsSentAsHitsOfCategoryLevelUp()
        {
            Play();
            WinLevel();

            var levelUp = Hits().Where(h => h.StartsWith("v=1&t=event&ec=LevelUp&"));
            Assert.Equal(new[] { "PlayerScore", "Level", "Turn", "BraletixScore" }, levelUp.Select(h => h.Split("&ea=")[1].Split('&')[0]));
        }

        [Fact]
        public void NoHitIsRecordedOnceAnonymousUsageStatsAreTurnedOff()
        {
            Launch();
            Player.Run("click OpenScreen Settings");
            Player.Run("toggle checkboxAllowAnonymousUsageStats off");
            int recorded = Hits().Length;
            Player.Run("click OnBack");
            Player.Run("click OnPlay");

            WinLevel();

            Assert.Equal(recorded, Hits().Length);
        }
    }
}

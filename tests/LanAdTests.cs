using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using BRIREVAN.Ads;
using BRIREVAN.Network;
using BRIREVAN.Screens;
using Host;
using UnityEngine;
using Xunit;

namespace BRIREVAN.Tests
{
    [Collection("Player")]
    public class LanAdTests : PlayerTest
    {
        private static string Hint => GameObject.Find("ScreenManager/Hint").GetComponent<TMPro.TMP_Text>().text;

        /// <summary>
        /// A server started in this process and a client in a second host process, over 127.0.0.1
        /// (the program's own default address and port). The two can't share one process: the
        /// host's Player, the engine's world, the GameManager and UNET's NetworkServer are one per
        /// process.
        /// </summary>
        [Fact]
        public void LanServerAndClientInAnotherHostProcessSeeTheConnection()
        {
            Launch();
            Player.Run("click OpenScreen LANConfig");
            Player.Run("click OnCreateNew");
            Player.Run("click OpenScreen LANLauncher");
            INetworkController server = NetworkManager.Instance.NetworkController;
            Assert.True(server.IsServer);

            var output = new StringBuilder();
            ProcessStartInfo start = HostProcess("--data", Path.Combine(data, "client"));
            start.RedirectStandardInput = true;
            using var client = Process.Start(start);
            client.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
            client.ErrorDataReceived += (s, e) => { };
            client.BeginOutputReadLine();
            client.BeginErrorReadLine();
            try
            {
                client.StandardInput.WriteLine("click OpenScreen LANConfig");
                client.StandardInput.WriteLine("click OnConnect");
                client.StandardInput.Flush();

                // frames in real time: the client process and the sockets run on their own
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (server.Participants.Count < 2 && DateTime.UtcNow < deadline)
                {
                    Engine.Step();
                    System.Threading.Thread.Sleep(5);
                }
                Assert.Equal(new[] { "P1", "P2" }, server.Participants.Select(p => p.PlayerId));
                Assert.Equal(" connected [127.0.0.1]", Hint);

                System.Threading.Thread.Sleep(500);
                client.StandardInput.WriteLine("wait 10");
                client.StandardInput.WriteLine("show");
                client.StandardInput.WriteLine("quit");
                client.StandardInput.Flush();
                Assert.True(client.WaitForExit(30000));
                client.WaitForExit();
                string shown;
                lock (output) { shown = output.ToString(); }
                Assert.Contains("screen: LANLauncher", shown);
                Assert.Contains("text ScreenManager/Hint: \" connected [127.0.0.1]\"", shown);
            }
            finally
            {
                if (!client.HasExited)
                {
                    client.Kill();
                }
                server.Disconnect();
            }
        }

        /// <summary>
        /// Watch Ad with no network (the stand-in's reachability): UnityAdManager opens StandbyAd,
        /// whose countdown ends by showing Back. The settings reload the product first: one ad
        /// manager stays.
        /// </summary>
        [Fact]
        public void WatchAdWithoutNetworkCountsDownOnStandbyAdThenBackReturns()
        {
            Launch();
            Player.Run("click OpenScreen Settings");
            Player.Run("toggle checkboxAllowAnonymousUsageStats off");
            Player.Run("toggle checkboxAllowAnonymousUsageStats on");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UnityAdManager>());
            Player.Run("click OpenScreen RefillPlays");

            Player.Run("click OnWatchAd");

            var standby = Assert.IsType<StandbyAdScreen>(Player.CurrentScreen());
            Assert.StartsWith("Please wait ", standby.textNotice.text);
            Assert.False(standby.backButton.activeSelf);
            Player.Run("wait 6s");
            Assert.True(standby.backButton.activeSelf);
            Assert.False(standby.textNotice.gameObject.activeSelf);
            Player.Run("click backButton");
            Assert.IsType<RefillPlaysScreen>(Player.CurrentScreen());
        }
    }
}

using System.Diagnostics;
using System.IO;
using BRIREVAN.Screens;
using BRIREVAN.UI;
using Host;
using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The program started as host/ starts it: the first scene and the Start screen, and the
    /// program's own command-line flags, read from the command line of a host process.
    /// </summary>
    [Collection("Player")]
    public class StartTests : PlayerTest
    {
        [Fact]
        public void StartedProgramOpensTheStartScreenInTheStartScene()
        {
            Launch();

            Assert.IsType<StartScreen>(Player.CurrentScreen());
            Assert.Equal(ScreenState.Active, Player.CurrentScreen().State);
            Assert.Equal(ScreenId.Start, MenuManager.Instance.CurrentScene.ScreenId);
            Assert.True(File.Exists(Path.Combine(data, "Version.txt")));
        }

        /// <summary>Runs the host in a process of its own with these arguments and a script that quits; returns its log.</summary>
        private string Host(params string[] args)
        {
            Directory.CreateDirectory(data);
            string script = Path.Combine(data, "quit.txt");
            File.WriteAllText(script, "quit\n");
            ProcessStartInfo start = HostProcess(args);
            start.ArgumentList.Add("--script");
            start.ArgumentList.Add(script);
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                string log = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return log;
            }
        }

        [Fact]
        public void SettingsFolderFlagTakesAnExistingFolderOnlyAndVerboseLogsDebugLines()
        {
            string folder = Path.Combine(data, "settings");
            Directory.CreateDirectory(folder);

            string log = Host("--data", Path.Combine(data, "a"), "--settings-folder", folder);
            Assert.True(File.Exists(Path.Combine(folder, "Version.txt")));
            Assert.False(File.Exists(Path.Combine(data, "a", "Version.txt")));
            Assert.DoesNotContain("Processed desktop CLI args", log);

            log = Host("--data", Path.Combine(data, "b"), "--settings-folder", Path.Combine(data, "none"), "--verbose");
            Assert.Contains("requested settings folder " + Path.Combine(data, "none") + " does not exist", log);
            Assert.True(File.Exists(Path.Combine(data, "b", "Version.txt")));
            Assert.Contains("Processed desktop CLI args", log);
        }
    }
}

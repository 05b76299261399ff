using System.Collections.Generic;
using System.IO;
using BRIREVAN.Events;
using Xunit;

namespace BRIREVAN.Tests
{
    [Collection("Player")]
    public class CoreTests : PlayerTest
    {
        private class PingEvent : Event
        {
        }

        [Fact]
        public void RaisedEventReachesItsListenersAndNotRemovedOnes()
        {
            var heard = new List<string>();
            EventManager.EventDelegate<PingEvent> first = null;
            EventManager.EventDelegate<PingEvent> second = e => heard.Add("second");
            EventManager.EventDelegate<PingEvent> removed = e => heard.Add("removed");
            // The first listener removes the second while the event is being delivered.
            first = e => { heard.Add("first"); EventManager.Instance.RemoveListener(second); };
            EventManager.Instance.AddListener(first);
            EventManager.Instance.AddListener(second);
            EventManager.Instance.AddListener(removed);
            EventManager.Instance.RemoveListener(removed);

            EventManager.Instance.Raise(new PingEvent());
            EventManager.Instance.Raise(new PingEvent());
            EventManager.Instance.RemoveListener(first);

            Assert.Equal(new[] { "first", "first" }, heard);
        }

        [Fact]
        public void SavedSettingIsOnDiskForTheNextStartAndUnsavedOneIsNot()
        {
            Settings.DataPath = data;
            Settings.SetString("Saved", "yes");
            Settings.Save();
            Settings.SetString("Unsaved", "no");

            Assert.Equal("yes", File.ReadAllText(Settings.FilenameFromKey("Saved")));
            Assert.False(File.Exists(Settings.FilenameFromKey("Unsaved")));
            Settings.Remove("Unsaved");
        }
    }
}

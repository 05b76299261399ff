using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN;

namespace BRIREVAN.Cloud.Local
{
    // CloudManager implementation for Local devices
    public class CloudManager : BRIREVAN.Cloud.CloudManager
    {
        // Constructors

        public CloudManager() : base()
        {
        }

        // APPLICATION FLOW

        // Initializes the MonoBehaviour properties
        public override void Initialize()
        {
            // Adds only a log line before the base setup. Idle tracking and per-key queuing come
            // from the base class.
            Log.Debug($"Local.CloudManager.Initialize() this={this}");
            base.Initialize();
        }

        // SERVER MESSAGE COMMUNICATION

        protected override void SendMessage(CloudEvent e) {
            Log.Debug($"Local.CloudManager.SendMessage({e}) NOT IMPLEMENTED");
        }

        // Asks for latest string represenation of the data key from the server (returns "" if there is no key data on the server)
        public override void RequestKey(string key) {
            // Reached from the base RequestKey(CloudKey) with the enum name, only when the manager
            // is not disabled.
            Log.Debug($"Local.CloudManager.RequestKey(key: {key}) NOT IMPLEMENTED");
        }
    }
}

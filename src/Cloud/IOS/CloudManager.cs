/*
 * Links the shared cloud outbox to iCloud through iCloudManager. Outgoing CloudEvents are
 * serialized to JSON, compressed and stored under their CloudKey name. Incoming key data goes the
 * reverse way: it is decompressed, deserialized and raised as an event. Initialize moves the
 * iCloudManager instance under this object and starts the base HandleOutbox coroutine, which calls
 * SendMessage for one event at a time. Stores and requests are skipped when no iCloudManager
 * instance exists or Disabled is set, and failures are logged rather than thrown.
 */
using System;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN;
using BRIREVAN.Serializers;

namespace BRIREVAN.Cloud.IOS
{
    // CloudManager implementation for iOS devices, sends & receives message data from others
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
            Log.Debug($"IOS.CloudManager.Initialize() this={this}");
            base.Initialize();
            // Parenting puts the iCloudManager object in this manager's hierarchy, so destroying
            // this object also destroys it.
            iCloudManager.Instance.transform.SetParent(transform);
            // The base Initialize does not start HandleOutbox, so queued messages are only sent
            // because of this call.
            StartCoroutine(HandleOutbox());
        }

        // EVENT SUBSCRIPTION

        public override void SubscribeEvents()
        {
            Log.Debug($"IOS.CloudManager.SubscribeEvents()");
            base.SubscribeEvents();
            // These are static events, so both handlers must be removed in UnsubscribeEvents, or a
            // destroyed manager would keep receiving callbacks.
            iCloudManager.OnCloudInitAction += OnCloudInitAction;
            iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"IOS.CloudManager.UnsubscribeEvents()");
            base.UnsubscribeEvents();
            iCloudManager.OnCloudInitAction -= OnCloudInitAction;
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
        }

        // SERVER MESSAGE COMMUNICATION

        protected override void SendMessage(CloudEvent e) {
            Log.Debug($"IOS.CloudManager.SendMessage(e: {e}) this {this}");
            try
            {
                // The whole event is serialized and then compressed into a string; an empty
                // compressed result counts as failure and nothing is stored.
                string json = JsonSerializer.Serialize<CloudEvent>(e);
                string message = Zip.CompressString(json);
                if (!string.IsNullOrEmpty(message)) {
                    Log.Debug($"IOS.CloudManager.SendMessage() message, json.Length {json.Length}, message.Length {message.Length}");
                    // The CloudKey enum name is the storage key, which is the same name
                    // OnCloudDataReceivedAction later checks with Enum.Parse.
                    SetString(e.CloudKey.ToString(), message);
                } else {
                    Log.Error($"IOS.CloudManager.SendMessage(e: {json}) failed to compress string {e}");
                }
            }   catch (Exception ex) {
                // DequeueOutbox has already removed the event, so an event that fails here is
                // logged and not retried.
                Log.Error($"IOS.CloudManager.SendMessage(e: {e}) failed with {ex.ToString()}");
            }
        }

        // Stores the data string for the key in iCloud when available and not disabled
        protected virtual void SetString(string key, string data)
        {
            Log.Debug($"IOS.CloudManager.SetString(key: {key}, data: ...)");
            // Both conditions are checked on every write, so data sent while Disabled is dropped,
            // not deferred.
            if (iCloudManager.HasInstance && (!Disabled))
            {
                iCloudManager.Instance.setString(key, data);
            }
        }

        // Stores the data bytes for the key in iCloud when available and not disabled
        protected virtual void SetData(string key, byte[] data)
        {
            Log.Debug($"IOS.CloudManager.SetData(key: {key}, data: ...)");
            if (iCloudManager.HasInstance && (!Disabled))
            {
                iCloudManager.Instance.setData(key, data);
            }
        }

        // Asks for latest string represenation of the data key from the server (returns "" if there is no key data on the server)
        public override void RequestKey(string key) {
            Log.Debug($"IOS.CloudManager.RequestKey(key: {key})");
            if (iCloudManager.HasInstance && (!Disabled))
            {
                // Nothing is returned here; any data for the key comes back through the
                // OnCloudDataReceivedAction handler subscribed above.
                iCloudManager.Instance.requestDataForKey(key);
            }
        }

        // ENCODING / DECODING

        // Decompresses a message and parses its json into a CloudEvent, then raises it
        private void ReceiveMessage(string message)
        {
            Log.Debug($"IOS.CloudManager.ReceiveMessage(...) this {this})");
            try {
                // Reverses SendMessage: first decompress, then deserialize, then raise the
                // CloudEvent to listeners of its type.
                string json = Zip.DecompressString(message);
                if (!string.IsNullOrEmpty(json))
                {
                    Log.Debug($"IOS.CloudManager.ReceiveMessage() decoded message, json.Length {json.Length}");
                    CloudEvent e = JsonSerializer.Deserialize<CloudEvent>(json);
                    Events.Raise(e);
                }
                else
                {
                    Log.Error($"IOS.CloudManager.ReceiveMessage() failed to decompress message {message}");
                }
            }
            catch (Exception e)
            {
                Log.Error($"IOS.CloudManager.ReceiveMessage() failed with {e.ToString()}");
            }
        }

        // EVENT HANDLERS

        // iCloud initialization result handler, logs success or failure
        protected virtual void OnCloudInitAction(ISN_Result result)
        {
            // A null result is logged as an error and an unsuccessful one only as a warning;
            // neither changes Disabled or IsIdle.
            if (result != null)
            {
                Log.Debug($"IOS.CloudManager.OnCloudInitAction(result: {result})");
                if (result.IsSucceeded)
                {
                    Log.Debug($"IOS.CloudManager.OnCloudInitAction(result: {result}) success");
                }
                else
                {
                    if (result.Error != null)
                    {
                        Log.Warning($"IOS.CloudManager.OnCloudInitAction(result: {result}) failed. result.Error.Code={result.Error.Code}, result.Error.Description={result.Error.Description}");
                    }
                    else
                    {
                        Log.Warning($"IOS.CloudManager.OnCloudInitAction(result: {result}) failed. No error result returned");
                    }
                }
            }
            else
            {
                Log.Error($"IOS.CloudManager.OnCloudInitAction() ISN_Result reference is null. Init failed.");
            }
        }

        private void OnCloudDataReceivedAction(iCloudData data)
        {
            Log.Debug($"IOS.CloudManager.OnCloudDataReceivedAction(data: ...)");
            // Empty data is logged and ignored, without touching the key.
            if (data.IsEmpty)
            {
                Log.Warning($"IOS.CloudManager.OnCloudDataReceivedAction() data is empty");
            }
            else
            {
                try
                {
                    // Enum.Parse throws for a key that is not a CloudKey name, which skips
                    // ReceiveMessage and falls into the catch below; the parsed value itself is
                    // discarded.
                    Log.Verbose($"IOS.CloudManager.OnCloudDataReceivedAction() data.key={data.key}");

                    // validate the key is a CloudKey
                    Enum.Parse(typeof(CloudKey), data.key);

                    // parse value as json to message
                    ReceiveMessage(data.stringValue);
                }
                catch (Exception e)
                {
                    // ReceiveMessage catches its own errors, so this catch mostly sees key parsing
                    // failures.
                    Log.Error($"IOS.CloudManager.OnCloudDataReceivedAction() failed to parse data.key {data.key} with {e.ToString()}");
                }
            }
        }
    }
}

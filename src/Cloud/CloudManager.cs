using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Serializers;

namespace BRIREVAN.Cloud
{
    // CloudManager is an abstract class communication access to changes across devices
    public abstract class CloudManager : BRIREVAN.Events.EventHandler
    {
        // singleton reference
        private static CloudManager instance;

        // this manager outbox contains CloudEvents to be sent
        protected List<CloudEvent> outbox = new List<CloudEvent>();

        // SEND / RECEIVE

        // Implemented by subclasses to handle data transformation and sending to server
        protected abstract void SendMessage(CloudEvent e);

        // Asks for latest string represenation of the data key from the server (returns "" if there is no key data on the server)
        public abstract void RequestKey(string key);

        protected CloudManager()
        {

        }

        /// <summary>
        /// True only while the board is Ready, or after the game controller is destroyed. This is
        /// narrower than CheckpointManager's idle states.
        /// </summary>
        public bool IsIdle { get; set; }

        public bool Disabled { get; set; }

        // The singleton instance
        public static CloudManager Instance
        {
            get
            {
                // Disabled is reset to false only when the instance is first found, not on later
                // reads.
                if (!instance)
                {
                    Log.Debug($"CloudManager.Instance.get looking for CloudManager");
                    instance = FindObjectOfType(typeof(CloudManager)) as CloudManager;
                    instance.Disabled = false;
                }
                return instance;
            }
        }

        public List<CloudEvent> Outbox
        {
            get { return outbox; }
        }

        // Initialize the MonoBehaviour properties
        public virtual void Initialize()
        {
            Log.Debug($"CloudManager.Initialize() this={this}");
            IsIdle = true;
        }

        // APPLICATION FLOW

        // Called when the MonoBehaviour is enabled
        protected override void OnEnable()
        {
            Log.Debug($"CloudManager.OnEnable() this={this}");
            base.OnEnable();
            Initialize();
        }

        protected virtual void OnDestroy()
        {
            Log.Debug($"CloudManager.OnDestroy() this={this}");
        }

        // EVENT SUBSCRIPTION

        public override void SubscribeEvents()
        {
            Log.Debug($"CloudManager.SubscribeEvents()");
            Events.AddListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            Events.AddListener<BoardStateEvent>(OnBoardState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"CloudManager.UnsubscribeEvents()");
            Events.RemoveListener<GameControllerDestroyEvent>(OnGameControllerDestroy);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
        }

        // BOARD STATES

        // BoardStateEvent, handle board state change
        protected virtual void OnBoardState(BoardStateEvent e)
        {
            switch (e.State)
            {
                case BoardState.Ready:
                    IsIdle = true;
                    break;
                default:
                    IsIdle = false;
                    break;
            }
        }

        // GameControllerDestroyEvent, marks the manager idle
        public void OnGameControllerDestroy(GameControllerDestroyEvent e)
        {
            Log.Debug($"CloudManager.OnGameControllerDestroy({e})");
            IsIdle = true;
        }

        // OUTBOX HANDLING

        protected virtual IEnumerator HandleOutbox()
        {
            while (true)
            {
                // Each pass sends at most one event, with 0.5 s before the idle check and 0.5 s
                // after. Queued events go out about one per second, so three keys queued while
                // idle take about 3 s.
                if ((outbox != null) && (outbox.Count > 0))
                {
                    yield return WaitFor.Seconds(0.5f);
                    if (IsIdle)
                    {
                        DequeueOutbox();
                    }
                    else
                    {
                        Log.Verbose($"CloudManager.HandleOutbox() skipping DequeueOutbox, IsIdle==false");
                    }
                }
                // polling delay
                yield return WaitFor.Seconds(0.5f);
            }
        }

        //Queue that manages the order in which the events sent and then after ~1second they are sent one-by-one
        protected virtual void DequeueOutbox()
        {
            Log.Debug($"CloudManager.DequeueOutbox()");
            if ((outbox != null) && (outbox.Count > 0))
            {
                CloudEvent e = outbox[0];
                // The event leaves the outbox before SendMessage runs, so nothing here sends it
                // again if that call fails.
                outbox.RemoveAt(0);
                SendMessage(e);
            }
        }

        public virtual void QueueMessage(CloudEvent e)
        {
            Log.Debug($"CloudManager.QueueMessage({e})");

            // throttle by removing older CloudEvents with the same CloudKey in outbox if any found
            if (outbox.Count > 0)
            {
                // Keeps only the newest event per CloudKey, and the new one goes to the end.
                // Example: [A:k1, B:k2] plus C:k1 becomes [B:k2, C:k1].
                List<CloudEvent> removals = outbox.Where(ev => ev.CloudKey == e.CloudKey).ToList();
                foreach (CloudEvent removal in removals)
                {
                    outbox.Remove(removal);
                }
            }
            outbox.Add(e);
        }

        // CLOUD KEY ACTIONS

        // Asks for latest string represenation of the data key from the server (returns "" if there is no key data on the server)
        public virtual void RequestKey(CloudKey cloudKey)
        {
            // While disabled the request is dropped and no data comes back.
            if (!Disabled) {
                RequestKey (cloudKey.ToString ());
            }
        }
    }
}

using UnityEngine;
using BRIREVAN.Events;
using FullSerializer;

namespace BRIREVAN.Cloud
{
    // A CloudEvent is an Event class; it identifies a event applying in a the cloud service

    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class CloudEvent : BRIREVAN.Events.Event
    {
        /// <summary>
        /// A new event has CloudKey.None until the sender sets the key. The key name becomes the
        /// store key when sent.
        /// </summary>
        public CloudEvent()
        {
            CloudKey = CloudKey.None;
        }

        public CloudKey CloudKey { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, CloudKey {1}", base.ToString(), CloudKey);
        }
    }
}

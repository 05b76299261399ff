/*
 * Carries no fields of its own, so listeners get only what the base CommandEvent holds, and
 * ToString returns just the base text.
 */
using System;
using UnityEngine;
using BRIREVAN.Commands;
using BRIREVAN.Events;

namespace BRIREVAN.Events {
    /**
     * <summary>Sent when cycling through board hints.</summary>
     */
    public class BoardGuideCommandEvent : CommandEvent {

        public BoardGuideCommandEvent() { }

        #region Object
        public override string ToString() {
            return string.Format("{0}"
                , base.ToString()
                );
        }
        #endregion
    }
}

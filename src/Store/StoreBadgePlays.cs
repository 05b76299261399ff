using UnityEngine.UI;

using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Events.Store;

namespace BRIREVAN.Store
{
    /// <summary>
    /// Store badge plays.
    /// 
    /// This component listens for store item balance changes and holds the Text component used for the badge.  
    /// </summary>
    public class StoreBadgePlays : EventHandler
    {
        #region properties
        /// <summary>
        /// Gets or sets the badged text property. 
        /// </summary>
        public Text text;
        #endregion
        #region constructors
        #endregion
        #region event subscription
        /// <summary>
        /// <see cref="BehaviourBase.OnEnable"/> must be called if not null. 
        /// </summary>
        protected override void OnEnable()
        {
            // The base call is what triggers subscription; skipping it would leave the badge
            // without listeners.
            Log.Debug($"StoreBadgePlays.OnEnable() this={this}");

            base.OnEnable();
        }

        /// <summary>
        /// Subscribes events handlers for events raised by the behavior. 
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug($"StoreBadgePlays.SubscribeEvents()");

            Events.AddListener<StoreItemBalanceEvent>(OnStoreItemBalance);
        }

        /// <summary>
        /// Unsubscribes events handlers for events raised by the behavior. 
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"StoreBadgePlays.UnsubscribeEvents()");

            // Must remove exactly the handler added in SubscribeEvents so a disabled badge
            // receives no more balance events.
            Events.RemoveListener<StoreItemBalanceEvent>(OnStoreItemBalance);
        }
        #endregion
        #region event processing
        /// <summary>
        /// Called when a store item balance changes. 
        /// </summary>
        /// <param name="e">E.</param>
        private void OnStoreItemBalance(StoreItemBalanceEvent e)
        {
        }
        #endregion
    }
}

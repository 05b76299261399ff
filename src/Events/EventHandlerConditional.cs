using System;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Products;
using UnityEngine;

namespace BRIREVAN.Events
{
    /// <summary>
    /// Event handler that is only enabled on certain platforms or products.
    /// </summary>
    public abstract class EventHandlerConditional : EventHandler
    {
        /// <summary>
        /// Products to exclude.
        /// </summary>
        [BitMask(typeof(ProductCode))]
        public ProductCode productsExcluded;

        /// <summary>
        /// Platforms to exclude e.g. PlatformFlags.Standalone;
        /// </summary>
        [BitMask(typeof(PlatformFlags))]
        public PlatformFlags platformsExcluded;

        /// <summary>
        /// Awakes this EventHandlerConditional
        /// </summary>
        protected virtual void Awake()
        {
            // Enabling depends on serialized masks; the enabled setting from the scene is
            // overwritten here.
            Log.Debug(string.Format("EventHandlerConditional.Awake()"));
            bool excluded = false;
            // Flags are checked against the exclusion mask itself, not against the running
            // platform, so marking Standalone or StandaloneWin turns the handler off on every
            // platform.
            excluded |= platformsExcluded.HasFlag(PlatformFlags.Standalone);
            excluded |= platformsExcluded.HasFlag(PlatformFlags.StandaloneWin);

            if (excluded)
            {
                Log.Debug(string.Format("EventHandlerConditional.Awake() setting enabled based on platform, excluded={0}", excluded));
                // Setting enabled to false here stops OnEnable from subscribing, or triggers
                // OnDisable if it has already run.
                enabled = !excluded;
            }
            else
            {
                // The product check only runs when no platform exclusion applies. HasFlag with a
                // zero product code is always true.
                excluded = productsExcluded.HasFlag(BRIREVAN.Products.Product.ProductCode);
                Log.Debug(string.Format("EventHandlerConditional.Awake() setting enabled based on product, excluded={0}", excluded));
                enabled = !excluded;
            }
        }
    }
}

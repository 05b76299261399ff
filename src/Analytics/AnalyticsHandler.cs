/*
 * Base for analytics event handlers, giving each one the shared AnalyticsManager instance through
 * its Analytics property.
 */
using System;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Analytics
{
    abstract public class AnalyticsHandler : BRIREVAN.Events.EventHandler
    {
        protected AnalyticsHandler()
        {
        }

        public AnalyticsManager Analytics
        {
            get
            {
                return AnalyticsManager.Instance;
            }
        }
    }
}

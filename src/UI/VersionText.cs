/*
 * Fills a text element with the product version and its build flags each time the object is
 * enabled.
 */
using System;
using UnityEngine;

using BRIREVAN.Events;
using Events = BRIREVAN.Events;

namespace BRIREVAN.UI {
    public class VersionText : BaseText {

        public VersionText() :
            base() {
        }

        protected override void OnEnable() {
            Log.Debug(string.Format("VersionText.OnEnable() ID={0}", GetInstanceID()));
            base.OnEnable();
            // The text is "Version", then the version string, then BuildFlags, separated by
            // spaces.
            Text.text = String.Format("Version {0} {1}", Products.Product.Instance.Version.ToString(), Products.Product.Instance.Version.BuildFlags);
        }
    }
}

/*
 * Compares the version stored in settings with the running product's version. The constructor
 * reads both, falling back to a default Version when no version string is stored. Migrate calls
 * Save on the product version only when the two version values differ.
 */
using BRIREVAN.Products;
using UnityEngine;

namespace BRIREVAN.Products
{
	public class Migration : IMigration {

        #region constructors
        public Migration()
        {
            Log.Debug (string.Format ("Migration() Settings.DataPath={0}", Settings.DataPath));
			var stringVersion = Settings.GetString(SettingsKey.Version);
			if (!string.IsNullOrEmpty(stringVersion))
			{
				From = new Version(stringVersion);
            }
			else
			{
                From = new Version();
            }
            To = Product.Instance.Version;
        }
        #endregion

        #region properties

        public Version From { get; set; }
        public Version To { get; set; }

        #endregion

        #region public API

        public virtual void Migrate()
        {
            Log.Debug (string.Format ("Migration.Migrate() this={0}", this));
            // Equal version values mean there is nothing to do. A first run with no stored string
            // compares a default Version against the product's version.
            if (From.version != To.version)
            {
                Debug.Log(string.Format("Migration.Migrate() calling To.Save() from this={0}", this));
                To.Save();
            }
        }

        #endregion

        #region overrides

        public override string ToString()
        {
            return string.Format("{0}, From {1}, To {2}", base.ToString(), From, To);
        }

        #endregion
    }
}

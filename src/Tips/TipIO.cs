/*
 * Reads tip definitions from a product-specific JSON text resource and serves them either from a
 * static cache or as fresh filtered lists. Tip(id) fills the cache on first use by calling Load
 * with no filters, then searches it; Reset drops the cache so the next lookup reloads. Load
 * deserializes, filters by kind and then group, fills missing ids and localizes, in that order,
 * because the localization key is built from each Id.
 */
using System.Collections.Generic;
using System.Linq; // enables lamba expressions

namespace BRIREVAN.Tips
{
    /// <summary>
    /// Manages reading of game <see cref="Tip">tips</see> from the product's resources.
    /// </summary>
    public static class TipIO
    {
        public static void Reset()
        {
            // Clearing before nulling empties the cached list itself; the next Tip call reloads
            // from the resource.
            if (tips != null)
            {
                tips.Clear();
                tips = null;
            }
        }

        private static List<Tip> tips = null;

        public static Tip Tip(string id)
        {
            Log.Debug(string.Format("TipIO.Tip(id: {0})", id));

            if (tips == null)
            {
                // Lazy load of every tip, with no kind or group filter.
                tips = Load();
            }
            if (tips != null)
            {
                // Returns the first tip with a matching Id, so with duplicate ids only the
                // earliest in file order is found; a miss logs an error and returns null.
                Tip tip = tips.Find(t => t.Id == id);
                if (tip != null)
                {
                    return tip;
                }

                Log.Error(string.Format("TipIO.Tip(id: {0}) tip id not found", id));
            }
            else
            {
                Log.Error(string.Format("TipIO.Tip(id: {0}) unable to load tips", id));
            }

            return null;
        }

        public static List<Tip> Load(TipKind kind = TipKind.None, string groupId = null)
        {
            Log.Debug(string.Format("TipIO.Load(kind: {0})", kind));

            List<Tip> tips = null;

            // The resource path comes from the product code, for example product Braletix reads
            // "Braletix/tips".
            string resource = string.Format("{0}/tips", Products.Product.ProductCode);
            Log.Debug(string.Format("TipIO.Load() resource {0}", resource));
            UnityEngine.TextAsset textAsset = (UnityEngine.TextAsset)UnityEngine.Resources.Load(resource, typeof(UnityEngine.TextAsset));
            if (textAsset != null)
            {
                try
                {
                    tips = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Tip>>(textAsset.text);
                }
                catch (System.Exception e)
                {
                    Log.Error(string.Format("TipIO.Load() failed: {0}", e.Message));
                }
            }

            // A missing resource or a parse failure leaves an empty list, so Load never returns
            // null.
            if (tips == null)
            {
                tips = new List<Tip>();
            }

            if (kind != TipKind.None)
            {
                tips = tips.Where(t => t.Kind == kind).ToList();
            }
            if (!string.IsNullOrEmpty(groupId))
            {
                tips = tips.Where(t => t.GroupId == groupId).ToList();            
            }

            // Ids are filled after filtering, so the index is the position in the filtered list;
            // for example, the third remaining tip with no Id gets 2.
            for (var i = 0; i < tips.Count; i++)
            {
                if (string.IsNullOrEmpty(tips[i].Id))
                {
                    Log.Error(string.Format("TipIO.Load(kind: {0}) automatically generating missing Tip.Id for tip {1}", kind, tips[i]));
                    tips[i].Id = i.ToString();
                }
            }

            // Runs after ids are filled, because each lookup key is tip. followed by the Id.
            Localize(tips);

            return tips;
        }

        /// <summary>
        /// Overwrites each tip's Text in place; the current Text is passed as the fallback for a
        /// key with no translation.
        /// </summary>
        public static void Localize(List<Tip> _tips)
        {
            Log.Debug(string.Format("TipIO.Localize(...)"));

            foreach(var tip in _tips)
            {
                tip.Text = Localization.LocalizedTextIO.Text(string.Format("tip.{0}", tip.Id), tip.Text).Text;  // tip.Text omits warning
            }
        }
    }
}

/*
 * Abstract base for platform share managers that keeps the owning GameObject for its subclasses.
 */
using UnityEngine;

namespace BRIREVAN.SocialPlatforms
{
    public abstract class ShareManager : IShareManager
    {
        protected GameObject gameObject;

        // Methods
        public abstract void Share(string filename, string text, string url = "");
    }
}

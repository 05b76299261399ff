/*
 * iOS share manager. The constructor creates a child GameObject carrying a Diffusion component and
 * sets which share targets that component hides. Share forwards the text, link and file to the
 * component, or logs an error if it is absent.
 */
using System;
using UnityEngine;

namespace BRIREVAN.SocialPlatforms.IOS
{
    public class ShareManager : BRIREVAN.SocialPlatforms.ShareManager
    {

        // Constructors
        public ShareManager(GameObject gameObject)
        {
            Log.Debug(String.Format("IOS.ShareManager(gameObject: {0})", gameObject));
            this.gameObject = gameObject;

            // The Diffusion component lives on its own child object parented under the owning
            // gameObject, so it follows that object's transform and is destroyed along with it.
            var diffusionGO = new GameObject("Diffusion");
            diffusionGO.transform.parent = this.gameObject.transform;
            Diffusion = diffusionGO.AddComponent<Diffusion>();
            // The hidden targets come from a combined flag value cast to DiffusionPlatform, then
            // stored back as an int because platformsToHide is an int field.
            DiffusionPlatform platforms = (DiffusionPlatform)13768;
            Diffusion.platformsToHide = (int)platforms;
        }

        // Properties
        public Diffusion Diffusion { get; set; }

        // Methods
        public override void Share(string filename, string text, string url = "")
        {
            Log.Debug(String.Format("IOS.ShareManager.Share(filename: {0}, text: {1}, url: {2})", filename, text, url));
            // Diffusion is a public settable property, so it can be cleared or replaced after
            // construction; a null value only logs an error and nothing is shared.
            if (Diffusion != null)
            {
                // Send the text and a link
                Diffusion.Share(text, url, filename);
            }
            else
            {
                Log.Error(String.Format("IOS.ShareManager.Share() unable to find Diffusion asset on the gameObject"));
            }
        }
    }
}

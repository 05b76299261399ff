using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using BRIREVAN.Extensions;
using BRIREVAN.Products;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// Sprite renderer theme. 
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class SpriteRendererTheme : BehaviourBase, ITheme
    {
        #region instance variables
        /// <summary>
        /// Gets the sprite assigned to the behavior. 
        /// </summary>
        private SpriteRenderer sprite;

        /// <summary>
        /// Assigns the list of attributes to exclude when merging theme attributes onto the sprite renderer. 
        /// </summary>
        [BitMask(typeof(ImageAttributes))]
        public ImageAttributes attributesExcluded;
        #endregion
        #region constructors
        /// <summary>
        /// Awake this instance.
        /// 
        /// Assigns the SpriteRenderer to a local variable. 
        /// </summary>
        protected virtual void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Raises the enable event.
        /// 
        /// Merges the behavior attributes onto the SpriteRenderer. 
        /// </summary>
        protected virtual void OnEnable()
        {
            // Awake can leave sprite null; Apply then does nothing, so this only logs the problem.
            if (sprite == null)
            {
                Log.Warning($"SpriteRendererTheme.Apply() sprite is null for name={name}");
            }

            Apply();
        }

        /// <summary>
        /// Merges the behavior attributes onto the SpriteRenderer. 
        /// </summary>
        public virtual void Apply()
        {
            if (sprite != null)
            {
                // The theme may be absent, for example while running in the editor under
                // ExecuteInEditMode.
                if (Product.Instance != null && Product.Instance.Theme != null)
                {
                    // Only objects whose names begin with TileCursor or TileMarker, ignoring case,
                    // are themed; both use the default image.
                    if (Regex.IsMatch(name, "^TileCursor", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageDefault);
                    }
                    else if (Regex.IsMatch(name, "^TileMarker", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageDefault);
                    }
                    else
                    {
                        Log.Error($"SpriteRendererTheme.Apply() gameObject={gameObject}, name={name} does not have an image entry");
                    }
                }
                else
                {
                    Log.Warning($"SpriteRendererTheme.Apply() Product.Instance.Theme is null for name={name}, this should only happen in IDE");
                }
            }
        }

        /// <summary>
        /// Assign theme attributes to the sprite renderer. 
        /// </summary>
        /// <param name="template"></param>
        private void AssignAttributes(Image template)
        {
            if (template == null)
            {
                Log.Warning($"SpriteRendererTheme.AssignAttributes() template is not assigned. Add the reference to the Theme prefab.");
                return;
            }

            // The sprite is replaced unless Image is excluded, before the name checks below, so
            // those checks see the new sprite.
            if (!attributesExcluded.HasFlag(ImageAttributes.Image))
            {
                if (sprite.sprite != template.sprite)
                {
                    sprite.sprite = template.sprite;
                }
            }

            Color originalColor = sprite.color;
            Color templateColor = template.color;

            if (sprite.sprite != null)
            {
                // special case for sprites containing -Cursor-
                if (Regex.IsMatch(sprite.sprite.name, "-Cursor", RegexOptions.IgnoreCase))
                {
                    templateColor = Product.Instance.Theme.colors.colorCursor; 
                }
                // special case for sprites containing -Selecor-
                else if (Regex.IsMatch(sprite.sprite.name, "-Selector", RegexOptions.IgnoreCase))
                {
                    templateColor = Product.Instance.Theme.colors.colorMarker;
                }
            }

            // Merge rules: Alpha excluded keeps the current alpha with template RGB; Color
            // excluded keeps current RGB with template alpha; neither takes the full template
            // color; both leave the color unchanged.
            if (attributesExcluded.HasFlag(ImageAttributes.Alpha))
            {
                if (!attributesExcluded.HasFlag(ImageAttributes.Color))
                {
                    originalColor = new Color(templateColor.r, templateColor.g, templateColor.b, sprite.color.a);
                }
            }
            else
            {
                if (attributesExcluded.HasFlag(ImageAttributes.Color))
                {
                    if (!attributesExcluded.HasFlag(ImageAttributes.Alpha))
                    {
                        originalColor = new Color(sprite.color.r, sprite.color.g, sprite.color.b, templateColor.a);
                    }
                }
                else
                {
                    originalColor = new Color(templateColor.r, templateColor.g, templateColor.b, templateColor.a);
                }
            }

            // Assigns the color only on change to avoid needless writes to the renderer.
            if (originalColor != sprite.color)
            {
                sprite.color = originalColor;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="BRIREVAN.Themes.SpriteRendererTheme"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="BRIREVAN.Themes.SpriteRendererTheme"/>.</returns>
        public override string ToString()
        {
            return string.Format("{0}", base.ToString());
        }
        #endregion
    }
}

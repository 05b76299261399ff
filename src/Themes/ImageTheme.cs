/*
 * Styles an Image from a template Image in the current theme, with the template chosen by the
 * GameObject's name. Awake caches the Image and OnEnable calls Apply. Apply tests the name against
 * an ordered chain of case-insensitive patterns, and the first match picks the template.
 * AssignAttributes then copies the template's sprite and builds a color. That color starts from
 * the template's color, can be replaced by a theme color chosen from the sprite's name, and is
 * merged with the image's current color according to the excluded Color and Alpha flags. When the
 * linked selectable controller is not interactable, the theme's disabled color or alpha is used
 * instead.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.UI;
using BRIREVAN.Products;
using BRIREVAN.Extensions;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// Creates the theme for images.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Image))]
    public class ImageTheme : BehaviourBase, ITheme
    {
        /// <summary>
        /// Flags name the parts this component must leave alone: Image keeps the sprite, Color
        /// keeps the RGB channels and Alpha keeps the transparency.
        /// </summary>
        [BitMask(typeof(ImageAttributes))]
        public ImageAttributes attributesExcluded;
        /// <summary>
        /// Optional. When it is set and not interactable, AssignAttributes applies the theme's
        /// disabled color, or only its alpha.
        /// </summary>
        public SelectableController selectableController;
        
        Image image;

        #region Awake/Start
        protected virtual void Awake()
        {
            image = GetComponent<Image>();
        }

        /// <summary>
        /// The warning does not stop the call below, because Apply skips a null image.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (image == null)
            {
                Log.Warning("ImageTheme.Apply() image is null for name=" + name, gameObject);
            }
            Apply ();
        }
        #endregion
        #region Assignments
        public virtual void Apply()
        {
            if (selectableController != null)
            {
                Log.Verbose("ImageTheme.Apply() name=" + selectableController.gameObject.name, gameObject);
            }

            if (image != null)
            {
                // When the theme is missing, only a warning is logged and the image is left as it
                // is.
                if (Product.Instance != null && Product.Instance.Theme != null) // in IDE sometimes the Product.Theme is null
                {
                    // The branch order matters because several patterns overlap. "PanelBadgeScore"
                    // must be caught before "^Panel", "ButtonIconHighlight" before "^ButtonIcon",
                    // and "ButtonIcon" before "^Button". Otherwise each would fall into the
                    // broader branch.
                    if (Regex.IsMatch(name, @"^Menu", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageMenu);
                    } 
                    else if (Regex.IsMatch(name, @"^PanelBadge", RegexOptions.IgnoreCase))
                    {
                        // Falls back to the button template when the theme defines no dark panel.
                        if (Product.Instance.Theme.images.imagePanelDark != null)
                        {
                            AssignAttributes (Product.Instance.Theme.images.imagePanelDark);
                        }
                        else
                        {
                            AssignAttributes (Product.Instance.Theme.images.imageButton);
                        }
                    }
                    else if (Regex.IsMatch(name, @"^Panel|^Header", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imagePanel);
                    }
                    else if (Regex.IsMatch(name, @"^Cell|.*CellView.*", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageCell);
                    }
                    else if (Regex.IsMatch(name, @"^ButtonIconHighlight", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageButtonIconHighlight);
                    }
                    else if (Regex.IsMatch(name, @"^ButtonIcon|Checkmark", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageButtonIcon);
                    }
                    else if (Regex.IsMatch(name, @"^UIBadge", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageUIBadge);
                    }
                    else if (Regex.IsMatch(name, @"^Button|^Checkbox|^Slider|^Dropdown|^Badge", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageButton);
                    }
                    else if (Regex.IsMatch(name, @"^Background", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageBackground);
                    }
                    else if (Regex.IsMatch(name, @"^Image", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageDefault);
                    }
                    else if (Regex.IsMatch(name, @"^Knob", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes(Product.Instance.Theme.images.imageKnob);
                    }
                    else
                    {
                        Log.Error ("ImageTheme.Apply() gameObject=" + gameObject + ", name=" + name + " does not have an image entry", gameObject);
                    }
                }
                else
                {
                    Log.Warning ("ImageTheme.Apply() Product.Instance.Theme is null for name=" + name + ", this should only happen in IDE", gameObject);
                }
            }
        }

        void AssignAttributes(Image template)
        {
            // With no template, both the sprite and the color stay unchanged.
            if (template == null)
            {
                Log.Warning ("ImageTheme.AssignAttributes() template is not assigned. Add the reference to the Theme prefab.", gameObject);
                return;
            }

            // The sprite is set only when it differs, which avoids a redundant assignment.
            if (!attributesExcluded.HasFlag (ImageAttributes.Image) && image.sprite != template.sprite)
            {
                image.sprite = template.sprite;
            }

            Color color = image.color;
            Color themeColor = template.color;
            
            // The sprite checked here is the one the image ends up with, which may be the
            // template's sprite just copied. A matching token name replaces all four channels of
            // themeColor, alpha included.
            if (image.sprite != null)
            {
                Log.Verbose("ImageTheme.AssignAttributes() image.sprite.name=" + image.sprite.name, gameObject);

                if (Regex.IsMatch(image.sprite.name, @"TokensPlay", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorPlay;
                }
                else if (Regex.IsMatch(image.sprite.name, @"TokensGear|TokensSpeaker|TokensSpeechBubble|TokensReplay|TokensVideoCamera|TokensControls|TokensLevel|TokensGame|TokensNoAds|TokensRestorePurchases", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorOptions;
                }
                else if (Regex.IsMatch(image.sprite.name, @"TokensAchievements", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorAchievements;
                }
                else if (Regex.IsMatch(image.sprite.name, @"TokensLeaderboard", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorLeaderboards;
                }
                else if (Regex.IsMatch(image.sprite.name, @"TokensStar", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorGold;
                }
                else if (Regex.IsMatch(image.sprite.name, @"TokensExit", RegexOptions.IgnoreCase))
                {
                    themeColor = Product.Instance.Theme.colors.colorExit;
                }
            }

            // With Alpha excluded, the image keeps its alpha and takes its RGB from themeColor.
            // For example, image (1,1,1,0.5) and themeColor (0,0,1,1) give (0,0,1,0.5). If Color
            // is excluded too, the current color is kept unchanged.
            if (attributesExcluded.HasFlag(ImageAttributes.Alpha))
            {
                if (!attributesExcluded.HasFlag(ImageAttributes.Color)) 
                {
                    color = new Color (themeColor.r, themeColor.g, themeColor.b, image.color.a);
                }
                if (selectableController != null)
                {
                    Log.Warning("ImageTheme.AssignAttributes() selectable controller assigned to locked image alpha", gameObject);
                }
            }
            else if (attributesExcluded.HasFlag(ImageAttributes.Color))
            {
                if (!attributesExcluded.HasFlag(ImageAttributes.Alpha)) 
                {
                    // With only Color excluded, the image keeps its RGB and takes its alpha from
                    // the theme. A non-interactable controller switches that alpha to
                    // colorDisabled's. For example, image (1,0,0,1) with a disabled alpha of 0.4
                    // gives (1,0,0,0.4).
                    if (selectableController != null && !selectableController.Interactable)
                    {
                        Log.Verbose("ImageTheme.AssignAttributes() setting disabled alpha name=" + selectableController.gameObject.name, gameObject);
                        color = new Color (image.color.r, image.color.g, image.color.b, Product.Instance.Theme.colors.colorDisabled.a);
                    }
                    else
                    {
                        color = new Color (image.color.r, image.color.g, image.color.b, themeColor.a);
                    }
                }
                else if (selectableController != null)
                {
                    Log.Warning("ImageTheme.AssignAttributes() selectable controller assigned to locked image color", gameObject);
                }
            }
            else
            {
                // With neither flag excluded, the whole theme color is used. The disabled color
                // overrides any color chosen from the sprite name above.
                if (selectableController != null && !selectableController.Interactable)
                {
                    Log.Verbose("ImageTheme.AssignAttributes() setting disabled color name=" + selectableController.gameObject.name, gameObject);
                    themeColor = Product.Instance.Theme.colors.colorDisabled;
                }
                Log.Verbose("ImageTheme.AssignAttributes() assigning themeColor=" + themeColor + " to name=" + name + " with sprite="+image.sprite+" and template.color="+template.color, gameObject);
                color = new Color(themeColor.r, themeColor.g, themeColor.b, themeColor.a);
            }

            // The color is written back only when it changed, so repeated Apply calls leave an
            // already themed image untouched.
            if (color != image.color)
            {
                image.color = color;
            }
        }
        #endregion
        #region Formatting
        /// <summary>
        /// Adds nothing to the base class formatting.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}",base.ToString());
        }
        #endregion
    }
}

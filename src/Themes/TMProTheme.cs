using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Products;
using BRIREVAN.Extensions;
using BRIREVAN.UI;
using TMPro;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// TMProTheme allows you to take advantage of the Theme system to customize your games with TMPro.TextMeshPro. TMProThemes are attached to
    /// <a href="https://docs.unity3d.com/520/Documentation/Manual/class-TextMesh.html">TextMesh</a> game objects. A component
    /// derived from <a href="http://docs.unity3d.com/ScriptReference/MonoBehaviour.html">MonoBehaviour</a>.
    /// </summary>
    /// <remarks>
    /// If you get an error like 'TMPro.TextMeshPro' does not contain a definition for 'fontSize', try the following
    /// <list type="number">
    /// <item>Open Window > TextMesh Pro > Import TMP Essential Resources</item>
    /// <item><a href="https://forum.unity3d.com/threads/textmeshpro-error-hell.493141/#post-3670438">TextMeshPro. Error hell</a></item>
    /// <item>Restart Unity</item>
    /// </list>
    /// </remarks>
    public class TMProTheme : TextTheme
    {
        /// <summary>
        /// Cached component reference; not serialized so it is looked up again after a domain
        /// reload instead of holding a stale reference.
        /// </summary>
        [System.NonSerialized] private TMP_Text text;
        public SelectableController selectableController;

        /// <summary>
        /// Lazily resolves the sibling TMP_Text, retrying while it is null, so a missing component
        /// is looked up on every access.
        /// </summary>
        private TMP_Text Text
        {
            get
            {
                if (text == null)
                {
                    text = GetComponent<TMP_Text>();
                }

                return text;
            }
        }

        /// <summary>
        /// Called after applying the theme. Used to customize ITheme.Apply behaviour.
        /// </summary>
        protected override void AssignAttributes(Text template)
        {
            if (template == null)
            {
                Log.Warning($"TMProTheme.AssignAttributes() text template is not assigned. Add the reference to the Theme prefab.");
                return;
            }

            // TMP_Text fonts are never assigned here, unlike the base class; only size and colour
            // are themed.
            if(!attributesExcluded.HasFlag(TextAttributes.FontSize) && Text.fontSize != template.fontSize)
            {
                Text.fontSize = template.fontSize;
            }

            Color color = Text.color;
            Color templateColor = template.color;
            // Excluding Alpha wins over excluding Color: with both excluded the colour is left as
            // it is, and no disabled tint is applied in this branch.
            if (attributesExcluded.HasFlag(TextAttributes.Alpha))
            {
                // preserve the current Alpha value, but assign the Color value from the template
                if (!attributesExcluded.HasFlag(TextAttributes.Color))
                {
                    // Keeps the current alpha, so an alpha animated elsewhere is not overwritten
                    // by the theme.
                    color = new Color(template.color.r, template.color.g, template.color.b, Text.color.a);
                }

                if (selectableController != null)
                {
                    Log.Warning($"TMProTheme.AssignAttributes() selectable controller assigned to locked image alpha", gameObject);
                }
            }
            else if (attributesExcluded.HasFlag(TextAttributes.Color))
            {
                // preserve the current Color value, but assign the Alpha value from the template
                if (!attributesExcluded.HasFlag(TextAttributes.Alpha))
                {
                    // in development, selectables might be deactivated...
                    if (selectableController != null && !selectableController.Interactable)
                    {
                        // A non-interactable selectable takes its alpha from the disabled palette
                        // colour, e.g. 0.157, while keeping its current RGB.
                        color = new Color(Text.color.r, Text.color.g, Text.color.b, Product.Instance.Theme.colors.colorDisabled.a);
                    }
                    else
                    {
                        color = new Color(Text.color.r, Text.color.g, Text.color.b, template.color.a);
                    }
                }
            }
            else // all attributes included in the theme
            {
                // in development, selectables might be deactivated...
                if (selectableController != null && !selectableController.Interactable)
                {
                    // With nothing excluded, a non-interactable selectable gets the full disabled
                    // colour, RGB and alpha, instead of the template colour.
                    templateColor = Product.Instance.Theme.colors.colorDisabled;
                }
                color = new Color(templateColor.r, templateColor.g, templateColor.b, templateColor.a);
            }

            // Assigns only on change so the text mesh is not marked dirty on every Apply.
            if (color != Text.color)
            {
                Text.color = color;
            }
        }
    }
}

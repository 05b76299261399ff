using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using BRIREVAN.Products;
using BRIREVAN.Extensions;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// TextTheme allows you to take advantage of the Theme system to customize your games. TextThemes are attached to
    /// <a href="https://docs.unity3d.com/520/Documentation/Manual/class-TextMesh.html">TextMesh</a> game objects. A component
    /// derived from <a href="http://docs.unity3d.com/ScriptReference/MonoBehaviour.html">MonoBehaviour</a>.
    /// </summary>
    [ExecuteInEditMode]
    public class TextTheme : BehaviourBase, ITheme
    {
        /// <summary>
        /// bit mask: one or multiple of TextAttributes e.g. (TextAttributes.Font | TextAttributes.FontSize | TextAttributes.Color | TextAttributes.Alpha)
        /// </summary>
        [BitMask(typeof(TextAttributes))]
        public TextAttributes attributesExcluded;

        /// <summary>
        /// Cached sibling Text; not serialized so it is resolved again after a reload.
        /// </summary>
        [System.NonSerialized] private Text text;

        /// <summary>
        /// Looked up lazily because OnEnable may call Apply before any other access.
        /// </summary>
        private Text Text {
            get
            {
                if (text == null)
                {
                    text = GetComponent<Text>();
                }

                return text;
            }
        }

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        /// <remarks>
        /// See Unity Execution Order diagram
        /// <a href="https://unity3d.com/learn/tutorials/topics/scripting/order-execution-and-default-values">Execution Order of Event Functions</a>
        /// </remarks>
        protected virtual void OnEnable()
        {
            // Re-applies on every enable, and in edit mode as well because of ExecuteInEditMode,
            // so edits to the theme show up when the object is toggled.
            Apply();
        }

        /// <summary>
        /// Applies the theme attributes.
        /// </summary>
        /// <remarks>
        /// Finds the attribute template based on the name of the text GameObject. e.g., GameObject "TextTitle1", the theme
        /// template is found using prefix and case sensitivity as follows:
        /// Find template 
        ///     prefix = "TextTitle"
        ///     uses regex = "^prefix"
        ///     ignores case = true
        /// Assign attributes from the template to this gameObject.
        /// </remarks>
        public virtual void Apply()
        {
            // Without a Product instance and Theme nothing is applied and only a warning is
            // logged.
            if(Product.Instance != null && Product.Instance.Theme != null)
            {
                // Order matters: each prefix is tested in turn and the first match wins, and the
                // generic "Text" prefix must stay last or it would catch every specific name.
                // Matching ignores case, so "texttitle2" uses the title template.
                if (Regex.IsMatch(name, @"^" + "TextTitle", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textTitle);
                }
                else if (Regex.IsMatch(name, @"^" + "TextBrand", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textBrand);
                }
                else if (Regex.IsMatch(name, @"^" + "TextProduct", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textProduct);
                }
                else if (Regex.IsMatch(name, @"^" + "TextHint", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textHint);
                }
                else if (Regex.IsMatch(name, @"^" + "TextScore", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textScore);
                }
                else if (Regex.IsMatch(name, @"^" + "TextBark", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textBark);
                }
                else if (Regex.IsMatch(name, @"^" + "TextPrompt", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textPrompt);
                }
                else if (Regex.IsMatch(name, @"^" + "TextStats", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textStats);
                }
                else if (Regex.IsMatch(name, @"^" + "TextButton", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textButton);
                }
                else if (Regex.IsMatch(name, @"^" + "TextSlider", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textSlider);
                }
                else if (Regex.IsMatch(name, @"^" + "TextSelect", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textSelect);
                }
                else if (Regex.IsMatch(name, @"^" + "TextCheckbox", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textCheckbox);
                }
                else if (Regex.IsMatch(name, @"^" + "TextDropdown", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textDropdown);
                }
                else if (Regex.IsMatch(name, @"^" + "TextGlyph", RegexOptions.IgnoreCase))
                {
                    AssignAttributes(Product.Instance.Theme.texts.textGlyph);
                }
                else if (Regex.IsMatch(name, @"^" + "Text", RegexOptions.IgnoreCase))
                {
                    // Any name starting with "Text" that matched none of the specific prefixes
                    // falls back to the default template. There is no branch for textHeading, so
                    // "TextHeading" names land here.
                    AssignAttributes(Product.Instance.Theme.texts.textDefault);
                }
                else
                {
                    // Names without a "Text" prefix get no theme at all.
                    Log.Error($"TextTheme.Apply() gamobject name={name} does not have a text entry");
                }
            }
            else
            {
                Log.Warning($"TextTheme.Apply() Product.Instance.Theme is null for name={name}, this should only happen in IDE");
            }
        }

        /// <summary>
        /// Script friendly description.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", base.ToString());
        }

        /// <summary>
        /// Called after applying the theme. Used to customize ITheme.Apply behaviour.
        /// </summary>
        protected virtual void AssignAttributes(Text template)
        {
            if (template == null)
            {
                Log.Warning($"TextTheme.AssignAttributes() text template is not assigned. Add the reference to the Theme prefab.");
                return;
            }

            // Fonts are swapped only in play mode, so edit-mode Apply never changes the font
            // stored in the scene.
            if (Application.isPlaying && !attributesExcluded.HasFlag(TextAttributes.Font) && Text.font != template.font)
            {
                Text.font = template.font;
            }

            if (!attributesExcluded.HasFlag(TextAttributes.FontSize) && Text.fontSize != template.fontSize)
            {
                Text.fontSize = template.fontSize;
            }

            Color color = Text.color;
            // Alpha and Color exclusions are independent. Alpha excluded: RGB comes from the
            // template and alpha is kept. Color excluded: RGB is kept and alpha comes from the
            // template. Neither excluded: the template is copied. Both excluded: nothing changes.
            if (attributesExcluded.HasFlag(TextAttributes.Alpha))
            {
                // preserve the current Alpha value, but assign the Color value from the template
                if (!attributesExcluded.HasFlag(TextAttributes.Color))
                {
                    color = new Color(template.color.r, template.color.g, template.color.b, Text.color.a);
                }
            }
            else if (attributesExcluded.HasFlag(TextAttributes.Color))
            {
                // preserve the current Color value, but assign the Alpha value from the template
                if (!attributesExcluded.HasFlag(TextAttributes.Alpha))
                {
                    color = new Color(Text.color.r, Text.color.g, Text.color.b, template.color.a);
                }
            }
            else
            {
                color = new Color(template.color.r, template.color.g, template.color.b, template.color.a);
            }

            // Compared before assigning so an unchanged colour does not trigger a graphic rebuild.
            if (color != Text.color)
            {
                Text.color = color;
            }
        }
    }
}

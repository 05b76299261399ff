/*
 * Applies the current theme's main camera color as the background of the Camera on the same
 * GameObject, in edit mode as well as play mode. Awake caches the Camera and OnEnable calls Apply.
 * Apply does nothing without a camera, logs a warning when Product.Instance or its Theme is
 * missing, and only themes GameObjects whose name starts with "Main" (case-insensitive). Any other
 * name is logged as an error.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using BRIREVAN.Products;
using BRIREVAN.Extensions;

namespace BRIREVAN.Themes
{
    /// <summary>
    /// Creates the theme for cameras, only <code>backgroundColor</code> is supported at time.
    /// 
    /// Color names are prefixed with color to make iteration over enums easier.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class CameraTheme : BehaviourBase, ITheme
    {
        /// <summary>
        /// Setting the BackgroundColor flag keeps the camera's own background color when Apply
        /// runs.
        /// </summary>
        [BitMask(typeof(CameraAttributes))]
        public CameraAttributes attributesExcluded;

        Camera _camera;

        #region Awake/Start

        protected virtual void Awake()
        {
            _camera = GetComponent<Camera> ();
        }

        protected virtual void OnEnable()
        {
            // The warning does not stop the call below, because Apply itself skips a null camera.
            if (_camera == null)
            {
                Log.Warning("CameraTheme.Apply() camera is null for name=" + name);
            }
            Apply();
        }
        #endregion

        /// <summary>
        /// Assigns the <code>backgroundColor</code>. 
        /// </summary>
        #region Assignments
        public virtual void Apply()
        {
            if (_camera != null)
            {
                if (Product.Instance != null && Product.Instance.Theme != null) // in IDE sometimes the Product.Theme is null
                {
                    // Matches names such as "MainCamera" or "main", because it is anchored at the
                    // start and ignores case.
                    if (Regex.IsMatch(name, @"^Main", RegexOptions.IgnoreCase))
                    {
                        AssignAttributes();
                    } 
                    else
                    {
                        Log.Error("CameraTheme.Apply() gameObject=" + gameObject + ", name=" + name + " does not have an camera entry");
                    }
                }
                else
                {
                    Log.Warning ("CameraTheme.Apply() Product.Theme is null for name=" + name + ", this should only happen in IDE");
                }
            }
        }

        void AssignAttributes()
        {
            if (!attributesExcluded.HasFlag(CameraAttributes.BackgroundColor))
            {
                _camera.backgroundColor = Product.Instance.Theme.colors.colorMainCamera;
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

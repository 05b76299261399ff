/*
 * Shows a row of crumb images with one of them highlighted, driven by BreadcrumbHighlightEvent
 * through the event system. The crumb list is built lazily from this object's child Images. When
 * an event asks for a different count, the existing crumbs are destroyed and new ones are
 * instantiated from crumbPrefab. The highlighted index gets the theme's options colour and every
 * other crumb gets the disabled colour.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
	public class Breadcrumbs: BRIREVAN.Events.EventHandler
    {
        #region Fields (2) 

        public GameObject crumbPrefab;
        /// <summary>
        /// Lazily filled cache that stays null until it is first read through Crumbs or GetCrumbs.
        /// </summary>
        private List<Image> crumbs;

        #endregion Fields 

        #region Public Properties (1) 

        public List<Image> Crumbs
        {
            get
            {
                return GetCrumbs();
            }
        }

        #endregion Public Properties 

        #region Public Methods (2) 

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Breadcrumbs.SubscribeEvents()"));
            Events.AddListener<BreadcrumbHighlightEvent>(OnBreadcrumbHighlight);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Breadcrumbs.UnsubscribeEvents()"));
            Events.RemoveListener<BreadcrumbHighlightEvent>(OnBreadcrumbHighlight);
        }
        #endregion Public Methods 

        #region Private Methods (1) 

        private void OnBreadcrumbHighlight(BreadcrumbHighlightEvent e)
        {
            Log.Debug(string.Format("Breadcrumbs.OnBreadcrumbHighlight({0}", e));
            HighlightIndex(e.Index, e.CrumbCount);
        }
        #endregion Private Methods 

        #region Protected Methods (1) 

        protected List<Image> GetCrumbs()
        {
            if (crumbs == null)
            {
                crumbs = new List<Image>();
                Image[] images = GetComponentsInChildren<Image>(true);
                foreach (Image image in images)
                {
                    // Skips an Image on this object itself so that only children count as crumbs.
                    // Inactive children are included because of the true argument.
                    if (image.gameObject != gameObject)
                        crumbs.Add(image);
                }
            }
            return crumbs;
        }
        #endregion Protected Methods 

        #region Public Methods (2) 

        public void HighlightIndex(int index, int crumbCount)
        {
            Log.Debug(string.Format("Breadcrumbs.HighlightIndex(index: {0}, crumbCount: {1})", index, crumbCount));
            // Rebuilds whenever the counts differ. For example, 5 cached crumbs and an event with
            // a crumbCount of 3 destroys all five and creates three.
            if (Crumbs.Count != crumbCount)
                CreateCrumbs(crumbCount);
            // An out-of-range index is only logged. The loop still runs and leaves every crumb in
            // the disabled colour, which also happens silently for a negative index.
            if (index >= Crumbs.Count)
            {
                Log.Error(string.Format("Breadcrumbs.HighlightIndex(index: {0}, crumbCount: {1}) not enough crumbs for given index and crumbCount", index, crumbCount));
            }
            for (int i = 0; i < Crumbs.Count; i++)
            {
                Color color;
                if (i == index)
                    color = Product.Instance.Theme.colors.colorOptions;
                else
                    color = Product.Instance.Theme.colors.colorDisabled;
                Crumbs[i].color = color;
            }
        }

        /// <summary>
        /// Destroys the old crumbs immediately rather than at the end of the frame, so they are
        /// gone before the new ones are created. The later direct use of crumbs relies on the
        /// Crumbs getter in the first loop having initialised it.
        /// </summary>
        private void CreateCrumbs(int count)
        {
            Log.Debug(string.Format("Breadcrumbs.CreateCrumbs(count: {0}), this={1}", count, this));
            for (int i = 0; i < Crumbs.Count; i++)
            {
                DestroyImmediate(Crumbs[i].gameObject);
            }
            Crumbs.Clear();
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(crumbPrefab);
                go.name = string.Format("Crumb ({0})", i);
                // SetParent with one argument keeps world-space values and can change localScale,
                // so the scale is reset to one afterwards.
                go.transform.SetParent(transform);
                go.transform.localScale = Vector3.one;
                Image image = go.GetComponent<Image>();
                // A prefab instance without an Image is logged and not added, so Crumbs.Count ends
                // below count and the next HighlightIndex with the same count rebuilds again.
                if (image != null)
                {
                    crumbs.Add(image);
                }
                else
                {
                    Log.Error(string.Format("Breadcrumbs.CreateCrumbs(count: {0}) failed to find crumb at i={1}", count, i));
                }
            }
        }

        #endregion Public Methods 
    }
}

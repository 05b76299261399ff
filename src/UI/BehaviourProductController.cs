/*
 * Enables or disables one target MonoBehaviour once, in Awake, depending on whether the running
 * product's code is among the excluded flags. A missing target is only logged.
 */
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Products;
using UnityEngine;

namespace BRIREVAN.UI
{
	public class BehaviourProductController : BehaviourBase
    {
        #region Public Fields (4) 

        public MonoBehaviour behaviour;

        [BitMask(typeof(ProductCode))]
        public ProductCode productsExcluded;

        #endregion Public Fields 

        #region Private Methods (1) 

        private void Awake()
        {
            Log.Debug(string.Format("BehaviourProductController.Awake() Product.ProductCode={0}", Product.ProductCode));
            // HasFlag is true when every bit of the product code is set in productsExcluded, so a
            // product code of zero always counts as excluded.
            bool isExcluded = productsExcluded.HasFlag(Product.ProductCode);
            if (behaviour != null)
            {
                Log.Debug(string.Format("BehaviourProductController.Awake() setting behaviour={0}, excluded={1}", behaviour, isExcluded));
                behaviour.enabled = !isExcluded;
            }
            else
            {
                Log.Error(string.Format("BehaviourProductController.Awake() behaviour is null"));
            }
        }
        #endregion Private Methods 
    }
}

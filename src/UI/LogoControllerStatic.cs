/*
 * On Awake, writes the brand and the uppercased product code, separated by one space, into
 * textProduct, with no size markup.
 */
using BRIREVAN.Products;
using BRIREVAN.UI;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    public class LogoControllerStatic : BehaviourBase
    {
        public string brand;
        public Text textProduct;

        private void Awake()
        {
            Log.Debug(string.Format("LogoControllerStatic.Awake()"));
            textProduct.text = string.Format("{0} {1}", brand, Product.ProductCode.ToString().ToUpper());
        }
    }
}

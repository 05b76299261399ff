/*
 * On Awake, writes a two-line rich-text logo into textLogo: the brand at size 18 above the
 * uppercased product code. The code's size depends on its length and is then adjusted by logoSize.
 * The same product size also caps the Text's best-fit maximum.
 */
using UnityEngine.UI;
using BRIREVAN.Products;

namespace BRIREVAN.UI
{
    public class LogoController : BehaviourBase
    {
        public string stringBrand;
        public Text textLogo;
        public LogoSize logoSize;

        public enum LogoSize
        {
            Small,
            Medium,
            Large,
            XLarge,
        };

        private void Awake()
        {
            Log.Debug(string.Format("LogoController.Awake()"));

            int sizeBrand = 18;
            int sizeProduct = 40;
            string stringProduct = Product.ProductCode.ToString().ToUpper();

            // Codes of 3 or 4 characters use 40, 5 use 32 and 6 use 30; any other length logs an
            // error and keeps 40.
            switch (stringProduct.Length)
            {
                case 3:
                    sizeProduct = 40;
                    break;
                case 4:
                    sizeProduct = 40;
                    break;
                case 5:
                    sizeProduct = 32;
                    break;
                case 6:
                    sizeProduct = 30;
                    break;
                default:
                    Log.Error(string.Format("LogoController.Awake() unexpected product text size"));
                    break;
            }

            // Small subtracts 5, Large adds 5 and XLarge adds 10; e.g. a 5-character code at Large
            // ends at 32 + 5 = 37.
            switch (logoSize)
            {
                case LogoSize.Small:
                    sizeProduct -= 5;
                    break;
                case LogoSize.Medium:
                    break;
                case LogoSize.Large:
                    sizeProduct += 5;
                    break;
                case LogoSize.XLarge:
                    sizeProduct += 10;
                    break;
                default:
                    Log.Error(string.Format("LogoController.Awake() unexpected LogoSize"));
                    break;
            }

            textLogo.resizeTextMaxSize = sizeProduct;
            // The size tags take effect only with rich text enabled on textLogo.
            textLogo.text = string.Format("<size={0}>{1}</size>\n<size={2}>{3}</size>", sizeBrand, stringBrand, sizeProduct, stringProduct);
        }
    }
}

/*
 * One theme entry in the theme panel. Assigning a theme paints the preview images. Setup shows
 * either the buy button with a price or the select button, depending on whether the theme is
 * owned.
 */
using com.evnetec.smartturns.market;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    public class ThemePurchaseButton : MonoBehaviour
    {
        [SerializeField]
        protected Image[] ColorImages;

        [SerializeField]
        protected Text PriceLabel;

        public Button PurchaseButton;
        public Button SelectButton;
        public Toggle Toggle;
        private ColorTheme _theme;

        /// <summary>
        /// The setter copies element colours into the images in order, up to the shorter of the two
        /// arrays. For example, 4 images and 3 elements paint the first three images and leave the
        /// fourth unchanged.
        /// </summary>
        public ColorTheme Theme
        {
            get { return _theme; }
            private set
            {
                _theme = value;
                var elements = value.Theme.Elements;
                for( int i = 0; i < Mathf.Min( ColorImages.Length, elements.Length ); i++ )
                {
                    ColorImages[ i ].color = elements[ i ].Color;
                }
            }
        }

        public void Setup( ColorTheme theme, bool isPurchased, bool canPurchase, bool isSelected, int price )
        {
            Theme = theme;
            PurchaseButton.gameObject.SetActive( !isPurchased );
            PurchaseButton.interactable = !isPurchased;
            SelectButton.gameObject.SetActive( isPurchased );

            // An owned theme keeps its previous price label text.
            if( isPurchased ) return;
            // The custom format puts a literal prefix before the number, groups thousands and
            // always shows at least one digit, so 0 prints as the prefix followed by "0".
            PriceLabel.text = price.ToString( "§###,##0" );
        }

        public void UpdatePrice( int price )
        {
            // An active select button means the theme is owned, so its price is not refreshed.
            if( SelectButton.gameObject.activeSelf ) return;
            PriceLabel.text = price.ToString( "§###,##0" );
        }
    }
}

/*
 * Drives a store button from the AbstractStoreProduct on the same object. On Start it fills in the
 * price, discount and pack-size labels. Its Available setter keeps the button's interactivity,
 * click listener and purchase-complete subscription in step with the product's availability.
 * Clicks go to the game store, and each successful purchase re-reads availability, which can
 * disable or hide the button.
 */
using com.evnetec.infra.localization;
using com.evnetec.infra.store;
using com.evnetec.infra.util;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.store;
using UnityEngine;
using UnityEngine.UI;

namespace com.evnetec.smartturns.ui.component
{
    [RequireComponent( typeof( AbstractStoreProduct ) )]
    public class StoreItemButton : MonoBehaviour
    {
        [SerializeField]
        protected Button Button;

        [SerializeField]
        protected bool DeactivateIfUnavailable;

        [SerializeField]
        protected Text PriceLabel;

        [SerializeField]
        protected Text DiscountLabel;

        [SerializeField]
        protected Text AmountLabel;

        protected AbstractStoreProduct Product;

        private void Start()
        {
            Product   = GetComponent<AbstractStoreProduct>();
            Available = Product.Available;

            // Without a price label, the discount and amount labels are not filled either.
            if( !PriceLabel ) return;
            var game     = Game.Instance;
            var product  = game.Store.FindProduct( Product.ID );
            PriceLabel.text = product.PriceString;

            var coinPack = Product as CoinPackStoreProduct;
            if( coinPack == null ) return;
            // The discount is one minus the pack's per-coin price divided by the base coin price.
            // For example, price 3, amount 1000 and base price 0.005 give 3 / 1000 / 0.005 = 0.6,
            // so 0.4 is passed to the localized format.
            if( DiscountLabel )
                DiscountLabel.text = string.Format( Localization.Get( "discount" ), 1 - ( (float) product.Price / product.Amount / game.Config.BaseCoinPrice ) );
            // Prints "x1,500" for 1500 under a culture that groups digits with commas.
            if( AmountLabel )
                AmountLabel.text = string.Format( "x{0:##,##0}", product.Amount );
        }

        /// <summary>
        /// This property is write-only, and each assignment reapplies all of the button's state for
        /// the given availability.
        /// </summary>
        public virtual bool Available
        {
            set
            {
                Button.interactable = value;
                if( value )
                {
                    // Removing before adding keeps a single click listener and a single
                    // purchase-complete handler, because this setter runs again after every
                    // successful purchase.
                    Button.onClick.RemoveListener( Purchase );
                    Button.onClick.AddListener( Purchase );
                    Product.OnPurchaseComplete -= OnPurchaseComplete;
                    Product.OnPurchaseComplete += OnPurchaseComplete;
                }
                else if( DeactivateIfUnavailable )
                {
                    gameObject.SetActive( false );
                    Product.OnPurchaseComplete -= OnPurchaseComplete;
                }
                else
                {
                    // The button stays visible but inert, and it stays subscribed to purchase
                    // completion.
                    Button.onClick.RemoveListener( Purchase );
                }
            }
        }

        /// <summary>
        /// A failed purchase changes nothing.
        /// </summary>
        protected virtual void OnPurchaseComplete( bool success )
        {
            if( success )
            {
                Available = Product.Available;
            }
        }

        protected void Purchase()
        {
            Game.Instance.Store.Purchase( Product );
        }
    }
}

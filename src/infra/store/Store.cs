using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

namespace com.evnetec.infra.store
{
    /// <summary>
    /// The store's products as the scene lists them; purchases go to billing, which reports the
    /// result to the product.
    /// </summary>
    public class Store : MonoBehaviour
    {
        [Serializable]
        public class Product
        {
            public string  ID;
            public int     Amount;
            public decimal Price;

            public string PriceString
            {
                get { return Price.ToString( "C", CultureInfo.GetCultureInfo( "en-US" ) ); }
            }
        }

        public Product[] Products;

        public Product FindProduct( string id )
        {
            return Array.Find( Products, product => product.ID == id );
        }

        public void Purchase( AbstractStoreProduct product )
        {
            Billing.Purchase( product.ID, product.PurchaseComplete );
        }
    }
}

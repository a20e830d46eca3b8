using System;
using UnityEngine;

namespace com.evnetec.infra.store
{
    /// <summary>
    /// A product the player can buy through the Store; a paid purchase runs DoPurchase before the
    /// completion is reported.
    /// </summary>
    public abstract class AbstractStoreProduct : MonoBehaviour
    {
        public string ID;

        public abstract bool Available { get; }

        public event Action<bool> OnPurchaseComplete;

        protected abstract void DoPurchase();

        public void PurchaseComplete( bool paid )
        {
            if( paid ) DoPurchase();
            if( OnPurchaseComplete != null ) OnPurchaseComplete( paid );
        }
    }
}

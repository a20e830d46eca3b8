// Stand-in for in-app billing (UnityEngine.Purchasing), the call the game's Store makes: not the real service; it answers unpaid unless a test's own call says the next purchase pays.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class Billing
    {
        /// <summary>The product ids asked for so far, in order.</summary>
        public static readonly List<string> Requested = new List<string>();

        static bool _payNext;

        /// <summary>Answers at once: unpaid (false), unless PayNextPurchaseForTest was called.</summary>
        public static void Purchase(string productId, Action<bool> onResult)
        {
            Requested.Add(productId);
            var paid = _payNext;
            _payNext = false;
            if (onResult != null) onResult(paid);
        }

        /// <summary>For tests only: exactly the next Purchase answers paid (true).</summary>
        public static void PayNextPurchaseForTest() { _payNext = true; }

        public static void ResetStandIn()
        {
            Requested.Clear();
            _payNext = false;
        }
    }
}

// Stand-in control of the billing stand-in (UnityEngine.Purchasing) for tests: every purchase is unpaid unless a
// test's own call lets the next one through. Nothing in the game's code or the player sets these.
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace StandIn
{
    public static class Billing
    {
        private static readonly object s_Lock = new object();
        private static readonly List<(string productId, string transactionId)> s_Paid = new List<(string, string)>();
        private static readonly List<string> s_Confirmed = new List<string>();

        /// <summary>When a test sets this, the next purchase is paid (then ProcessPurchase); it clears itself on use.</summary>
        public static bool NextPurchaseSucceeds { get; set; }

        /// <summary>The controller the store handed to its listener at its last initialisation, or null.</summary>
        internal static IStoreController Controller { get; set; }

        public static bool Initialized => Controller != null;

        /// <summary>Paid purchases as (product id, transaction id), oldest first.</summary>
        public static List<(string productId, string transactionId)> PaidPurchases
        {
            get { lock (s_Lock) return new List<(string, string)>(s_Paid); }
        }

        /// <summary>Transaction ids the game confirmed (ConfirmPendingPurchase, or ProcessPurchase answering Complete).</summary>
        public static List<string> ConfirmedTransactions
        {
            get { lock (s_Lock) return new List<string>(s_Confirmed); }
        }

        public static void Reset()
        {
            lock (s_Lock)
            {
                NextPurchaseSucceeds = false;
                Controller = null;
                s_Paid.Clear();
                s_Confirmed.Clear();
            }
        }

        internal static bool TakePayment(string productId)
        {
            lock (s_Lock)
            {
                bool paid = NextPurchaseSucceeds;
                NextPurchaseSucceeds = false;
                return paid;
            }
        }

        internal static void Record(string productId, string transactionId)
        {
            lock (s_Lock) s_Paid.Add((productId, transactionId));
        }

        internal static void Confirm(string transactionId)
        {
            lock (s_Lock) s_Confirmed.Add(transactionId);
        }
    }
}

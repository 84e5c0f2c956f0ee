// Stand-in for Unity IAP (UnityEngine.Purchasing): a store whose every purchase ends not paid.
// Only a test's own call (PayNextPurchase) may make it pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined, ProductUnavailable, Unknown }

    public class Product
    {
        public string id { get; }
        public Product(string id) { this.id = id; }
    }

    public static class StandInStore
    {
        static int sPaidPurchases;

        // For tests only: the next purchase is paid.
        public static void PayNextPurchase() { sPaidPurchases++; }

        public static void InitiatePurchase(string productId, Action<Product> onPaid, Action<Product, PurchaseFailureReason> onFailed)
        {
            Product product = new Product(productId);
            if (sPaidPurchases > 0)
            {
                sPaidPurchases--;
                onPaid(product);
            }
            else
            {
                onFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}

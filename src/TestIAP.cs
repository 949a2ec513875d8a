/*
 * Test purchase provider. On registration it fills _products with made-up entries, one per SKU,
 * and a purchase answers through the stored callback from a scheduled delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Base;

public class TestIAP : IAP
{
    public static int ID = 892494322;

    public TestIAP() : base(ID)
    {
        
    }

    public override void OnRegister(List<string> skuIDs, List<int> skuTypes)
    {
        Debug.Log("[TestIAP.OnRegister]");

        base.OnRegister(skuIDs, skuTypes);

        // Clears first so entries from an earlier registration are dropped. For index i the entry
        // gets Title i, Description i and price CNY i, so index 2 gives CNY 2.
        _products.Clear();
        for (int i = 0; i < skuIDs.Count; i++)
        {
            IAPManager.Product product = new IAPManager.Product();
            product.SkuID = skuIDs[i];
            product.Title = "Title " + i;
            product.Description = "Description " + i;
            product.Price = "CNY " + i;

            _products[product.SkuID] = product;
        }
    }

    public override void OnUnregister()
    {
        base.OnUnregister();
    }

    public override void Purchase(string skuID, Action<int, string> callback)
    {
        base.Purchase(skuID, callback);

        // Reports code 0 together with _purchaseSkuID when the delegate scheduled with 1.0f runs.
        Utility.WaitForTime(1.0f, (AsyncResult ar) => {
            _onPurchaseCallback(0, _purchaseSkuID);
        }, this);
    }

    public override void Update()
    {
        base.Update();
    }
}

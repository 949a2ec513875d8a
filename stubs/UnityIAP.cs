// Stand-in for the Unity IAP store that Startup registers: initialized, knows the registered
// products, and answers every purchase and restore unpaid (RESULT_ERROR) after a short wait.
using System;
using System.Collections.Generic;
using UnityEngine;
using Base;

public class UnityIAP : IAP
{
    public static int ID = 1240442146;

    const float AnswerDelay = 0.5f;

    public UnityIAP() : base(ID)
    {
    }

    public override void OnRegister(List<string> skuIDs, List<int> skuTypes)
    {
        base.OnRegister(skuIDs, skuTypes);

        _products.Clear();
        for (int i = 0; i < skuIDs.Count; i++)
        {
            if (string.IsNullOrEmpty(skuIDs[i]))
            {
                continue;
            }

            IAPManager.Product product = new IAPManager.Product();
            product.SkuID = skuIDs[i];
            // The title is the SKU's last dot-separated part ("pack.gold" gives "gold", a SKU with
            // no dot stays whole) and the price is a fixed "--"; Unity IAP takes a product's title
            // and price from the store's listing instead.
            product.Title = skuIDs[i].Substring(skuIDs[i].LastIndexOf('.') + 1);
            product.Description = skuIDs[i];
            product.Price = "--";
            _products[product.SkuID] = product;
        }

        _initialized = true;
    }

    public override void Purchase(string skuID, Action<int, string> callback)
    {
        base.Purchase(skuID, callback);
        Debug.Log("[UnityIAP] purchase " + skuID + ": no store, unpaid");

        Utility.WaitForTime(AnswerDelay, ar =>
        {
            if (null != callback)
            {
                callback((int)CommonDefinition.EPURCHASE_RESPONSE.RESULT_ERROR, skuID);
            }
        }, this);
    }

    public override void Restore(Action<int> callback)
    {
        Debug.Log("[UnityIAP] restore: no store, nothing restored");

        Utility.WaitForTime(AnswerDelay, ar =>
        {
            if (null != callback)
            {
                callback((int)CommonDefinition.EPURCHASE_RESPONSE.RESULT_ERROR);
            }
        }, this);
    }
}

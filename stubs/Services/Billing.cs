// Stand-in for Stan's Assets' Android in-app billing. A plain stand-in, no real service: every
// purchase answers unpaid, unless a test's own call to SetTestPurchaseResult(true) makes it pay.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;

public class GoogleProductTemplate { public string SKU, Title, Description; }
public class GooglePurchaseTemplate { public string SKU, DeveloperPayload; }
public class BillingResult { public bool isSuccess; public GooglePurchaseTemplate purchase; }

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionProductPurchased;
    public readonly List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public readonly List<string> Consumed = new List<string>();
    public bool IsConnected { get; private set; }
    bool pays;

    // Test-only: nothing outside the tests calls this.
    public void SetTestPurchaseResult(bool pays) => this.pays = pays;

    public void AddProduct(GoogleProductTemplate product) => Products.Add(product);
    public void LoadStore() => IsConnected = true;

    public void Purchase(string sku, string payload) => ActionProductPurchased?.Invoke(pays
        ? new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate { SKU = sku, DeveloperPayload = payload } }
        : new BillingResult());

    public void Consume(string sku) => Consumed.Add(sku);
}

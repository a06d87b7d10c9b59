/*
 * Builds an in-app shop. Start clones one row per ShopItem, fills in its name, icon and index, and
 * registers each item as an Android product under its first key. A row's Buy leads to a purchase
 * with a fixed payload. The purchase callback checks for success and that payload, adds the item's
 * Level and Coins to the saved profile, consumes the purchase and sets AdDisable. OnDestroy
 * unsubscribes the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using System;

[Serializable]
public class ShopItem
{
    public string Name;
    public ItemKey Key;
    public Sprite Icon;
    public int Coins;
    public int Level;
}
/// <summary>
/// ToString returns the first key, and the shop uses it as the product SKU in every lookup.
/// </summary>
[Serializable]
public class ItemKey
{
    public string[] Keys;
    public override string ToString()
    {
        return Keys[0];
    }

}
public class ShopMain : MonoBehaviour
{
    public ShopItem[] Items;
    /// <summary>
    /// Start reads Helpers by index, so row i must belong to Items[i]; SpawnHelpers appends the
    /// rows in that order.
    /// </summary>
    public List<ShopHelper> Helpers = new List<ShopHelper>(0);
    public ShopHelper Helper;
    public Transform Parent;
    public RectTransform RectTR;
    public GameObject All;
    Vector3 zero = Vector3.zero;
    Vector3 one = Vector3.one;
    Quaternion identity = Quaternion.identity;
    // Start is called before the first frame update
    void Start()
    {
        GooglePlayConnection.Instance.Connect();
        SpawnHelpers(Items.Length);
        ShopItem item = null;
        ShopHelper helper = null;
        for (int i = 0; i < Items.Length; i++)
        {
            item = Items[i];
            helper = Helpers[i];
            helper.Name.text = item.Name;
            helper.MyID = i;
            helper.Icon.sprite = item.Icon;
            GoogleProductTemplate template = new GoogleProductTemplate();
            // A Level of 0 marks a coin pack. For example, Coins 500 gives the title "Coins 500x",
            // otherwise a title like "Level 2x".
            if(item.Level == 0)
            {
                template.Title = "Coins " + item.Coins + "x";
            }
            else
            {
                template.Title = "Level "+item.Level + "x";
            }
            template.Description = "Pack.";
            template.SKU = item.Key.ToString();
            AndroidInAppPurchaseManager.Instance.AddProduct(template);
            AndroidInAppPurchaseManager.Instance.LoadStore();
        }
        // The event is static, so the OnDestroy removal keeps a destroyed shop from receiving
        // purchases.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnBuy;
        if(!AndroidInAppPurchaseManager.Instance.IsConnected)
        {
            GooglePlayConnection.Instance.Connect();
        }
    }
    public void OnDestroy()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnBuy;
    }
    private void SpawnHelpers(int howMuch)
    {
        GameObject go;    
        Transform tr;
        for (int i = 0; i < howMuch; i++)
        {
            go = Instantiate(All);
            tr = go.transform;
            tr.SetParent(Parent);
            // After reparenting, the position, scale and rotation are reset so each row sits at
            // unit scale under Parent.
            tr.position = zero;
            tr.localScale = one;
            tr.localRotation = identity;
            Helpers.Add(go.GetComponent<ShopHelper>());
        }
        // The content height is 100 per row, and the content is shifted up by half of it. For
        // example, 5 rows give a height of 500 and an anchoredPosition of (0, -250).
        Vector2 delta = RectTR.sizeDelta;
        delta.y = 100 * Helpers.Count;
        RectTR.sizeDelta = delta;
        delta.y/=-2;
        delta.x = 0;
        RectTR.anchoredPosition = delta;
    }
    public void Buy(int id)
    {
        AndroidInAppPurchaseManager.Instance.Purchase(Items[id].Key.ToString(),"Payload");
    }
    public void OnBuy(BillingResult result)
    {
        // Only successful purchases that carry the same "Payload" string passed by Buy are
        // credited.
        if(result.isSuccess && result.purchase.DeveloperPayload == "Payload")
        {
            AddResult(FindItem(result.purchase.SKU));
            // Consuming the purchase lets the same consumable product be bought again.
            AndroidInAppPurchaseManager.Instance.Consume(result.purchase.SKU);
            Virtual.Save.Data.AdDisable = true;
        }
    }
    void AddResult(ShopItem item)
    {
        // The rewards add to the saved values. A coin pack has Level 0 and so only raises Coins.
        Virtual.Save.Data.Profile.Level+=item.Level;
        Virtual.Save.Data.Profile.Coins+=item.Coins;
    }
    ShopItem FindItem(string key)
    {
        foreach (ShopItem item in Items)
        {
            if (item.Key.ToString() == key)
            {
                return item;
            }
        }
        return null;
    }
}

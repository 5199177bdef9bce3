/*
 * Holds the catalogue of purchases read from the xml/purchases resource and attaches store data to
 * it as that data arrives. The Purchases property loads the catalogue on first use, so every
 * lookup and loader works on the same list. The loaders for Applicasa goods, Applicasa currencies
 * and Amazon items each find the catalogue entry by their own key and assign the store object.
 * Through the Purchase setters, this updates the local price and, for goods, may replay a restore.
 * The currency and Amazon loaders raise EventIAPloaded when they finish, even when nothing
 * matched.
 */
using System;
using System.Collections.Generic;
using System.Xml; 
using UnityEngine;
using Applicasa;

public static class PurchaseMgr
{
    public delegate void voidDelegate();
    public static event voidDelegate EventIAPloaded;
    
    public static string lastSkuCalled;
    
    private static List<Purchase> purchases;
    /// <summary>
    /// Set once the XML asset has been found and parsed; after that, LoadPurchases does nothing.
    /// </summary>
    private static bool loaded = false;
    
    // Boolean si au moins un achat IAP à été chargé depuis le WebService (Applicasa ou Amazon)
    public static bool inAppLoaded = false;
    
    public static List<ShopGood> purchasesGoods = new List<ShopGood>();
    
    public static List<Purchase> Purchases
    {
        get
        {
            // Lazy load. If the asset is missing, the load is retried on every access and the
            // previous list is returned, which is null at first.
            if (!loaded)
                LoadPurchases();
            
            return purchases;
        }
    }
    
    public static void LoadGoodsFromApplicasa(VirtualGood[] goods)
    {
        purchasesGoods = new List<ShopGood>();
        
        foreach (VirtualGood good in goods)
        {
            Debug.Log("Loading purchase good : " + good.Product.ProductIdentifier);
            
            // Goods match the catalogue id against the good title with exact case, unlike the
            // other loaders.
            Purchase p = Purchases.Find(delegate(Purchase p1)
            {
                return p1.id == good.VirtualGoodTitle;
            });
            if (p != null)
                p.virtualGood = good;
            else
                Debug.Log("Purchase NOT FOUND : " + good.VirtualGoodTitle);
        }
    }
    
    /// <summary>
    /// Loads and intializes IAP (inapp purchases) based on webservice
    /// </summary>
    /// <param name="virtualCurrencies">Some Virtual currencies found on the webservice.</param>
    public static void LoadApplicasaIAP(VirtualCurrency[] virtualCurrencies)
    {
        Debug.Log("Loading IAP from Applicasa");
        foreach (VirtualCurrency vCurrency in virtualCurrencies)
        {
            // Currencies without a product identifier are skipped with a warning.
            if (vCurrency != null && !string.IsNullOrEmpty(vCurrency.Product.ProductIdentifier))
            {
                Purchase p = Purchases.Find(delegate(Purchase p1)
                {
                    // Matched case-insensitively, so a productid of "Pack1" matches a title of
                    // "PACK1".
                    return p1.productId.ToLower() == vCurrency.VirtualCurrencyTitle.ToLower();
                });
                if (p != null)
                    p.virtualCurrency = vCurrency;
                else
                    Debug.Log("Purchase NOT FOUND : " + vCurrency.VirtualCurrencyTitle);
            }
            else
                Debug.LogWarning("VirtualCurrency without correct product : " + vCurrency.VirtualCurrencyTitle);
        }
        
        // Raised after the loop whatever the number of matches.
        if (EventIAPloaded != null)
            EventIAPloaded();
    }
    
    public static void LoadAmazonIAP(List<AmazonItem> items)
    {
        Debug.Log("Loading IAP from Applicasa");
        
        // Reading Purchases here also triggers the lazy load.
        if (items != null && Purchases != null)
        {
            foreach (AmazonItem amzItem in items)
            {
                if (amzItem != null && !string.IsNullOrEmpty(amzItem.sku))
                {
                    Purchase p = Purchases.Find(delegate(Purchase p1)
                    {
                        // Entries with no amazonid never match; SKUs are compared
                        // case-insensitively.
                        return p1 != null && !string.IsNullOrEmpty(p1.amazonId) && p1.amazonId.ToLower() == amzItem.sku.ToLower();
                    });
                    
                    if (p != null)
                        p.AmazonItem = amzItem;
                    else
                        Debug.Log("Purchase NOT FOUND : " + amzItem.sku);
                }
                else
                    Debug.LogWarning("Not valid item amazonItem");
            }
        }
        
        if (EventIAPloaded != null)
            EventIAPloaded();
    }
    
    /// <summary>
    /// Returns null when no entry matches; the comparison ignores case.
    /// </summary>
    public static Purchase GetPurchaseByAmazonID(string id)
    {
        return Purchases.Find(delegate(Purchase p) {
            return p.amazonId.ToLower() == id.ToLower();
        });
    }
    
    /// <summary>
    /// Matches on productid, not on id.
    /// </summary>
    public static Purchase GetPurchaseById(string id)
    {
        return Purchases.Find(delegate(Purchase p) {
            return p.productId.ToLower() == id.ToLower();
        });
    }
    
    /// <summary>
    /// Returns true only when this call parsed the asset. A previous successful load, a missing
    /// asset or unreadable XML all give false.
    /// </summary>
    public static bool LoadPurchases()
    {
        if (loaded)
            return false;
        
        // Load library XML file
        UnityEngine.Object xmlFile = Resources.Load("xml/purchases");
        
        if (xmlFile != null)
        {        
            TextAsset txt = xmlFile as TextAsset;
            
            // Load xml to edit
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external DTDs or entities are not fetched during parsing.
            xDoc.XmlResolver = null;
            try
            {
                xDoc.LoadXml(txt.text);
            }
            catch (Exception e)
            {
                Debug.LogError("Purchases : purchases XML file could not be read!");
                Debug.LogError(e.Message);
                return false;
            }
            
            // Set correct root of document
            XmlElement root = xDoc.DocumentElement;
            
            // Any other root name leaves the list as it was.
            if (root.Name == "purchases")
            {
                //reset purchases
                purchases = new List<Purchase>();
                
                // Reload OFFLINE fixed purchases
                foreach (XmlNode node in root.ChildNodes)
                {
                    
                    // reading attributes from xml
                    string id = node.Attributes["id"].Value;
                    // Each node must carry id, currency, price, productid, type and amazonid; a
                    // missing one makes the indexer return null and throws. Currency names are
                    // parsed ignoring case.
                    ECurrency pricingCurrency = (ECurrency)Enum.Parse(typeof(ECurrency), node.Attributes["currency"].Value, true);
                    // Parsed with the current culture, so the decimal separator depends on the
                    // device settings.
                    float price = float.Parse(node.Attributes["price"].Value);
                    string productId = node.Attributes["productid"].Value;
                    string type = node.Attributes["type"].Value;
                    string amazonId = node.Attributes["amazonid"].Value;
                    
                    // Unknown type values add nothing to the list.
                    switch (type)
                    {
                        case "currency":
                            Purchase p = new Purchase();
                            p.id = id;
                            p.Currency = pricingCurrency;
                            p.Price = price;
                            
                            // In the editor no store supplies a price, so a price of 0.99 shows as
                            // "$0.99".
                            if (Application.isEditor)
                                p.localPrice = "$"+price;
                            p.productId = productId;
                            p.amazonId = amazonId;
                            
                            foreach (XmlNode childNode in node.ChildNodes)
                            {
                                // Offer children are read by attribute position: first the
                                // currency name, then the integer amount. A repeated currency
                                // throws from Dictionary.Add.
                                string t = childNode.Attributes[0].Value;
                                int q = int.Parse(childNode.Attributes[1].Value);
                                
                                ECurrency currency = (ECurrency)Enum.Parse(typeof(ECurrency), t, true);
                                
                                p.offer.Add(currency, q);
                            }
                            
                            purchases.Add(p);
                            break;
                        // World entries also need a worldid attribute and read no offer children,
                        // so their offer stays empty.
                        case "world":
                            WorldPurchase wp = new WorldPurchase();
                            wp.id = id;
                            wp.amazonId = amazonId;
                            wp.Currency = pricingCurrency;
                            wp.Price = price;
                            if (Application.isEditor)
                                wp.localPrice = "$"+price;
                            wp.productId = productId;
                            wp.worldId = node.Attributes["worldid"].Value;
                            
                            purchases.Add(wp);
                            break;
                        // Ultimate entries read no offer children either.
                        case "ultimate":
                            UltimateItem up = new UltimateItem();
                            up.id = id;
                            up.amazonId = amazonId;
                            up.Currency = pricingCurrency;
                            up.Price = price;
                            if (Application.isEditor)
                                up.localPrice = "$"+price;
                            up.productId = productId;
                            
                            purchases.Add(up);
                            break;
                    }
                }
            }
            
            loaded = true;
            return true;
        }
        else
            Debug.LogWarning("Items xml File not found");
        
        return false;
    }
}

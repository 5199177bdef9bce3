/*
 * Represents a real-money shop entry that can be backed by an Applicasa virtual currency, an
 * Applicasa virtual good or an Amazon item, or by none of them, in which case it is paid locally.
 * Setting any store object refreshes localPrice. Setting a virtual good that the user already owns
 * replays OnBuy as a restore. Buy picks one route from the device type and the attached store
 * object. The asynchronous routes finish in the callbacks, which close the loading alert and, on
 * success, call OnBuy or raise EventPurchaseBought directly. OnBuy grants the offer's diamond and
 * money amounts and raises the shared static event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Applicasa;

public class Purchase : ShopGood
{
    public delegate void purchaseDelegate(Purchase purchase);
    /// <summary>
    /// Static, so one subscription hears every purchase; it is raised from OnBuy and from a
    /// successful virtual currency purchase.
    /// </summary>
    public static event purchaseDelegate EventPurchaseBought;
    
    public string productId;
    public string amazonId;
    /// <summary>
    /// Display price text: set from the Amazon item, from the Applicasa objects when not on an
    /// Amazon device, or to "$" plus the XML price in the editor.
    /// </summary>
    public string localPrice = string.Empty;
    private AmazonItem _amazonItem;
    public AmazonItem AmazonItem
    {
        get
        {
            return _amazonItem;
        }
        set
        {
            _amazonItem = value;
            // A null item leaves the previous price in place.
            if (_amazonItem != null)
                localPrice = _amazonItem.price;
        }
    }
    
    /// <summary>
    /// Currency amounts this purchase grants, filled from the XML child nodes for the currency
    /// type. OnBuy grants only diamond and money; a flower entry only feeds the description text.
    /// </summary>
    public Dictionary<ECurrency, int> offer = new Dictionary<ECurrency, int>();
    
    /// <summary>
    /// Sets the applicasa object associated to this shopGood.
    /// (price, title, productIdentifier)
    /// Also sets the local price
    /// </summary>
    public override Applicasa.VirtualCurrency virtualCurrency
    {
        get
        {
            return base.virtualCurrency;
        }
        set
        {
            base.virtualCurrency = value;
            
            // On Amazon devices the Amazon item's price is kept instead.
            if (value != null && !DeviceInfo.IsAmazon)
                localPrice = value.LocalPrice;
        }
    }
    
    public override Applicasa.VirtualGood virtualGood
    {
        get
        {
            return base.virtualGood;
        }
        set
        {
            base.virtualGood = value;
            
            if (value != null && !DeviceInfo.IsAmazon)
                localPrice = value.LocalPrice;
            
            // The base Purchase reports Bought as always false, so any positive inventory replays
            // OnBuy each time this setter runs. Subclasses that override Bought stop replaying
            // once it turns true.
            if (virtualGood.VirtualGoodUserInventory > 0 && !Bought)
            {
                Debug.Log("Restoring purchase : " + virtualGood.VirtualGoodTitle);
                OnBuy();
            }
        }
    }
    
    public Purchase()
    {
        category = EGoodCategories.purchase;
    }
    
    
    public override string Description
    {
        get
        {
            if (Available)
            {
                string desc = base.Description;
                
                // The %objectif placeholder is filled with the credited amount, formatted by
                // TextFormatter. The currency credit takes precedence over a flower offer, and
                // without either the text is returned unchanged.
                if (virtualCurrency != null)
                    return desc.Replace("%objectif", TextFormatter.FormatNumber(virtualCurrency.VirtualCurrencyCredit));
                else if (offer.ContainsKey(ECurrency.flower))
                    return desc.Replace("%objectif", TextFormatter.FormatNumber(offer[ECurrency.flower]));
                else
                    return desc;
            }
            else
                return Localization.Localize("Store_connection");
        }
    }
    
    public override bool Available
    {
        get
        {
            // Available once any store has supplied a product, always in the editor so the shop
            // can be tested, and for a good with no product id, which is bought locally.
            return ((virtualCurrency != null && !string.IsNullOrEmpty(virtualCurrency.Product.ProductIdentifier)) ||
                (virtualGood != null && !string.IsNullOrEmpty(virtualGood.Product.ProductIdentifier)) ||
                (AmazonItem != null) ||
                Application.isEditor || string.IsNullOrEmpty(productId));
        }
    }
    
    /// <summary>
    /// Returns true once a route has been started, so true does not mean an asynchronous store
    /// payment has finished. The branch with no usable route also returns true after its alert.
    /// Returns false when the purchase is unavailable or not buyable, or when a local spend fails.
    /// </summary>
    public override bool Buy()
    {
        if (this.Available && this.Buyable)
        {
            // Buy purchase on Amazon
            if (AmazonItem != null && DeviceInfo.IsAmazon)
            {
                UIAlert.Alert.OpenLoadind(Localization.Localize("Store_loading"));
                
                // Kept on PurchaseMgr as the SKU of the most recent Amazon purchase request.
                PurchaseMgr.lastSkuCalled = AmazonItem.sku;
                AmazonIAP.initiatePurchaseRequest(AmazonItem.sku);
            }
            // Buy purchase on Applicasa
            else if (virtualCurrency != null && !DeviceInfo.IsAmazon)
            {
                Debug.Log("Buying virtual Currency...");
                UIAlert.Alert.OpenLoadind(Localization.Localize("Store_loading"));
                ApplicasaActionMgr.Do(ApplicasaActions.PurchaseVirtualCurrency(virtualCurrency), OnVirtualCurrencyPurchased);
            }
            else if (virtualGood != null && !DeviceInfo.IsAmazon)
            {
                Debug.Log("Buying virtual Good...");
                UIAlert.Alert.OpenLoadind(Localization.Localize("Store_loading"));
                ApplicasaActionMgr.Do(ApplicasaActions.PurchaseVirtualGood(virtualGood, 1, Applicasa.Currency.RealMoney), OnVirtualGoodPurchaseSucceed);
            }
            else if (string.IsNullOrEmpty(productId) || Application.isEditor)
            {
                Debug.Log("Buying locally");
                if (GlobalConfig.Instance.Spend(Price, Currency))
                    OnBuy();
                else
                    return false;
            }
            else
            {
                UIAlert.Alert.OpenAlert(Localization.Localize("Store_transaction_fail"), null);
            }
            
            // Saves right after starting the request, before any asynchronous callback has run.
            Save();
            
            return true;
        }
        else
            return false;
    }
    
    public override void OnVirtualGoodPurchaseSucceed()
    {
        UIAlert.Alert.Close();
        // Success is read from a static flag on ApplicasaHandlers rather than from a parameter.
        if (ApplicasaHandlers.purchaseVirtualGoodStatus)
            OnBuy();
        else
            UIAlert.Alert.OpenAlert(Localization.Localize("Store_transaction_fail"), null);
        
        base.OnVirtualGoodPurchaseSucceed();
    }
    
    public override void OnVirtualGoodGiveSucceed()
    {
        if (ApplicasaHandlers.giveVirtualGoodStatus)
            OnBuy();
        
        base.OnVirtualGoodGiveSucceed();
    }
    
    public virtual void OnVirtualCurrencyPurchased()
    {
        UIAlert.Alert.Close();
        // On success OnBuy is not called, so the offer amounts are not granted here; a balance
        // update is requested and listeners are notified directly.
        if (ApplicasaHandlers.purchaseVirtualCurrencyStatus)
        {
            SetAnalytics();
            
            ApplicasaActionMgr.Do(ApplicasaActions.UpdateBalance());
            if (EventPurchaseBought != null)
                EventPurchaseBought(this);
        }
        else
            UIAlert.Alert.OpenAlert(Localization.Localize("Store_transaction_fail"), null);
    }
    
    private void SetAnalytics()
    {
        AnalyticsMgr.LogEventWithParameter("FlowerPack_OnBuy", "id", id);
        // Only the first paying purchase for a user logs the paying-user events.
        if (!GlobalConfig.IsPayingUser())
        {
            GlobalConfig.SetPayingUser();
            AnalyticsMgr.LogEvent("Paying users", false);
            
            // deal with timing
            int currentTiming = (int)Time.time;
            // Buckets seconds since start into 300-second ranges: a Time.time of 742 gives _time 2
            // and the label "[600,900[", where the reversed closing bracket marks the end as
            // excluded.
            int _sizeTimecode = 300; // 5 minutes time code (60 * 5)
            int _time = (int)(currentTiming / _sizeTimecode);
            int _beginTimecode = (int) (_time * _sizeTimecode);
            int _endTimecode = (int)((_time + 1) * _sizeTimecode);
            string _timecode = string.Format("[{0},{1}[", _beginTimecode, _endTimecode);
            AnalyticsMgr.LogEventWithParameter("Time before first pay", "range", _timecode);
        }
    }
    
    public void OnAmazonIAPPurchased()
    {
        SetAnalytics();
        
        // Only grants one unit of the matching Applicasa virtual good, with no completion callback
        // passed; the offer amounts are not given here.
        if (AmazonItem != null && virtualGood != null)
        {
            ApplicasaActionMgr.Do(ApplicasaActions.GiveVirtualGood(virtualGood, 1));
        }
    }
    
    protected override void OnBuy()
    {
        // Keys other than diamond and money, such as flower, are skipped.
        foreach (KeyValuePair<ECurrency, int> pair in offer)
        {
            if (pair.Key == ECurrency.diamond)
                ApplicasaMgr.GiveVirtualCurrency(pair.Value, Applicasa.Currency.SecondaryCurrency);
            else if (pair.Key == ECurrency.money)
                ApplicasaMgr.GiveVirtualCurrency(pair.Value, Applicasa.Currency.MainCurrency);
        }
        
        if(EventPurchaseBought != null)
            EventPurchaseBought(this);
    }

    public override bool Bought
    {
        get
        {
            return false;
        }
    }
    
    public void OnStoreKitRestored()
    {
        SetAnalytics();
        
        // in case of local backup failed
        if (virtualGood != null && virtualGood.VirtualGoodUserInventory < virtualGood.VirtualGoodMaxForUser)
        {
            Debug.Log(virtualGood.VirtualGoodTitle + " possessed : " + virtualGood.VirtualGoodUserInventory.ToString());
            ApplicasaActionMgr.Do(ApplicasaActions.GiveVirtualGood(virtualGood, 1));
        }
        else if (virtualGood != null && !Bought)
        {
            RecoverPurchase();
        }
    }
    
    /// <summary>
    /// Reapplies a restored purchase by replaying OnBuy.
    /// </summary>
    public virtual void RecoverPurchase()
    {
        Debug.Log("Recovering : " + id);
        OnBuy();
    }
}

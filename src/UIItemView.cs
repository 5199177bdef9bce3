/*
 * Renders one shop good as a carousel tile. Assigning Item marks the view dirty, and the next
 * Update rebuilds the tile through UpdateView. UpdateView resets every overlay, then picks the
 * icon, background color, price text and lock state from the good's subtype and from its Available
 * and Bought flags. While a Purchase is assigned, the view listens to PurchaseMgr.EventIAPloaded
 * so that newly loaded store data redraws it. OnDestroy removes that subscription.
 */
using UnityEngine;
using System;

public class UIItemView : UICarousselElement
{
    public UISprite promo;
	public UILabel equipped;
    public UILabel price;
    public UISprite icon;
    public UISprite background;
    public UISprite currency;
    public UISprite lock_;
    public UISprite new_;
    public UISprite full;
    public UISprite fullBackground;
    public UILabel  fullLabel;
    public UILabel  stock;
	public UISprite currencyBackground;
	public UILabel quantity;

    public UISprite boxBackground;
    public UISprite boxBackgroundOut;
    public UISprite circleOut;
    public UISprite stockBackground;
    public UITweener upgradeTween;
    public GameObject stockObj;
    public GameObject levels;

    public Color upgradeColor;
    public Color skillColor;
    public Color consumableColor;
    public Color petColor;
    public Color hatColor;
    public Color purchaseColor;
    public Color equipColor;
    public Color colorLock;
    public Color priceColorWrong;
    public Color priceColor;

    private bool lastVisit;

    private ShopGood _item;

    private bool dirty = false;
    /// <summary>
    /// The old Purchase is unsubscribed before the field is replaced, so a reused tile drops the
    /// handler for a good it no longer shows.
    /// </summary>
    public ShopGood Item
    {
        get { return _item; }
        set 
        { 
            if (_item is Purchase)
                PurchaseMgr.EventIAPloaded -= OnPurchaseLoaded;

            _item = value;

            if (_item is Purchase)
                PurchaseMgr.EventIAPloaded += OnPurchaseLoaded;
            dirty = true;
        }
    }

    public Color boxBackgroundColor;
    private Color boxBackgroundOutColor;
    private Color currencyBackgroundColor;
    private Color stockBackgroundColor;
    private Color currentBackgroundColor;

    protected override void Awake()
    {
        // These inspector colors are captured before anything tints the sprites, because
        // DisableSprites grays every child sprite and EnableSprites needs the originals to
        // restore.
        currencyBackgroundColor = currencyBackground.color;
        stockBackgroundColor = stockBackground.color;

        base.Awake();
    }

    private void EnableSprites()
    {

        // Every child sprite is whitened first and then given its specific color; the later
        // assignments must come after this loop or they would be overwritten.
        foreach (UISprite sprite in GetComponentsInChildren<UISprite>())
            sprite.color = Color.white;

        boxBackground.color = circleOut.color = boxBackgroundColor;

        // currentBackgroundColor holds whatever UpdateView's most recent subtype branch chose.
        background.color = currentBackgroundColor;
        currencyBackground.color = currencyBackgroundColor;
        stockBackground.color = stockBackgroundColor;

        full.color = fullBackground.color = fullLabel.effectColor = Color.green;

    }

    private void DisableSprites()
    {
        foreach (UISprite sprite in GetComponentsInChildren<UISprite>())
            sprite.color = Color.gray;

        background.color = colorLock;
        boxBackground.color = circleOut.color = colorLock;
    }

    protected override void Update()
    {
        // dirty is cleared only at the end of UpdateView, so at most one rebuild runs per frame,
        // whatever number of changes came in.
        if (dirty)
            UpdateView();

        base.Update();
    }

    void OnDestroy()
    {
        if (_item is Purchase)
            PurchaseMgr.EventIAPloaded -= OnPurchaseLoaded;
    }

    void OnPurchaseLoaded()
    {
        dirty = true;
    }

    public void UpdateView()
    {
        new_.alpha = 1;
        new_.enabled = false;
        currency.enabled = true;
        currencyBackground.enabled = true;

        equipped.enabled = false;
        quantity.enabled = false;

        stockObj.SetActive(false);

        full.enabled = fullBackground.enabled = fullLabel.enabled = false;

        // Passing -1 for both arguments hides all level checkboxes: i <= -1 and -1 >= i are false
        // for every index.
        SetLevel(-1, -1);


        price.color = Item.Affordable ? priceColor : priceColorWrong;

        currency.spriteName = "icon_" + Item.Currency.ToString();

        price.enabled = true;
        if (Item.Bought)
        {
            EnableSprites();
             
            // After purchase, consumables and pets keep their price visible; every other bought
            // good hides the price and currency.
            if (!(Item is PetItem) && !(Item is Item))
                price.enabled = currency.enabled = currencyBackground.enabled = false;
        }
        else
        {
			price.enabled = currency.enabled = currencyBackground.enabled = true;
        }

        promo.enabled = Item.IsPromo;

        // PetItem is excluded here so that pets reach the PetItem branch further down instead of
        // getting the consumable icon.
        if (Item is Item && !(Item is PetItem))
        {
            icon.spriteName = "consumable/icon_" + Item.id.ToLower();
            currentBackgroundColor = consumableColor;
        }
        else if (Item is Purchase)
        {
            if (Item is WorldPurchase)
                icon.spriteName = "icon_purchase_" + Item.id.ToString();
            else if (Item is UltimateItem)
                icon.spriteName = "purchases/icon_ultimate_item";
            else
                icon.spriteName = "purchases/icon_purchase_" + Item.id.ToString();

            currentBackgroundColor = purchaseColor;
            currency.enabled = false;
        }
        else if (Item is Hat)
        {
			icon.spriteName = "hat/icon_custom_"+ Item.id ;
			currentBackgroundColor = hatColor;

            // A saved value of 1 counts as visited. The new badge shows when Available differs
            // from it; for example, an available hat with no saved key gives true != false, so the
            // badge appears.
            if (SaveGame.HasKey("shopvisit_hat_" + Item.id))
                lastVisit = SaveGame.GetInt("shopvisit_hat_" + Item.id) == 1;
            else
                lastVisit = false;

            bool isnew = Item.Available != lastVisit;

            if (isnew)
                new_.enabled = true;

			if (CustomsMgr.EquipedHat == Item)
			{
				full.enabled = true;
                fullBackground.enabled = true;
                fullBackground.color = full.color = equipColor;
                equipped.enabled = true;
            }
        }
        else if (Item is PetItem)
        {
            if (SaveGame.HasKey("shopvisit_pet_" + Item.id))
                lastVisit = SaveGame.GetInt("shopvisit_pet_" + Item.id) == 1;
            else
                lastVisit = false;

            bool isnew = Item.Available != lastVisit;

            if (isnew)
                new_.enabled = true;

            icon.spriteName = "pet/icon_" + Item.id;
            currentBackgroundColor = petColor;
        }

        // Purchases show the store's localized price string; other goods show their price
        // truncated to an int and formatted.
        if (Item.Available || Item.Bought)
        {
            if(!(Item is Purchase))
                price.text = TextFormatter.FormatNumber((int)Item.Price);
            else
                price.text = (Item as Purchase).localPrice;

            EnableSprites();
            lock_.enabled = false;
        }
        else
        {
            // Locked purchases show no price and no lock icon. Other locked goods show their
            // requirement text, with the requirement icon placed in the currency slot.
            if (Item is Purchase)
            {
                currency.enabled = false;
                currencyBackground.enabled = false;
                price.text = string.Empty;
                lock_.enabled = false;
            }
            else
            {
                price.text = Item.Requirement;
                currency.spriteName = Item.RequirementIcon;
                lock_.enabled = true;
            }
            
            DisableSprites();
        }

        icon.MakePixelPerfect();
        currency.MakePixelPerfect();
        Refresh();

        dirty = false;
    }
    
    /// <summary>
    /// Check i is shown when i &lt;= maxLevel and ticked when i &lt;= level. For example, level 1
    /// with maxLevel 2 shows checks 0–2, ticks 0 and 1, and hides check 3 onward.
    /// </summary>
    private void SetLevel(int level, int maxLevel)
    {
        UICheckbox[] checks = levels.GetComponentsInChildren<UICheckbox>();

        for (int i = 0; i < checks.Length; i++)
        {
            checks[i].enabled = i <= maxLevel;            

            foreach (UISprite sprite in checks[i].GetComponentsInChildren<UISprite>())
            {
                sprite.enabled = checks[i].enabled;
                checks[i].checkSprite.color = Color.white;
            }
            checks[i].checkSprite.enabled = level >= i;
        }
    }

    public void OnUpgradePressed()
    {
        // Buy runs first and dirty is set afterwards, so the redraw on the next Update reflects
        // the purchase.
        Item.Buy();

        dirty = true;

        upgradeTween.Reset();
        upgradeTween.Play(true);
    }

    public void ValidPurchase()
    {
        // Same redraw and tween as OnUpgradePressed, but without calling Buy.
        dirty = true;

        upgradeTween.Reset();
        upgradeTween.Play(true);
    }
}

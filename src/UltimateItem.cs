/*
 * A one-time purchase: it counts as bought once its Applicasa virtual good has inventory, and can
 * be bought only before that.
 */
using UnityEngine;

public class UltimateItem : Purchase
{
    public UltimateItem()
    {
    }
    
    protected override void OnBuy()
    {        
        base.OnBuy();
    }

    public override bool Bought
    {
        get
        {
            return (virtualGood != null && virtualGood.VirtualGoodUserInventory > 0);
        }
    }
    
    public override bool Buyable
    {
        get
        {
            return !Bought;
        }
    }
}

/*
 * A purchase that unlocks every level of one world, looked up by worldId through LevelsMgr. Its
 * availability, ownership and texts are all derived from whether that world still has locked
 * levels.
 */
using System;
using UnityEngine;

public class WorldPurchase : Purchase
{
    public WorldPurchase()
    {
    }
    
    public string worldId;
    
    public override bool Available
    {
        get
        {
            // Needs a store product, or the editor, and also a world with at least one locked
            // level, so a finished or unknown world is unavailable.
            if ((virtualGood != null && !string.IsNullOrEmpty(virtualGood.Product.ProductIdentifier)) ||
                (AmazonItem != null) ||
                Application.isEditor)
            {
                World world = LevelsMgr.GetWorldById(worldId);
                if (world != null)
                {
                    Level level = world.levels.Find(delegate(Level l)
                    {
                        return l.Locked;
                    });
                    if (level != null)
                        return true;
                }
            }
            return false;
        }
    }
    
    public override bool Bought
    {
        get
        {
            World world = LevelsMgr.GetWorldById(worldId);
            if (world != null)
            {
                Level level = world.levels.Find(delegate(Level l)
                {
                    return l.Locked;
                });
                // Bought means the world exists and has no locked level; an unknown world counts
                // as not bought.
                if (level != null)
                    return false;
                else
                    return true;
            }
            return false;
        }
    }
    
    public override bool Buyable
    {
        get
        {
            return !Bought;
        }
    }
    
    public override string Name
    {
        get
        {
            World world = LevelsMgr.GetWorldById(worldId);
            if (world != null)
                return world.name;
            return string.Empty;
        }
    }
    
    public override string Description
    {
        get
        {
            if ((virtualGood != null) || (AmazonItem != null) || Application.isEditor)
            {
                // Unavailable here means no level is left locked, so the completion text is shown.
                if (Available)
                    return Localization.Localize("shopgood_desc_worldunlock");
                else
                    return Localization.Localize("shopgood_desc_worldcomplete");
            }
            else
                return Localization.Localize("Store_connection");
        }
    }
    
    protected override void OnBuy()
    {
        // Recorded only once, so the world is not listed twice.
        if (!LevelsMgr.worldsBoughtToDisplay.Contains(worldId))
            LevelsMgr.worldsBoughtToDisplay.Add(worldId);
        
        LevelsMgr.UnlockAllWorldById(worldId);
        
        // The base call grants the offer, which loading leaves empty for worlds, and raises
        // EventPurchaseBought.
        base.OnBuy();
    }
}

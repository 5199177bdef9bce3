using System;
using System.Collections.Generic;
using System.Xml; 
using System.Globalization;
using UnityEngine;
    
/// <summary>
/// Upgrade definitions from the bundled XML, with current levels read from the save.
/// </summary>
public static class UpgradesMgr
{
    public static List<Upgrade> Upgrades = new List<Upgrade>();
    
    public delegate void EUpgradesDelegate(EUpgrades value);
    public static event EUpgradesDelegate EventUpgradeLeveled;
    
    public static bool LoadUpgrades()
    {
        // Load library XML file
        UnityEngine.Object xmlFile = Resources.Load("xml/upgrades");
        
        if (xmlFile != null)
        {        
            TextAsset txt = xmlFile as TextAsset;
            
            // Load xml to edit
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            try
            {
                xDoc.LoadXml(txt.text);
            }
            catch (Exception e)
            {
                Debug.LogError("Upgrades : Upgrades XML file could not be read!");
                Debug.LogError(e.Message);
                return false;
            }
            
            // Set correct root of document
            XmlElement root = xDoc.DocumentElement;
            
            if (root.Name == "upgrades")
            {
                // Clear upgrades previously loaded
                Upgrades.Clear();
                // Each node's id must name an EUpgrades value, otherwise Enum.Parse throws and
                // loading stops.
                foreach (XmlNode upgradeNode in root.ChildNodes)
                {
                    Upgrade upgrade = new Upgrade();
                    
                    upgrade.id = upgradeNode.Attributes["id"].Value;
                    if (upgradeNode.Attributes["name"] != null)
                        upgrade.name = upgradeNode.Attributes["name"].Value;
                    else
                        upgrade.name = string.Empty;
                    
                    upgrade.eItem = (EUpgrades)Enum.Parse(typeof(EUpgrades), upgrade.id, true);
                    
                    //readling childs
                    foreach (XmlNode levelNode in upgradeNode.ChildNodes)
                    {
                        UpgradeLevel level = new UpgradeLevel();
                        // Level attributes are read by position: description, cost, currency,
                        // required level, then named float bonuses from the fifth on.
                        level.description = levelNode.Attributes[0].Value;
                        level.cost = int.Parse(levelNode.Attributes[1].Value);
                        string cur = levelNode.Attributes[2].Value;
                        level.currency = (ECurrency)Enum.Parse(typeof(ECurrency), cur, true);
                        level.levelRequiered = int.Parse(levelNode.Attributes[3].Value);
                        
                        for (int i = 4; i < levelNode.Attributes.Count; i++)
                        {
                            level.bonus.Add(levelNode.Attributes[i].Name, float.Parse(levelNode.Attributes[i].Value, CultureInfo.InvariantCulture));
                        }
                        
                        // List index is the level, so the first child is level 0, the starting
                        // state.
                        upgrade.lLevels.Add(level);
                    }
                    
                    Upgrades.Add(upgrade);
                }
                
                // Levels are restored only after all definitions exist; missing keys start at 0.
                foreach (Upgrade upgrade in Upgrades)
                {
                    if (SaveGame.HasKey("upgrade_" + upgrade.id.ToString()))
                        upgrade.level = SaveGame.GetInt("upgrade_" + upgrade.id.ToString());
                    else
                        upgrade.level = 0;
                }
            }
            // Returns true even when the root is not "upgrades", leaving the list unchanged.
            return true;
        }
        else
            Debug.LogWarning("Upgrades xml File not found");
        
        return false;
    }
    
    public static void SaveUpgrades()
    {
        foreach (Upgrade upgrade in Upgrades)
        {
            upgrade.SaveUpgrade();
        }
    }
    
    /// <summary>
    /// Returns the current level of an upgrade.
    /// </summary>
    /// <returns>The upgrade level.</returns>
    /// <param name="item">Item.</param>
    public static int GetUpgradeLevel(EUpgrades item)
    {
        return GetUpgradeByType(item).level;
    }
    
    /// <summary>
    /// Returns the maximum level available for an upgrade.
    /// </summary>
    /// <returns>The max level.</returns>
    /// <param name="item">Item.</param>
    public static int GetMaxLevel(EUpgrades item)
    {
        return GetUpgradeByType(item).GetMaxLevel();
    }
    
    /// <summary>
    /// Gets the current upgrade from upgrades based on type.
    /// </summary>
    /// <returns>The upgrade by type.</returns>
    /// <param name="eItem">E item.</param>
    public static Upgrade GetUpgradeByType(EUpgrades eItem)
    {
        Upgrade up = Upgrades.Find(
            delegate(Upgrade up1)
            {
                return up1.eItem == eItem;
            }
        );
        
        if (up != null)
            return up;
        
        Debug.LogWarning("Upgrade not found : " + eItem.ToString());
        // An unknown type gives a fresh empty upgrade, so callers never get null; its level
        // changes are not kept in the list.
        return new Upgrade();
    }
    
    /// <summary>
    /// Level up an upgrade, does NOT check the cost.
    /// Checks IF the upgrade is already at maximum level.
    /// </summary>
    /// <param name="eItem">E item.</param>
    public static void UpgradeItem(EUpgrades eItem)
    {
        if (IsMaxedOut(eItem))
            return;
        
        Upgrade up = GetUpgradeByType(eItem);
        // Cost is not charged here; callers must spend it before calling.
        up.level++;
        up.SaveUpgrade();
        
        if (EventUpgradeLeveled != null)
            EventUpgradeLeveled(eItem);        
    }
    
    /// <summary>
    /// Returns true if an upgrade can be bought right now (correct price, not maxedout....)
    /// </summary>
    /// <returns><c>true</c>, if an upgrade can be bought, <c>false</c> otherwise.</returns>
    public static bool CanBuyUpgrade()
    {
        foreach (Upgrade upgrade in Upgrades)
        {
            if (IsMaxedOut(upgrade.eItem))
                continue;
            
            // Checks the price of the next level, level + 1.
            if (GlobalConfig.Instance.CanSpend(upgrade.GetLevelCost(upgrade.level+1), upgrade.GetLevelCurrency(upgrade.level+1)))
                return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns the price for an upgrade at a specific level
    /// </summary>
    /// <returns>The price.</returns>
    /// <param name="item">Item.</param>
    /// <param name="level">Level.</param>
    public static int GetPrice(EUpgrades item, int level)
    {
        return GetUpgradeByType(item).GetLevelCost(level);
    }
    
    /// <summary>
    /// Returns the currency for an upgrade at a specific level
    /// </summary>
    /// <returns>The currency.</returns>
    /// <param name="item">Item.</param>
    /// <param name="level">Level.</param>
    public static ECurrency GetCurrency(EUpgrades item, int level)
    {
        return GetUpgradeByType(item).GetLevelCurrency(level);
    }
    
    /// <summary>
    /// Returns the player level required to unlock an upgrade to a specific level
    /// </summary>
    /// <returns>The level requiered.</returns>
    /// <param name="item">Item.</param>
    /// <param name="level">Level.</param>
    public static int GetLevelRequiered(EUpgrades item, int level)
    {
        return GetUpgradeByType(item).GetLevelRequierment(level);
    }
    
    /// <summary>
    /// Returns bonus information based on the current level of an upgrade (active)
    /// Bonus data is stored in a dictionary containing key-value(string-float) pairs
    /// </summary>
    /// <returns>The bonus dictionary.</returns>
    /// <param name="item">Item.</param>
    public static Dictionary<string, float> GetUpgradeActiveBonus(EUpgrades item)
    {
        Upgrade up = GetUpgradeByType(item);
        
        return up.GetLevelBonus(up.level);
    }
    
    /// <summary>
    /// Returns bonus information based on the SELECTED level of an upgrade (inactive)
    /// Bonus data is stored in a dictionary containing key-value(string-float) pairs
    /// </summary>
    /// <returns>The bonus dictionary.</returns>
    /// <param name="item">Item.</param>
    /// <param name="level">Level.</param>
    public static Dictionary<string, float> GetUpgradeBonus(EUpgrades item, int level)
    {
        Upgrade up = GetUpgradeByType(item);
        return up.GetLevelBonus(level);
    }
    
    /// <summary>
    /// Returns true if the upgrade is upgradable (correct price, level, not maxedout ....)
    /// </summary>
    /// <returns><c>true</c>, if upgradable, <c>false</c> otherwise.</returns>
    /// <param name="item">Item.</param>
    public static bool IsUpgradable(EUpgrades item)
    {
        Upgrade up = GetUpgradeByType(item);
        return !IsMaxedOut(item) && IsLevelSufficient(item) && GlobalConfig.Instance.CanSpend(up.GetLevelCost(up.level+1), up.GetLevelCurrency(up.level+1));
    }
    
    /// <summary>
    /// Returns true if the upgrade is at its maximum level
    /// </summary>
    /// <returns><c>true</c>, if max is out, <c>false</c> otherwise.</returns>
    /// <param name="item">Item.</param>
    public static bool IsMaxedOut(EUpgrades item)
    {
        Upgrade up = GetUpgradeByType(item);
        
        return up.level >= up.GetMaxLevel();
    }
    
    /// <summary>
    /// Returns true if the current player's level is sufficient to upgrade to the next level 
    /// </summary>
    /// <returns><c>true</c>, if the level is sufficient, <c>false</c> otherwise.</returns>
    /// <param name="item">Item.</param>
    public static bool IsLevelSufficient(EUpgrades item)
    {
        Upgrade up = GetUpgradeByType(item);
        // Past the last defined level the requirement reads 0, so this passes.
        return GlobalConfig.Instance.PlayerLevel >= up.GetLevelRequierment(up.level+1);
    }
    
    /// <summary>
    /// Returns a description of an upgrade.
    /// </summary>
    /// <returns>The upgrade description.</returns>
    /// <param name="item">Item.</param>
    /// <param name="level">Level.</param>
    public static string GetUpgradeDescription(EUpgrades item, int level)
    {
        Upgrade up = GetUpgradeByType(item);
        return up.GetLevelDescription(level);
    }
}

public class UpgradeLevel
{
    public string description;
    public int cost;
    public ECurrency currency;
    public int levelRequiered;
    public Dictionary<string, float> bonus = new Dictionary<string, float>();
    
    public UpgradeLevel()
    {
        description = string.Empty;
        cost = 0;
        levelRequiered = 0;
    }
}

/// <summary>
/// Upgrade.
/// </summary>
public class Upgrade
{
    public string id;
    public string name;
    public EUpgrades eItem;
    public int level;
    public List<UpgradeLevel> lLevels = new List<UpgradeLevel>();
    
    public Upgrade()
    {
    }
    
    /// <summary>
    /// Gets the max level available for this upgrade.
    /// </summary>
    /// <returns>The max level.</returns>
    public int GetMaxLevel()
    {
        // Level 0 is the first entry, so three entries give a maximum of 2; with no entries it is
        // -1.
        return lLevels.Count-1;
    }
    
    /// <summary>
    /// Gets the level description.
    /// </summary>
    /// <returns>The level description.</returns>
    /// <param name="value">Value.</param>
    public string GetLevelDescription(int value)
    {
        // Only the upper bound is checked; a negative value throws.
        if (lLevels.Count > value)
            return lLevels[value].description;
        
        Debug.LogWarning("Level " + value.ToString() + " does'nt exist, null description.");
        return string.Empty;
    }
    
    /// <summary>
    /// Saves the current upgrade object level.
    /// </summary>
    public void SaveUpgrade()
    {
        // Same key format LoadUpgrades reads back.
        SaveGame.SetInt("upgrade_" + id, level);
    }
    
    /// <summary>
    /// Gets the level bonus.
    /// </summary>
    /// <returns>The level bonus.</returns>
    /// <param name="value">Value.</param>
    public Dictionary<string, float> GetLevelBonus(int value)
    {
        if (lLevels.Count > value)
            return lLevels[value].bonus;
        
        Debug.LogWarning("Level " + value.ToString() + " does'nt exist, returning empty bonus.");
        // A new empty dictionary each call; changes to it are not stored.
        return new Dictionary<string, float>();
    }
    
    /// <summary>
    /// Gets the level cost.
    /// </summary>
    /// <returns>The level cost.</returns>
    /// <param name="value">Value.</param>
    public int GetLevelCost(int value)
    {
        if (lLevels.Count > value)
            return lLevels[value].cost;
        
        Debug.LogWarning("Level " + value.ToString() + " does'nt exist, returning 0 cost.");
        // Out-of-range levels cost 0, which CanSpend may treat as affordable.
        return 0;
    }
    
    /// <summary>
    /// Gets the level currency.
    /// </summary>
    /// <returns>The level currency.</returns>
    /// <param name="value">Value.</param>
    public ECurrency GetLevelCurrency(int value)
    {
        if (lLevels.Count > value)
            return lLevels[value].currency;
        
        Debug.LogWarning("Level " + value.ToString() + " does'nt exist, returning flower currency.");
        return ECurrency.flower;
    }
    
    /// <summary>
    /// Gets the level requierment (player level necesssary).
    /// </summary>
    /// <returns>The level requierment.</returns>
    /// <param name="value">Value.</param>
    public int GetLevelRequierment(int value)
    {
        if (lLevels.Count > value)
            return lLevels[value].levelRequiered;
        
        Debug.LogWarning("Level " + value.ToString() + " does'nt exist, returning 0 levelRequiered.");
        return 0;
    }
}

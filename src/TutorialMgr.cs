/*
 * Parses tutorial definitions from XML nodes. A Tutorial takes its id and one Tip for each
 * non-comment child node, and both types localize their text by adding a prefix to the id.
 */
using System;
using System.Collections.Generic;
using System.Xml; 
using UnityEngine;

public struct Tip
{
    public string id;
    public int minLevel;
    public int maxLevel;
    public List<string> worlds;
    
    public string desc
    {
        get{ return Localization.Localize("tip_" + id); }
    }
    
    public Tip(XmlNode tipNode)
    {
        id = tipNode.Attributes["id"].Value;
        // Missing level bounds default to 0 and 1000.
        if (tipNode.Attributes["minLevel"] != null)
            minLevel = int.Parse(tipNode.Attributes["minLevel"].Value);
        else
            minLevel = 0;
        
        if (tipNode.Attributes["maxLevel"] != null)
            maxLevel = int.Parse(tipNode.Attributes["maxLevel"].Value);
        else
            maxLevel = 1000;
        
        if (tipNode.Attributes["worlds"] != null)
            worlds = new List<string>(tipNode.Attributes["worlds"].Value.ToLower().Replace(" ", string.Empty).Split(','));
        else
            worlds = new List<string>();
    }
}

public struct Tutorial
{
    public string id;
    public List<Tip> tips;
    
    public string desc
    {
        get{ return Localization.Localize("tutorial_" + id); }
    }
    
    public Tutorial(XmlNode tutorialNode)
    {
        id = tutorialNode.Attributes["id"].Value;
        tips = new List<Tip>();
        
        foreach (XmlNode node in tutorialNode.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Comment)
            {
                tips.Add(new Tip(node));
            }
        }
    }
}

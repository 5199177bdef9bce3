/*
 * Reads tip and tutorial entries from the xml/tips resource into shared static lists, which
 * LoadTips must fill before any lookup finds data. GetTipToDisplay filters tips by player level
 * and active world and picks one at random, while GetTutorial finds a tutorial by id.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public static class TipsMgr  {
	
	public static List<Tip> tips = new List<Tip>();
	public static List<Tutorial> tutorials = new List<Tutorial>();

	//-----------------------------------------------------
	
	public static Tutorial GetTutorial(string id)
	{
		// Returns the first tutorial with a matching id, or null when none matches.
		return tutorials.Find( (Tutorial tuto ) => { return tuto.id == id;} );
	}

	//-----------------------------------------------------
	
	public static bool LoadTips()
	{
		UnityEngine.Object xmlDocumentFile = Resources.Load("xml/tips");
		if (xmlDocumentFile != null)
		{
			TextAsset xmlDocumentContents = xmlDocumentFile as TextAsset;
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs or entities named in the XML are not fetched.
			xmlDocument.XmlResolver = null;
	
			try {
				xmlDocument.LoadXml(xmlDocumentContents.text);
			} catch ( Exception e ){
				Debug.LogError("Tips : tips XML file could not be read!");
				Debug.LogError(e.Message);
				return false;
			}
	
			// A different root element loads nothing yet still returns true.
			if ( xmlDocument.DocumentElement.Name == "tips" )
			{
				// Tips are replaced on each load, while tutorials keep accumulating.
				tips = new List<Tip>();
				foreach(XmlNode childNode in xmlDocument.DocumentElement.ChildNodes)
				{
					if ( childNode.NodeType != XmlNodeType.Comment) 
					{
						if ( childNode.Name == "tip")
						{
							tips.Add(new Tip(childNode));
						}
						else if ( childNode.Name == "tutorial")
						{
							tutorials.Add(new Tutorial(childNode));
						}
						
					}

				}
			}
			
			return true;
		}
		else {
			Debug.LogWarning ("Tips xml File not found");
		}

		return false;
	}

	//-----------------------------------------------------
	
	public static Tip GetTipToDisplay()
	{
		List<Tip> goodTips = new List<Tip>(tips.FindAll(delegate(Tip tip) 
		                                                { 
		               								// Both bounds are inclusive, so a tip for levels 3
		               								// to 5 shows at level 5; an empty worlds list
		               								// matches every world.
		               								return (tip.minLevel <= GlobalConfig.Instance.PlayerLevel && tip.maxLevel >= GlobalConfig.Instance.PlayerLevel && (tip.worlds.Count == 0 || tip.worlds.Contains(LevelsMgr.activeWorld.id)));
		}));
		System.Random rng = new System.Random();
		if (goodTips.Count > 0)
		{
			Debug.Log ("Returning tip");
			return goodTips[rng.Next(goodTips.Count)];
		}
		else 
		{
			Debug.LogWarning ("No Tip Found");
			return new Tip();
		}
	}

}

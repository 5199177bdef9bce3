/*
 * Draws a bare level picker with IMGUI. Awake forces a garbage collection and fills the list of
 * scene names. Each OnGUI pass draws a box sized to that list, with one button per scene that
 * loads the scene by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMenu : MonoBehaviour {

    Rect rect;
    Texture2D bgTexture;
    float btnH;

    List<string> levels = new List<string>(); 

    void Awake()
    {
        
        System.GC.Collect();
        levels.Clear();
        levels.Add("Inertia_Level_Test"); //0
        levels.Add("ITW_Level_Test"); //1
    }

	void OnGUI () 
	{
        rect = new Rect(10, 10, Screen.width - 20, 90);

        if (bgTexture != null)
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bgTexture);
        
        int nbLevels = levels.Count;
        // Integer division sets the height. Example: a 650 px screen with 2 levels gives 600/2 -
        // 10 = 290, and a box height of 20 + 580 + 30 = 630.
        btnH = ((Screen.height - 50) / nbLevels) - 10;
        rect = new Rect(rect.x, rect.y, rect.width, 20 + nbLevels * btnH + (nbLevels + 1) * 10);
        GUI.Box(rect, string.Empty);

        for (int i = 0; i < nbLevels; i++)
        {
            DrawBtn(i, levels[i]);
        }

	}

    void DrawBtn(int idx, string patternName)
    {
        // Button i starts 30 px below the box top, and each later button is offset by btnH plus a
        // 10 px gap.
        if (GUI.Button(new Rect( rect.x + 10 , rect.y + 30 + (idx * (btnH + 10)) , rect.width - 20, btnH), patternName))
        {
            Application.LoadLevel(patternName);
        }
    }

}

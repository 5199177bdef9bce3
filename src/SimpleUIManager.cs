using UnityEngine;

/// <summary>
/// Opens and closes the screens of the world map by name: a name is the window's prefab, the panel
/// Prefabs/UI/Panels/NAMEPanel, as the windows' own getters load them; "Boosters", the screen before a run,
/// is the loading screen on the run of the active level.
/// </summary>
public static class SimpleUIManager {

	public static UIWindow GetWindow(string name) {
		if(name == "Boosters") {
			UILoadingScreen.levelToLoad = "Start_Pattern";
			return UILoadingScreen.LoadingScreen;
		}
		if(name == "WorldMap") {
			return UIWorldMap.Map;
		}
		foreach(UIWindow window in UIAtlasManager.instance.GetComponentsInChildren<UIWindow>(true)) {
			if(window.name == name + "Panel" || window.name == name + "Panel(Clone)") {
				return window;
			}
		}
		GameObject go = Object.Instantiate(Resources.Load("Prefabs/UI/Panels/" + name + "Panel")) as GameObject;
		return go.GetComponent<UIWindow>();
	}

	public static void OpenWindow(string name) {
		GetWindow(name).Open();
	}

	public static void CloseWindow(string name) {
		GetWindow(name).Close();
	}
}

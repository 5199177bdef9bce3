/*
 * Covers UI building blocks driven by host time and simulated presses. The alert window is tested
 * in its OK, confirmation and loading modes. The atlas manager is tested as it loads atlases and
 * fonts on demand and counts the windows that use them. The fit-size component is tested as it
 * scales a texture to the screen. Window builds an active window whose only dependencies are the
 * given atlas and fonts, so tests can open and close users of shared resources.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UIFoundationTests : HostTest
{
	[Fact]
	public void AlertShowsOneModeAtATimeAndClosesAsEachModeAllows()
	{
		bool closed = false;
		UIAlert.Alert.OpenAlert("Hello", () => closed = true);
		UIAlert alert = UIAlert.Alert;
		// Half a second lets the open transition finish.
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, alert.state);
		Assert.Equal("Hello", alert.label.text);
		Assert.Equal(new[] { true, false, false, false }, new[] { alert.btnOK, alert.btnYes, alert.btnNo, alert.loading }.Select(g => g.activeSelf));
		EngineHost.Press("BtnOK", "OnClick");
		// The close callback runs only after the close transition, not at the press.
		Assert.False(closed);
		EngineHost.Wait(0.5f);
		Assert.True(closed);
		Assert.False(alert.gameObject.activeSelf);

		List<bool> answers = new List<bool>();
		alert.OpenConfirmation("Sure?", answers.Add);
		EngineHost.Wait(0.5f);
		Assert.Equal(new[] { false, true, true }, new[] { alert.btnOK, alert.btnYes, alert.btnNo }.Select(g => g.activeSelf));
		// A press on the panel backdrop leaves a confirmation open.
		EngineHost.Press("AlertPanel", "OnPress", true);
		Assert.Equal(EWindowState.opened, alert.state);
		EngineHost.Press("BtnNo", "OnClick");
		// Yes, pressed after No while the window is already closing, is ignored, so only the first
		// answer (false) is recorded.
		EngineHost.Press("BtnYes", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(new[] { false }, answers);
		Assert.Equal(EWindowState.closed, alert.state);
		alert.OpenConfirmation("Sure?", answers.Add);
		EngineHost.Wait(0.5f);
		EngineHost.Press("BtnYes", "OnClick");
		EngineHost.Wait(0.5f);
		Assert.Equal(new[] { false, true }, answers);

		alert.OpenLoadind("Wait");
		EngineHost.Wait(0.5f);
		Assert.True(alert.loading.activeSelf);
		Assert.False(alert.btnOK.activeSelf || alert.btnYes.activeSelf);
		// Loading mode ignores panel presses as well, and only ForceClose ends it.
		EngineHost.Press("AlertPanel", "OnPress", true);
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.opened, alert.state);
		alert.ForceClose();
		EngineHost.Wait(0.5f);
		Assert.Equal(EWindowState.closed, alert.state);
	}

	static UIWindow Window(string atlas, params string[] fonts)
	{
		GameObject go = EngineHost.NewObject("Window " + atlas);
		UIWindow window = go.AddComponent<UIWindow>();
		window.atlasDependencies = new[] { atlas };
		window.fontDependencies = fonts;
		EngineHost.Activate(go);
		return window;
	}

	[Fact]
	public void AtlasesAndFontsLoadOnFirstUseOnePerFrameAndHideWithTheLastUser()
	{
		UIAtlasManager manager = UIAtlasManager.instance;
		// Everything is unloaded and frames are stepped first, so the loads below start from an
		// empty manager.
		manager.UnloadAll();
		EngineHost.Step(3);
		UIWindow first = Window("Common", "credits"), second = Window("Common", "credits");
		first.Open();
		EngineHost.Step();
		UIAtlas atlas = UIAtlasManager.GetAtlasByName("Common");
		Assert.NotNull(atlas);
		// The atlas is present one step after Open, but the font needs another step, because one
		// resource loads per frame.
		Assert.Null(UIAtlasManager.GetFontByName("credits"));
		EngineHost.Step();
		UIFont font = UIAtlasManager.GetFontByName("credits");
		Assert.Equal("Atlas", atlas.transform.parent.name);
		Assert.Equal("Fonts", font.transform.parent.name);
		Assert.Equal(manager.transform, atlas.transform.parent.parent);

		second.Open();
		EngineHost.Wait(0.5f);
		// The second window reuses the atlas already loaded rather than creating a second copy.
		Assert.Single(Object.FindObjectsOfType<UIAtlas>());
		first.Close();
		EngineHost.Wait(0.5f);
		// One remaining user keeps both the atlas and the font active.
		Assert.True(atlas.gameObject.activeSelf && font.gameObject.activeSelf);
		second.Close();
		EngineHost.Wait(0.5f);
		Assert.False(atlas.gameObject.activeSelf || font.gameObject.activeSelf);

		UIAtlasManager.AddAtlasUsage("loading");
		// A usage removed before any frame passes never causes the atlas to load.
		UIAtlasManager.RemoveAtlasUsage("loading");
		EngineHost.Step(3);
		Assert.Null(UIAtlasManager.GetAtlasByName("loading"));

		Window("Common", "InboxTextWhite").Open();
		EngineHost.Step(3);
		UIFont inbox = UIAtlasManager.GetFontByName("InboxTextWhite");
		Assert.True(atlas.gameObject.activeSelf && inbox.gameObject.activeSelf);
		manager.StartCoroutine(manager.ReloadFonts());
		EngineHost.Step(6);
		UIFont rebuilt = UIAtlasManager.GetFontByName("InboxTextWhite");
		// ReloadFonts replaces the font object with a new one, which is active in the hierarchy.
		Assert.NotSame(inbox, rebuilt);
		Assert.True(rebuilt.gameObject.activeInHierarchy);
	}

	[Fact]
	public void FitSizeStretchesToTheScreenKeepingTheTextureRatio()
	{
		Assert.NotNull(UIAtlasManager.instance);
		GameObject go = EngineHost.NewObject("Background");
		go.AddComponent<UITexture>().mainTexture = new Texture2D(512, 256);
		UIFitSize fit = go.AddComponent<UIFitSize>();
		fit.fitScreenX = true;
		fit.respectRatio = true;
		EngineHost.Activate(go);
		EngineHost.Step();
		// The width of 962 fills the screen, and the height of 481 keeps the texture's 2:1 ratio.
		Assert.Equal(new Vector3(962, 481, 1), go.transform.localScale);
		fit.fitScreenX = false;
		fit.fitScreenY = true;
		fit.respectRatio = false;
		fit.SetSize();
		// Without the ratio rule only Y stretches (to 642), and X keeps the texture's 512.
		Assert.Equal(new Vector3(512, 642, 1), go.transform.localScale);
	}
}

/*
 * ProbeProxy runs when the module loads. It points http_proxy at a loopback server that counts
 * each request and answers 502 or 200 according to ProbeFails, so tests can make the start-up
 * probe fail and count how often it is sent. BackendTest's constructor runs before each test: it
 * clears the static state of the backend and content managers through reflection, reloads the
 * local save and config, and loads the Start scene. Its helpers block, for up to 30 seconds, until
 * a coroutine or the backend action queue finishes. The tests then check initialisation, device
 * login, cloud save and load, highest level, push messages and lives.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The outside site the start-up probes is reached through http_proxy: this server on 127.0.0.1
/// answers in its place (502 while ProbeFails). It is set before anything downloads, so no test
/// reaches an outside address; other 127.0.0.1 servers are left out of the proxy.
/// </summary>
public static class ProbeProxy
{
	/// <summary>
	/// It is volatile because the listener thread reads it while test threads set it.
	/// </summary>
	public static volatile bool ProbeFails;
	/// <summary>
	/// The listener thread increments it with Interlocked, and it keeps growing across the whole
	/// run, so tests compare it with a value read at their start.
	/// </summary>
	public static int Requests;

	[ModuleInitializer]
	internal static void Start()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint to build
		// the proxy address.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
		// The thread is a background thread, so its endless loop does not keep the process alive.
		new Thread(() =>
		{
			// Connections are served one at a time, and each gets a single answer before the using
			// block closes it, as its Connection: close header says.
			while (true)
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream);
					// This skips the request line and headers up to the blank line, or to the end
					// of the stream, where ReadLine gives null; a GET has no body to read.
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					Interlocked.Increment(ref Requests);
					byte[] answer = Encoding.ASCII.GetBytes(ProbeFails ? "HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
					stream.Write(answer, 0, answer.Length);
				}
		}) { IsBackground = true }.Start();
	}
}

/// <summary>Starts the game's static managers afresh for each test, in the start scene with the backend managers.</summary>
public abstract class BackendTest : HostTest
{
	protected BackendTest()
	{
		// Statics outlive each test instance, so everything a test can change is put back here
		// before the next test.
		ProbeProxy.ProbeFails = false;
		Static(typeof(ApplicasaMasterActions), "processing", false);
		ApplicasaMasterActions.saving = false;
		Static(typeof(ApplicasaActionMgr), "queue", new Queue());
		ApplicasaMgr.Initialized = ApplicasaMgr.InitializedWithIAP = false;
		// The instance is cleared here, yet Run and the tests call it afterwards, so they rely on
		// the Start scene, loaded last, to provide a new one.
		ApplicasaMgr.instance = null;
		ApplicasaMgr.virtualCurrencies = null;
		ApplicasaMgr.virtualGoods = null;
		Static(typeof(PurchaseMgr), "loaded", false);
		Static(typeof(ItemsMgr), "items", null);
		Static(typeof(ItemsMgr), "purchases", null);
		Static(typeof(CustomsMgr), "customs", null);
		Static(typeof(LevelsMgr), "worlds", null);
		Static(typeof(LevelsMgr), "EventWorldChanged", null);
		LevelsMgr.ClearLists();
		TipsMgr.tutorials.Clear();
		DeviceInfo.IsAmazon = false;
		// The game service's achievements start over, and the game's copy of them with them.
		MethodInfo add = typeof(PlayGameServices).GetMethod("Add", BindingFlags.Static | BindingFlags.NonPublic);
		foreach (GPGAchievementMetadata a in PlayGameServices.getAllAchievementMetadata()) add.Invoke(null, new object[] { a.achievementId, a.numberOfSteps });
		Static(typeof(AchievementsMgr), "achievementsMetadata", null);
		SaveGame.LoadFromLocal();
		GlobalConfig.Unload();
		Application.LoadLevel(Scenes.Start);
	}

	static void Static(Type type, string name, object value)
	{
		// Only non-public static fields are found; a public field or a mistyped name makes
		// GetField return null, and the call then throws NullReferenceException.
		type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Runs a coroutine on the backend manager until it ends.</summary>
	protected static void Run(IEnumerator routine)
	{
		bool done = false;
		// Then yields the routine first and only afterwards sets done; a routine still running
		// after 30 seconds fails the assertion.
		ApplicasaMgr.instance.StartCoroutine(Then(routine, () => done = true));
		Assert.True(EngineHost.WaitUntil(() => done, 30));
	}

	protected static IEnumerator Then(IEnumerator routine, System.Action end)
	{
		yield return routine;
		end();
	}

	/// <summary>Waits until every queued backend action has run.</summary>
	protected static void Drain()
	{
		bool done = false;
		// This queues an action with no routine, and because queued actions run in order, its
		// callback runs only after every earlier action has finished.
		ApplicasaActionMgr.Do(null, () => done = true);
		Assert.True(EngineHost.WaitUntil(() => done, 30));
	}

	/// <summary>The plain backend initialisation, as the start-up's fallback runs it.</summary>
	protected static void StartBackend()
	{
		ApplicasaActionMgr.Do(Applicasa.Manager.initApplicasa(ApplicasaHandlers.HandleInit));
		Drain();
	}

	protected static Applicasa.User User { get { return Applicasa.User.GetCurrentUser(); } }
}

public class BackendTests : BackendTest
{
	[Fact]
	public void StartUpProbesOnceFallsBackToPlainInitRegistersAndFetchesThenReturnsAtOnce()
	{
		// With the probe failing, start-up has to stop at the connection alert instead of
		// initialising.
		ProbeProxy.ProbeFails = true;
		int before = ProbeProxy.Requests;
		bool done = false;
		ApplicasaMgr.instance.StartCoroutine(Then(ApplicasaMasterActions.Initialize(), () => done = true));
		Assert.True(EngineHost.WaitUntil(() => UIAlert.Alert.state == EWindowState.opened));
		Assert.Equal("No connection to the server. Please check your network and try again.", UIAlert.Alert.label.text);
		// A further second without a press must bring no retry, so exactly one probe has reached
		// the proxy.
		EngineHost.Wait(1);
		Assert.Equal(before + 1, ProbeProxy.Requests);

		ProbeProxy.ProbeFails = false;
		// The press retries with the probe now succeeding; IAP initialisation still fails, so the
		// plain one is used and InitializedWithIAP stays false.
		EngineHost.Press("AlertPanel", "OnPress", true);
		Assert.True(EngineHost.WaitUntil(() => done, 30));
		Assert.Equal(before + 2, ProbeProxy.Requests);
		Assert.True(Logged("Failed to init IAP, trying normal Init"));
		Assert.True(ApplicasaMgr.Initialized);
		Assert.False(ApplicasaMgr.InitializedWithIAP);
		Assert.True(User.UserIsRegistered);
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, User.UserName);
		Assert.Equal(5, ApplicasaMgr.virtualCurrencies.Length);
		Assert.Contains(ApplicasaMgr.virtualGoods, g => g.VirtualGoodTitle == "hat_cowboy");
		Assert.Equal(1, PlayerPrefs.GetInt("ApplicasaInit"));

		// A second Initialize returns at once and sends no third probe.
		Run(ApplicasaMasterActions.Initialize());
		Assert.True(Logged("Already Initialized"));
		Assert.Equal(before + 2, ProbeProxy.Requests);
	}

	[Fact]
	public void DeviceLoginRegistersOrLogsInAnUnregisteredUserAndLeavesARegisteredOne()
	{
		StartBackend();
		Assert.False(User.UserIsRegistered);
		Run(ApplicasaMasterActions.DeviceLogin());
		Assert.True(User.UserIsRegistered);
		Assert.True(ApplicasaHandlers.registerUserStatus);
		// The 40 main currency given here is checked again after the second login.
		ApplicasaMgr.GiveVirtualCurrency(40, Applicasa.Currency.MainCurrency);
		Drain();

		// Deleting current.txt forgets the signed-in user locally, so the next start-up is
		// unregistered again and DeviceLogin logs in to the account made above, whose 40 currency
		// comes back as Flowers.
		File.Delete(Path.Combine(Folder, "Applicasa", "current.txt"));
		StartBackend();
		Assert.False(User.UserIsRegistered);
		Run(ApplicasaMasterActions.DeviceLogin());
		Assert.True(ApplicasaHandlers.deviceLoginStatus);
		Assert.True(Logged("Log to device !"));
		Assert.Equal(40, GlobalConfig.Instance.Flowers);

		Run(ApplicasaMasterActions.DeviceLogin());
		Assert.True(Logged("Already registered device"));
	}

	[Fact]
	public void CloudSaveUploadsTheLocalSaveAndRecordsItsTimeButNotWhenTheLocalSaveFails()
	{
		StartBackend();
		Run(ApplicasaMasterActions.DeviceLogin());
		SaveGame.SetInt("player_level", 7);
		ApplicasaMgr.instance.SaveGame();
		Assert.True(EngineHost.WaitUntil(() => Logged("Saving game done")));
		Assert.StartsWith("http://", User.UserSaveGame);
		Assert.True((DateTime.UtcNow - User.UserSaveTime).TotalSeconds < 60);
		byte[] uploaded = null;
		// The comparison that follows expects the callback to have run before GetCachedData
		// returns.
		Applicasa.FileCache.GetCachedData(User.UserSaveGame, (ok, e, bytes) => uploaded = Applicasa.FileCache.GetByteArray(bytes));
		Assert.Equal(SaveGame.lastSaveBytes, uploaded);
		string url = User.UserSaveGame;
		Applicasa.User.Login(User.UserName, "password", (ok, e, id, a) => Assert.True(ok));
		Assert.Equal(url, User.UserSaveGame);

		// A directory now stands where the save file was, so the local save fails; the log is
		// cleared so that the failure message found comes from this run.
		File.Delete(Path.Combine(Folder, "savegame.sgb"));
		Directory.CreateDirectory(Path.Combine(Folder, "savegame.sgb"));
		EngineHost.Log.Clear();
		Run(ApplicasaMasterActions.SavingGame());
		Assert.True(Logged("Save Failed !"));
		Assert.Equal(url, User.UserSaveGame);
	}

	static void Upload(string text, string ext, DateTime time)
	{
		User.UploadFile(Encoding.UTF8.GetBytes(text), Applicasa.Fields.UserSaveGame, Applicasa.AMAZON_FILE_TYPES.TEXT, ext, (ok, e, id, a) => { });
		// The time is set after the upload, so the time a test passes is the one LoadGame sees.
		User.UserSaveTime = time;
	}

	[Fact]
	public void LoadGameTakesTheNewerSaveInItsFormatThenHandsTheGoodsToTheManagers()
	{
		StartBackend();
		Run(ApplicasaMasterActions.DeviceLogin());
		// The local save goes 3, then 9, whose bytes are uploaded, then 3 again, leaving 3 locally
		// and 9 online.
		SaveGame.SetInt("player_level", 3);
		SaveGame.Save();
		SaveGame.SetInt("player_level", 9);
		SaveGame.Save();
		byte[] online = SaveGame.lastSaveBytes;
		User.UploadFile(online, Applicasa.Fields.UserSaveGame, Applicasa.AMAZON_FILE_TYPES.TEXT, ".sgb", (ok, e, id, a) => { });
		SaveGame.SetInt("player_level", 3);
		SaveGame.Save();
		// The online save, dated an hour ahead, is the newer one, so loading gives 9 and hands the
		// goods and currency to the managers.
		User.UserSaveTime = DateTime.UtcNow.AddHours(1);
		Run(ApplicasaMasterActions.LoadGame());
		Assert.Equal(9, GlobalConfig.Instance.PlayerLevel);
		Assert.NotNull(CustomsMgr.GetCustomById("hat_cowboy").virtualGood);
		Assert.NotNull(ItemsMgr.GetItemById("pet_heart").virtualGood);
		Assert.NotNull(PurchaseMgr.GetPurchaseById("ultimate").virtualGood);
		Assert.NotNull(PurchaseMgr.GetPurchaseById("passionate").virtualCurrency);

		// A .txt upload holds plain key=value lines; here it sets level 4 and two lives.
		Upload("player_level=4\nlives=2\n", ".txt", DateTime.UtcNow.AddHours(1));
		Run(ApplicasaMasterActions.LoadGame());
		Assert.Equal(4, GlobalConfig.Instance.PlayerLevel);
		Assert.Equal(2, SaveGame.GetInt("lives"));

		// An online save an hour old loses, and the expected 3 is the last level saved locally,
		// not the 4 loaded a step earlier.
		Upload("player_level=5\n", ".txt", DateTime.UtcNow.AddHours(-1));
		Run(ApplicasaMasterActions.LoadGame());
		Assert.True(Logged("Local Save Game more recent or Offline"));
		Assert.Equal(3, GlobalConfig.Instance.PlayerLevel);
	}

	static string Highest(string levelId)
	{
		IEnumerator routine = ApplicasaActions.SetHighestProgress(levelId);
		// MoveNext runs the routine to its end on this thread, so anything it yields is skipped,
		// not waited on.
		while (routine.MoveNext()) { }
		return User.UserHighestLevel;
	}

	[Fact]
	public void HighestLevelKeepsTheFurthestMainLevelWithBossAboveNumbersAndEndsAtTheLastBonus()
	{
		StartBackend();
		// Traced: 1_3 is kept; 1_boss beats it, and neither 1_9 nor the bonus 2_b1 replaces
		// 1_boss; 2_1 does, and 1_5 after it changes nothing.
		Assert.Equal("1_3", Highest("1_3"));
		Assert.Equal("1_boss", Highest("1_boss"));
		Assert.Equal("1_boss", Highest("1_9"));
		Assert.Equal("1_boss", Highest("2_b1"));
		Assert.Equal("2_1", Highest("2_1"));
		Assert.Equal("2_1", Highest("1_5"));
		// With 2_x stored, 1_2 replaces it; 4_b3 is then taken, and 4_boss leaves 4_b3 in place.
		User.UserHighestLevel = "2_x";
		Assert.Equal("1_2", Highest("1_2"));
		Assert.Equal("4_b3", Highest("4_b3"));
		Assert.Equal("4_b3", Highest("4_boss"));
	}

	[Fact]
	public void PushMessagesAreLoggedOnceAndClearedAndQuittingEndsTheSession()
	{
		StartBackend();
		// Each line is tab-separated, with the message first and the badge count second, as the
		// logged text checked below shows.
		File.WriteAllLines(Path.Combine(Folder, "Applicasa", "push.txt"), new[] { "Lives are full\t1\tlives\t10:00", "Come back\t2\tvisit\t11:00" });
		EngineHost.Step(3);
		Assert.Single(EngineHost.Log.FindAll(l => l.Contains("you have 2 :messages")));
		Assert.True(Logged("message : Come back\nbadge : 2"));
		Assert.Equal(0, Applicasa.PushNotification.PendingNotificationCount());

		EngineHost.SendToAll("OnApplicationQuit");
		Assert.True(Logged("Applicasa session ended"));
		Assert.Null(User);
	}

	[Fact]
	public void LivesComeBackOneAnIntervalUpToTheMaximumAndSurviveASave()
	{
		SaveGame.SetInt("lives", 2);
		SaveGame.SetString("next_life_time", DateTime.UtcNow.AddSeconds(1).Ticks.ToString());
		GlobalConfig.Init();
		GlobalConfig config = GlobalConfig.Instance;
		Assert.Equal(2, config.Lives);
		Assert.InRange(config.SecondsToNextLife, 0.01f, 1f);
		// The time to full is the sub-second wait plus whole recharge intervals, and two intervals
		// means the lives are three short of a maximum of five.
		Assert.InRange(config.SecondsToMaxLives, 2 * GlobalConfig.LIFE_RECHARGE_SECONDS, 2 * GlobalConfig.LIFE_RECHARGE_SECONDS + 1f);
		// Lives follow the wall clock, so a real 1.1 s sleep passes next_life_time: a third life
		// arrives and the next one is almost a full interval away.
		Thread.Sleep(1100);
		Assert.Equal(3, config.Lives);
		Assert.InRange(config.SecondsToNextLife, GlobalConfig.LIFE_RECHARGE_SECONDS - 1, GlobalConfig.LIFE_RECHARGE_SECONDS);

		// Lives and MaxLives must survive Save and LoadFromLocal; RechargeLives then fills up to
		// the new maximum of 6.
		config.Lives = 1;
		config.MaxLives = 6;
		SaveGame.Save();
		SaveGame.LoadFromLocal();
		GlobalConfig.Init();
		Assert.Equal(1, GlobalConfig.Instance.Lives);
		Assert.Equal(6, GlobalConfig.Instance.MaxLives);
		GlobalConfig.Instance.RechargeLives();
		Assert.Equal(6, GlobalConfig.Instance.Lives);
		Assert.Equal(0, GlobalConfig.Instance.SecondsToMaxLives);
	}
}

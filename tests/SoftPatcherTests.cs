/*
 * Tests the start scene's SoftPatcher against an HttpListener on a free loopback port that serves
 * proxy.xml, fileSize.xml and LZMA-packed bundles whose content comes from the file name, so each
 * unpacked file can be compared with Content. The faults map lets a test make the server answer
 * 404, cut the body, list a wrong size or never answer, and requests records each file name asked
 * for. Patch starts AutoPatch and waits for the patcher and for every logged download to finish.
 * One test uses a raw TcpListener to send hand-written headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SharpCompress.Compressors.LZMA;
using UnityEngine;
using Xunit;

/// <summary>The soft patcher of the start scene against a patch server on 127.0.0.1 that the test runs.</summary>
public class SoftPatcherTests : HostTest
{
	/// <summary>
	/// Sent as the proxy's PatchId, and the name of the patch folder under SoftPatches.
	/// </summary>
	const string PatchId = "1.0-7";
	readonly HttpListener server = new HttpListener();
	readonly string url;
	// File name -> what the server does wrong with it: "404", "short" (body cut), "size" (wrong size listed), "hold" (no answer).
	readonly Dictionary<string, string> faults = new Dictionary<string, string>();
	/// <summary>
	/// Filled from server tasks, so every access takes its lock.
	/// </summary>
	readonly List<string> requests = new List<string>();
	SoftPatcher patcher;
	List<string> files;

	/// <summary>WWW's HttpClient takes http_proxy from the environment when it first sends: keep 127.0.0.1 off any proxy.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void BypassProxyForLoopback()
	{
		// An existing bypass list is extended rather than replaced; the result is always written
		// to the lowercase name.
		string bypass = Environment.GetEnvironmentVariable("no_proxy") ?? Environment.GetEnvironmentVariable("NO_PROXY");
		Environment.SetEnvironmentVariable("no_proxy", string.IsNullOrEmpty(bypass) ? "127.0.0.1" : bypass + ",127.0.0.1");
	}

	public SoftPatcherTests()
	{
		// Port 0 below lets the OS pick a port, which is released and then taken up by the
		// listener.
		url = "http://127.0.0.1:" + FreePort();
		server.Prefixes.Add(url + "/");
		server.Start();
		// Serve keeps accepting requests in the background until Dispose closes the listener.
		Task.Run(Serve);
		// Loading the Start scene is what creates SoftPatcher.Instance.
		Application.LoadLevel(Scenes.Start);
		patcher = SoftPatcher.Instance;
		patcher.settings.LoadXml("<Settings><Setting Name='ServerUrl' Value='" + url + "'/></Settings>");
		// The expected packed names, such as "Android_World1_hd-ETC1.bundle.7z", taken from the
		// patcher's own schema.
		files = patcher.GetFinalFileNames(patcher._schemaXml.text);
	}

	public override void Dispose()
	{
		// Closing the listener makes the pending GetContextAsync throw, which ends Serve.
		server.Close();
		base.Dispose();
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>
	/// 200 copies of a line holding the name, so every file has distinct, compressible content.
	/// </summary>
	static byte[] Content(string file) { return Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("bundle " + file + "\n", 200))); }

	/// <summary>The patch file format: 5 LZMA property bytes, the unpacked length (8 bytes), the LZMA data.</summary>
	static byte[] Pack(byte[] data)
	{
		MemoryStream packed = new MemoryStream();
		byte[] properties;
		using (LzmaStream lzma = LzmaStream.Create(new LzmaEncoderProperties(false, 1 << 16), false, packed))
		{
			lzma.Write(data, 0, data.Length);
			// packed is read only after the using block disposes the LZMA stream, once the
			// compressed data has been written out.
			properties = lzma.Properties;
		}
		// For example, 5 property bytes, then the length as an 8-byte long in the machine's byte
		// order, then the data.
		return properties.Concat(BitConverter.GetBytes((long)data.Length)).Concat(packed.ToArray()).ToArray();
	}

	async Task Serve()
	{
		try
		{
			while (true)
			{
				HttpListenerContext context = await server.GetContextAsync();
				// Each request gets its own task, so a held request does not block the others.
				_ = Task.Run(() => Answer(context));
			}
		}
		catch (Exception) { }
	}

	void Answer(HttpListenerContext context)
	{
		// Only the last path segment counts, so "/patches/1.0/x.bundle.7z" is looked up as
		// "x.bundle.7z".
		string name = Path.GetFileName(context.Request.Url.AbsolutePath);
		lock (requests) requests.Add(name);
		string fault;
		faults.TryGetValue(name, out fault);
		// Returns without closing, so the client keeps waiting.
		if (fault == "hold") return;
		if (fault == "404") { context.Response.StatusCode = 404; context.Response.Close(); return; }
		byte[] body;
		// The placeholders are left for the patcher to fill in; the PatchUrl expected later shows
		// that GameVersion becomes "1.0".
		if (name == "proxy.xml")
			body = Encoding.UTF8.GetBytes("<Proxy PatchUrl='{ServerUrl}/patches/{GameVersion}' PatchId='" + PatchId + "'/>");
		else if (name == "fileSize.xml")
			body = Encoding.UTF8.GetBytes("<Files>" + string.Concat(files.Select(f => string.Format("<File filename='{0}' size='{1}'/>",
				f.Replace(".7z", ""), Content(f).Length + (faults.ContainsKey(f) && faults[f] == "size" ? 1 : 0)))) + "</Files>");
		else
			body = Pack(Content(name));
		// The full length is announced even for "short", so the client can notice the missing
		// half.
		context.Response.ContentLength64 = body.Length;
		if (fault == "short")
		{
			context.Response.OutputStream.Write(body, 0, body.Length / 2);
			context.Response.OutputStream.Flush();
			context.Response.Abort();
			return;
		}
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	void Patch()
	{
		// Cleared so that request counts cover only this run.
		lock (requests) requests.Clear();
		patcher.StartCoroutine(patcher.AutoPatch());
		Assert.True(EngineHost.WaitUntil(() => !patcher.IsPatching, 20));
		// Downloads started before an error go on after AutoPatch has stopped: wait for their ends.
		Assert.True(EngineHost.WaitUntil(DownloadsEnded));
	}

	static bool DownloadsEnded()
	{
		int open = 0;
		lock (EngineHost.Log)
			foreach (string l in EngineHost.Log)
				if (l.StartsWith("Download File ")) open += l.Contains(" done in ") ? -1 : 1;
		return open == 0;
	}

	string InPatch(string file) { return Path.Combine(Folder, "SoftPatches", PatchId, file); }

	[Fact]
	public void PatchingDownloadsUnpacksChecksAndHandsThePatchToTheBundleManager()
	{
		string old = Path.Combine(Folder, "SoftPatches", "0.9-3");
		Directory.CreateDirectory(old);
		// These two names show the Android and HD-ETC1 choices the schema yields.
		Assert.Contains("Android_World1_hd-ETC1.bundle.7z", files);
		Assert.Contains("Android_Texts_en.bundle.7z", files);

		Patch();

		Assert.True(patcher.IsReady && patcher.IsComplete && !patcher.IsError);
		// An earlier patch folder is removed.
		Assert.False(Directory.Exists(old));
		foreach (string f in files)
		{
			Assert.Equal(Content(f), File.ReadAllBytes(InPatch(f.Replace(".7z", ""))));
			Assert.False(File.Exists(InPatch(f)));
		}
		// One request per bundle plus proxy.xml and fileSize.xml.
		Assert.Equal(files.Count + 2, requests.Count);
		Assert.Equal(url + "/patches/1.0", patcher.PatchUrl);
		Assert.Equal(Folder + "/SoftPatches/" + PatchId + "/", patcher.PatchFolder);
		// The patch version, URL and folder are stored in PlayerPrefs.
		Assert.Equal(("1.0", patcher.PatchUrl, patcher.PatchFolder), (PlayerPrefs.GetString("patchVersion"), PlayerPrefs.GetString("patchUrl"), PlayerPrefs.GetString("patchFolder")));
		Assert.True(patcher.IsGamePatched());
		Assert.Equal((patcher.PatchUrl, patcher.PatchFolder), (AssetBundleManager.AssetBundlesUrl, AssetBundleManager.AssetBundlesFolder));

		AssetBundleManager.UnloadAll();
		// A bundle loads from the patch folder with the unpacked bytes.
		patcher.StartCoroutine(AssetBundleManager.Load("Android_World1_hd-ETC1"));
		Assert.True(EngineHost.WaitUntil(() => AssetBundleManager.IsLoaded("Android_World1_hd-ETC1")));
		Assert.Equal(Content("Android_World1_hd-ETC1.bundle.7z"), AssetBundleManager.Get("Android_World1_hd-ETC1").bytes);
		AssetBundleManager.UnloadAll();
	}

	[Fact]
	public void ADownloadReadsHeadersInAnyCaseRepeatedOrWithoutAColonAndFailsWhenTheyAreCutShort()
	{
		TcpListener raw = new TcpListener(IPAddress.Loopback, 0);
		raw.Start();
		byte[] body = Pack(Content("a"));
		// The first answer has lowercase and repeated headers and a header with no colon; the
		// second ends after the status line, before any headers.
		Queue<byte[]> answers = new Queue<byte[]>(new[] {
			Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nset-cookie: a=1\r\nset-cookie: b=2\r\nX-Note\r\ncontent-length: " + body.Length + "\r\n\r\n").Concat(body).ToArray(),
			Encoding.ASCII.GetBytes("HTTP/1.1 200 OK") });
		Task.Run(() =>
		{
			// One queued answer per connection, each sent after the request's blank line.
			while (answers.Count > 0)
				using (TcpClient client = raw.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					string request = "";
					while (!request.EndsWith("\r\n\r\n")) request += (char)stream.ReadByte();
					stream.Write(answers.Dequeue());
				}
		});
		string rawUrl = "http://127.0.0.1:" + ((IPEndPoint)raw.LocalEndpoint).Port + "/";
		Directory.CreateDirectory(InPatch(""));

		patcher.StartCoroutine(patcher.DownloadFile(rawUrl + "a.bundle.7z", InPatch("a.bundle.7z")));
		Assert.True(EngineHost.WaitUntil(DownloadsEnded));
		Assert.Null(patcher.PatchingError);
		Assert.Equal(Content("a"), File.ReadAllBytes(InPatch("a.bundle")));

		patcher.StartCoroutine(patcher.DownloadFile(rawUrl + "b.bundle.7z", InPatch("b.bundle.7z")));
		Assert.True(EngineHost.WaitUntil(DownloadsEnded));
		Assert.Equal("A problem has been encontered.", patcher.PatchingError);
		Assert.True(Logged("Connection closed before all headers were received"));
		raw.Stop();
	}

	[Fact]
	public void AlreadyPatchedTakesTheStoredPatchWithoutDownloading()
	{
		// A stored patch for version 1.0 is used as it stands, and no request is sent.
		PlayerPrefs.SetString("patchVersion", "1.0");
		PlayerPrefs.SetString("patchUrl", url + "/patches/0.5");
		PlayerPrefs.SetString("patchFolder", Folder + "/SoftPatches/0.5-1/");

		Patch();

		Assert.True(patcher.IsReady && patcher.IsComplete);
		Assert.Empty(requests);
		Assert.Equal((url + "/patches/0.5", Folder + "/SoftPatches/0.5-1/"), (AssetBundleManager.AssetBundlesUrl, AssetBundleManager.AssetBundlesFolder));
	}

	[Fact]
	public void FailedDownloadsSetTheErrorLeaveNoPartialFileAndAbortStopsThem()
	{
		// Nothing listens on this fresh port, which gives "Connection Failed".
		patcher.settings.LoadXml("<Settings><Setting Name='ProxyUrl' Value='http://127.0.0.1:" + FreePort() + "/proxy.xml'/></Settings>");
		Patch();
		Assert.True(patcher.IsError && !patcher.IsReady);
		Assert.Equal("Connection Failed", patcher.PatchingError);

		// The {ServerUrl} placeholder points the proxy back at the test server.
		patcher.settings.LoadXml("<Settings><Setting Name='ProxyUrl' Value='{ServerUrl}/proxy.xml'/></Settings>");
		faults[files[0]] = "404";
		Patch();
		Assert.True(patcher.IsError && !patcher.IsReady && !patcher.IsComplete);
		Assert.Equal("A problem has been encontered.", patcher.PatchingError);
		Assert.True(Logged("Response status is 404"));
		// After the failure, no file with World1 in its name is left.
		Assert.Empty(Directory.GetFiles(InPatch(""), "*World1*"));
		faults[files[0]] = "short";
		Patch();
		Assert.True(patcher.IsError && Logged("Connection closed before all data was received"));
		Assert.Empty(Directory.GetFiles(InPatch(""), "*World1*"));
		// Nothing is stored in PlayerPrefs after a failed patch.
		Assert.False(PlayerPrefs.HasKey("patchVersion"));

		// Deleting the folder makes every bundle download again, and every one of them is held.
		Directory.Delete(InPatch(""), true);
		foreach (string f in files) faults[f] = "hold";
		lock (requests) requests.Clear();
		patcher.StartCoroutine(patcher.AutoPatch());
		// Waits until the held downloads fill the simultaneous limit.
		Assert.True(EngineHost.WaitUntil(() => requests.Count == 1 + SoftPatcher.maximumSimultanousDownloads));
		patcher.IsAborting = true;
		Assert.True(EngineHost.WaitUntil(() => !patcher.IsPatching));
		Assert.True(patcher.IsError);
		Assert.Equal("Abort by user", patcher.PatchingError);
		// After the abort, the request count stays the same, so no further download starts.
		Assert.Equal(1 + SoftPatcher.maximumSimultanousDownloads, requests.Count);
	}

	[Fact]
	public void CheckFailsOnAWrongSizeOrAMissingFileAndDeletesIt()
	{
		// fileSize.xml lists this file one byte larger, so the check deletes it and keeps the
		// others.
		faults[files[0]] = "size";
		Patch();
		Assert.True(patcher.IsError && !patcher.IsComplete);
		Assert.False(File.Exists(InPatch(files[0].Replace(".7z", ""))));
		Assert.True(File.Exists(InPatch(files[1].Replace(".7z", ""))));
		Assert.True(Logged("File is corrupted"));

		faults.Clear();
		// The other bundles are still unpacked from the run before, and files[0] is present only
		// as its packed .7z, so no bundle is requested; the check reports it missing and deletes
		// the packed file.
		File.WriteAllBytes(InPatch(files[0]), Pack(Content(files[0])));
		Patch();
		Assert.True(patcher.IsError && !patcher.IsComplete);
		Assert.Equal(new[] { "proxy.xml", "fileSize.xml" }, requests);
		Assert.False(File.Exists(InPatch(files[0])));
		Assert.True(Logged("File is missing"));
		Assert.False(PlayerPrefs.HasKey("patchVersion"));
	}
}

/*
 * Brings the game's patch files up to date by downloading them over HTTP, unpacking LZMA ".7z"
 * files and checking each file's size against a list from the server. AutoPatch drives the run:
 * GetValuesFromProxy sets PatchUrl and PatchId, CleanupSoftPatches clears other patch folders,
 * GetFinalFileNames builds the file list from the schema, DownloadPatchFiles starts DownloadFile
 * coroutines that hand the blocking work to thread-pool workers, and CheckPatch checks the
 * results. The stages report failure through the shared PatchingError, IsError and IsComplete
 * members, and they watch IsAborting to stop early. A successful check is stored in PlayerPrefs so
 * later launches skip the download and pass the stored URL and folder straight to
 * AssetBundleManager. Awake must run before AutoPatch, because it loads the settings and sets
 * IsActive.
 */
using UnityEngine;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System;
using System.Security;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using SevenZip.Compression.LZMA;
using System.Threading;

public class SoftPatcher : MonoBehaviour
{
	/// <summary>
	/// Filled from _settingsXml in Awake, then read for GameVersion, the proxy and file-size URLs,
	/// and placeholder substitution in the proxy response.
	/// </summary>
	public SettingsDictionary settings = new SettingsDictionary();
    public TextAsset _settingsXml;
    public TextAsset _schemaXml;
    /// <summary>
    /// Used three ways: as the TCP receive buffer size, as the chunk size for each socket read, and
    /// as the temp file's write buffer. Because it is NonSerialized, the inspector can't override
    /// the 131072 bytes (128 KiB).
    /// </summary>
    [System.NonSerialized]
    public int DownFileBufferSize = 131072;
    string m_sPatchingError;
    /// <summary>
    /// Counts downloads whose worker has not yet finished. DownloadFile raises it before queuing
    /// its worker and lowers it after the worker is done, both on the main thread, so
    /// DownloadPatchFiles can use it to limit how many run at once.
    /// </summary>
    int m_iActiveDownloads = 0;

    public static SoftPatcher Instance { get; private set; }
    public string PatchUrl { get; private set; }
    public string PatchId { get; private set; }
    public string PatchFolder { get; private set; }
    public bool IsReady { get; private set; }
    public bool IsComplete { get; private set; }
    public bool IsActive { get; private set; }
    public bool IsError { get; private set; }
    /// <summary>
    /// Publicly settable so callers can cancel. The worker threads read it during header and body
    /// reads, as do the check and throttle loops.
    /// </summary>
    public bool IsAborting { get; set; }
    public bool IsDecompressing { get; private set; }
    public bool IsChecking { get; private set; }
    public bool IsPatching { get; private set; }
    public string PatchingStage { get; private set; }
    public string PatchingError
    {
        get { return m_sPatchingError; }
        // An empty or null value clears the error without logging, which is how AutoPatch resets
        // it at the start of each run.
        set 
        {
            m_sPatchingError = value; 
            if(!string.IsNullOrEmpty(m_sPatchingError))
                Debug.LogError(m_sPatchingError);
        }
    }
    public int StatFilesTotal { get; private set; }
    public int StatFilesLeft { get; private set; }
    public float StatFileProgress { get; private set; }
    public string StatFileName { get; private set; }

    /// <summary>
    /// Reset to 3 at the start of every AutoPatch run, so any value set earlier is lost at that
    /// point.
    /// </summary>
    public static int maximumSimultanousDownloads { get; set; }

    public bool holdForDecompressing = false;

    // Use this for initialization
    void Awake()
    {
        // Keeps a single instance alive across scene loads; any later copy destroys its own
        // GameObject before touching settings.
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Instance = this; 

        IsError = false;
        IsActive = true;
        // _settingsXml must be assigned, or loading fails here and AutoPatch later works with
        // empty settings.
        settings.LoadXml(_settingsXml.text);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    void OnApplicationQuit()
    {
        AssetBundleManager.UnloadAll();
    }

    public bool IsGamePatched()
    {
        // The game counts as patched only while the stored version equals the current GameVersion
        // setting, so changing GameVersion forces a fresh download and check.
        return PlayerPrefs.HasKey("patchVersion") && PlayerPrefs.GetString("patchVersion") == settings["GameVersion"];
    }

    public IEnumerator AutoPatch()
    {
        IsPatching = true;
        IsReady = false;
        IsError = false;
        IsComplete = false;
        IsAborting = false;
        maximumSimultanousDownloads = 3;
        PatchingError = string.Empty;

        // IsActive is set only in Awake, so this stops runs on an instance that never finished
        // Awake.
        if (!IsActive)
        {
            Debug.Log("SoftPatcher is not active -- canceled AutoPatch.");
            yield break;
        }

        IsComplete = IsGamePatched();

        // already patched to latest version
        if (!IsComplete)
        {
            Debug.Log("AutoPatch Started");
            string sSoftPatchesFolder = Application.persistentDataPath + "/SoftPatches";

            PatchingStage = "Connecting...";
            string sProxyUrl = settings.GetCompoundedValue("ProxyUrl");
            string sFileSizeUrl = settings.GetCompoundedValue("FileSizeUrl");
            Debug.Log("Grabbing Value from proxy file...");
            yield return StartCoroutine(GetValuesFromProxy(sProxyUrl));

            // GetValuesFromProxy reports a failed request only through PatchingError, so the
            // message must be checked here before PatchId is used.
            if (!string.IsNullOrEmpty(PatchingError))
            {
                IsError = true;
                IsPatching = false;
                yield break;
            }
            Debug.Log(PatchId);
            PatchFolder = sSoftPatchesFolder + "/" + PatchId + "/";

            if (!string.IsNullOrEmpty(PatchUrl))
            {
                // Deletes every other patch folder and first clears the stored patchVersion, so an
                // interrupted run can never be mistaken for a finished one.
                CleanupSoftPatches(sSoftPatchesFolder, new string[] { PatchId });

                PatchingStage = "Downloading";
                List<string> aFinalFileNames = GetFinalFileNames(_schemaXml.text);
                yield return StartCoroutine(DownloadPatchFiles(PatchUrl, PatchFolder, aFinalFileNames));

                if (!string.IsNullOrEmpty(PatchingError))
                {
                    IsError = true;
                    IsPatching = false;
                    yield break;
                }

                PatchingStage = "Uncompressing";
                Debug.Log(PatchingStage);

                PatchingStage = "Checking";
                Debug.Log(PatchingStage);

                yield return new WaitForSeconds(0.5f);

                // CheckPatch sets IsComplete only when every listed file exists and matches its
                // expected size.
                yield return StartCoroutine(CheckPatch(PatchFolder, aFinalFileNames, sFileSizeUrl));

                // A failed check sets no PatchingError of its own. Callers see only IsError, with
                // the message left empty unless a download failed.
                if (!IsComplete)
                {
                    IsError = true;
                    IsPatching = false;
                    yield break;
                }
            }
            else
            {
                // An empty PatchUrl from the proxy is treated as a failure, with no message set.
                IsError = true;
                IsPatching = false;
                yield break;
            }
        }
        else
        {
            // Reuses the URL and folder saved by the last successful CheckPatch instead of
            // contacting the proxy.
            PatchUrl = PlayerPrefs.GetString("patchUrl");
            PatchFolder = PlayerPrefs.GetString("patchFolder");
        }

        Debug.Log("patchUrl : " + PatchUrl);
        Debug.Log("patchFolder : " + PatchFolder);

        // AssetBundleManager is pointed at the patch location only after a successful check or a
        // stored earlier success; IsReady tells callers it may now load bundles.
        AssetBundleManager.AssetBundlesUrl = PatchUrl;
        AssetBundleManager.AssetBundlesFolder = PatchFolder;
        IsReady = true;
        IsPatching = false;
    }


	public IEnumerator GetValuesFromProxy(string sProxyUrl)
	{
        WWW request = new WWW(sProxyUrl);
        yield return request;

        if (!string.IsNullOrEmpty(request.error))
        {
            PatchingError = "Connection Failed";
            yield break;
        }

        // Settings placeholders in the proxy response are replaced before parsing. The response
        // must carry both a PatchUrl and a PatchId attribute, and for each one the first match
        // anywhere in the document is used.
        string sXml = settings.SubstituteInText(request.text);
		Debug.Log(sXml);

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(sXml);
        XmlAttribute atDir = xmlDoc.SelectSingleNode("//@PatchUrl") as XmlAttribute;
		PatchUrl = atDir.Value;
		XmlAttribute atPatchId = xmlDoc.SelectSingleNode("//@PatchId") as XmlAttribute;
		PatchId = atPatchId.Value;
	}

    private void CleanupSoftPatches(string sSoftPatchesFolder, string[] sIgnoreSubFolders)
    {
        PlayerPrefs.DeleteKey("patchVersion");
        PlayerPrefs.Save();

        if (!Directory.Exists(sSoftPatchesFolder))
            return;

        foreach (string sDirectory in Directory.GetDirectories(sSoftPatchesFolder))
        {
            bool bHasIgnoreFolder = false;
            foreach (string sIgnoreFolder in sIgnoreSubFolders)
            {
                // Matches on the end of the path, so with PatchId "7" a folder named "17" is also
                // kept.
                if (sDirectory.EndsWith(sIgnoreFolder))
                {
                    bHasIgnoreFolder = true;
                    break;
                }
            }
            if (bHasIgnoreFolder)
                continue;
            Directory.Delete(sDirectory, true);
        }
    }

    private string FormatFile(string sName)
    {
        // Fills device-specific parts of a schema file name. For example, "ui{TextureFormat}.7z"
        // becomes "ui-X.7z" on Android when AndroidTextureFormat is "X", and "ui.7z" on other
        // platforms.
        sName = sName.Replace("{BundlePlatform}", DeviceInfo.BundlePlatform);
        sName = sName.Replace("{Localization}", DeviceInfo.Localisation);
        sName = sName.Replace("{ImageQuality}", DeviceInfo.ImageQuality);

        if (DeviceInfo.BundlePlatform == "Android")
            sName = sName.Replace("{TextureFormat}", "-" + DeviceInfo.AndroidTextureFormat);
        else
            sName = sName.Replace("{TextureFormat}", string.Empty);

        return sName;
    }

    public IEnumerator CheckPatch(string sPatchFolder, List<string> aFinalFileNames, string sFileSizeUrl)
    {
        IsChecking = true;
        TimeLog log = new TimeLog("Checking Local Patch from: {0}..", sPatchFolder);
        // Fetches the server's list of expected uncompressed file sizes; a failed request marks
        // the error here directly.
        WWW www = new WWW(sFileSizeUrl);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            PatchingError = "Connection Failed";
            IsError = true;
            IsChecking = false;
            yield break;
        }

        Dictionary<string, long> filesSizes = new Dictionary<string, long>();
        XmlDocument xmlSizeDoc = new XmlDocument();
        xmlSizeDoc.LoadXml(www.text);
        XmlNodeList aFileSize = xmlSizeDoc.SelectNodes("//File");

        // Each File element needs "filename" and "size" attributes. For a duplicate name the first
        // entry wins, and a size that isn't a number makes long.Parse throw.
        foreach (XmlElement requestedFile in aFileSize)
        {
            string name = requestedFile.GetAttribute("filename");
            if (!filesSizes.ContainsKey(name))
            {
                filesSizes.Add(name, long.Parse(requestedFile.GetAttribute("size")));
            }
            else
            {
                Debug.LogWarning("Duplicate file name in fileSize.xml : " + name);
            }
        }

        bool fileMissing = false;
        bool fileCorrupted = false;
        StatFilesTotal = aFinalFileNames.Count;
        StatFilesLeft = StatFilesTotal;
        foreach (string sFinalFileName in aFinalFileNames)
        {
            Debug.Log("Checking :  " + sFinalFileName);

            // Removes ".7z" anywhere in the name, matching how DownloadFile and DownloadPatchFiles
            // derive the unpacked name.
            string sUncompressFileName = sFinalFileName.Replace(".7z", string.Empty);
            
            string sFileTarget = sPatchFolder + "/" + sFinalFileName;
            string sFileTargetDecompressed = sPatchFolder + "/" + sUncompressFileName;


            // Only the unpacked file counts. A leftover compressed file is deleted because
            // DownloadPatchFiles skips any file whose compressed or unpacked copy exists, so the
            // next run downloads it again.
            if (!File.Exists(sFileTargetDecompressed))
            {
                if (File.Exists(sFileTarget))
                {
                    File.Delete(sFileTarget);
                }

                // Stops at the first missing file and leaves IsComplete false; AutoPatch then
                // raises IsError.
                fileMissing = true;
                Debug.LogError("File is missing , check failed : " + sFileTargetDecompressed);

                log.Close();
                IsChecking = false;
                yield break;
            }
            else
            {
                long filesize;

                // A file absent from the size list also fails the check, even if it exists on
                // disk.
                if (filesSizes.TryGetValue(sUncompressFileName, out filesize))
                {
                    FileInfo file = new FileInfo(sFileTargetDecompressed);
                    // A size mismatch deletes both copies so the next run downloads the file again
                    // instead of skipping it.
                    if (file.Length != filesize)
                    {
                        fileCorrupted = true;
                        if (File.Exists(sFileTarget))
                            File.Delete(sFileTarget);
                        File.Delete(sFileTargetDecompressed);
                        Debug.LogError("File is corrupted , check failed : " + sFileTargetDecompressed);
                        log.Close();
                        IsChecking = false;
                        yield break;
                    }
                }
                else
                {
                    Debug.LogError("FileSize not found, check failed : " + sFileTargetDecompressed);
                    log.Close();
                    IsChecking = false;
                    yield break;
                }
            }

            // Aborting leaves IsComplete false, so AutoPatch treats it as a failed check.
            if (IsAborting)
            {
                IsChecking = false;
                yield break;
            }
            // Waits one frame per file so the StatFilesLeft progress can be drawn between checks.
            yield return new WaitForEndOfFrame();

			StatFilesLeft--;
        }

        // Every failure path above exits early, so reaching this point means all files passed.
        if (!fileMissing && !fileCorrupted)
        {
            // These keys are what IsGamePatched and AutoPatch's already-patched branch read on
            // later launches.
            PlayerPrefs.SetString("patchVersion", settings["GameVersion"]);
            PlayerPrefs.SetString("patchUrl", PatchUrl);
            PlayerPrefs.SetString("patchFolder", PatchFolder);
            PlayerPrefs.Save();
            IsComplete = true;
        }

        log.Close();
        IsChecking = false;
	}

    public List<string> GetFinalFileNames(string sSchemaXml)
    {
        XmlDocument xmlSchemaDoc = new XmlDocument();
        xmlSchemaDoc.LoadXml(sSchemaXml);
        // Only File elements directly under BaseFiles are taken, in document order, and each name
        // goes through FormatFile.
        XmlNodeList aSchemaFiles = xmlSchemaDoc.SelectNodes("//BaseFiles/File");

        List<string> aFinalFileNames = new List<string>();

        foreach (XmlElement eSchemaFile in aSchemaFiles)
        {
            string sName = eSchemaFile.GetAttribute("Name");
            string sFormattedFile = FormatFile(sName);
            aFinalFileNames.Add(sFormattedFile);
        }
        return aFinalFileNames;
    }

    public IEnumerator DownloadPatchFiles(string sPatchUrl, string sPatchFolder, List<string> aFinalFileNames)
    {

        TimeLog log = new TimeLog("Patching from: {0}..", sPatchUrl);
        if (!Directory.Exists(sPatchFolder))
            Directory.CreateDirectory(sPatchFolder);

        StatFilesTotal = aFinalFileNames.Count;
        StatFilesLeft = StatFilesTotal;
        m_iActiveDownloads = 0;

        foreach (string sFileName in aFinalFileNames)
        {
            string sFileUrl = sPatchUrl + "/" + sFileName;
            string sFileTarget = sPatchFolder + "/" + sFileName;
            string sFileTargetDecompressed = sFileTarget.Replace(".7z", string.Empty);

            // A file is skipped when either its compressed or its unpacked copy exists; a skipped
            // file counts as done at once in StatFilesLeft.
            if (!File.Exists(sFileTarget) && !File.Exists(sFileTargetDecompressed))
            {
                // Waits for a free slot. An abort is noticed only while waiting here; running
                // downloads check IsAborting themselves.
                while (m_iActiveDownloads >= maximumSimultanousDownloads)
                {
                    if (IsAborting)
                    {
                        IsError = true;
                        PatchingError = "Abort by user";
                        yield break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                // Not yielded on, so downloads overlap. DownloadFile raises m_iActiveDownloads
                // before its first yield, so the next throttle check already counts this one.
                StartCoroutine(DownloadFile(sFileUrl, sFileTarget));

                // Catches errors from downloads that have already finished, since this one has
                // only just started.
                if (!string.IsNullOrEmpty(PatchingError))
                {
                    IsError = true;
                    yield break;
                }
            }
            else
            {
                StatFilesLeft--;
                Debug.Log("Skipping File " + sFileName + ": Already patched.");
            }
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("Waiting for Last Downloads");
        // Waits for all downloads still running. Their errors show up only in PatchingError, which
        // AutoPatch checks afterwards.
        while (m_iActiveDownloads > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        log.Close();
	}

	IEnumerator LogProgress(WWW request)
	{
		StatFileProgress = 0;
		while(!request.isDone)
		{
			StatFileProgress = request.progress;
			Debug.Log(string.Format("Patching file {1}: {0:P}", request.progress, Path.GetFileName(request.url)));
			yield return new WaitForSeconds(1);
		}

		StatFileProgress = 1;
	}

    public IEnumerator DownloadFile(string sUrl, string sTargetFile)
    {
        // These flags and sError are written by the worker thread and polled by this coroutine on
        // the main thread each frame.
        bool bDownloadDone = false;
        bool bDecompressDone = false;
        int iStatusCode = 0;
        string sError = null;
        TimeLog log = new TimeLog("Download File " + Path.GetFileName(sTargetFile));
        // The download goes to a temp name first. ChangeExtension replaces only the last
        // extension, so "a.bundle.7z" is written to "a.bundle.downloading".
        string sTempFile = Path.ChangeExtension(sTargetFile, ".downloading");

        StatFileName = Path.GetFileNameWithoutExtension(sUrl);
        m_iActiveDownloads++;

        // The socket I/O and decompression block, so they run on a thread-pool worker rather than
        // on Unity's main thread.
        ThreadPool.QueueUserWorkItem(t =>
            {
                TcpClient tcpClient = null;
                FileStream fs = null;

                try
                {
                    Uri uri = new Uri(sUrl);

                    tcpClient = new TcpClient();
                    // Reads and writes that stall for 20 seconds throw, and the catch below
                    // handles them like any other download error.
                    tcpClient.ReceiveTimeout = 20000;
                    tcpClient.SendTimeout = 20000;
                    tcpClient.ReceiveBufferSize = DownFileBufferSize;
                    tcpClient.Connect(uri.Host, uri.Port);

                    NetworkStream stream = tcpClient.GetStream();
                    BinaryWriter writer = new BinaryWriter(stream);

                    // A minimal HTTP/1.1 GET written as text over a plain TCP socket, with only a
                    // Host header, followed by the blank line that ends the request.
                    writer.Write(Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1"));
                    writer.Write('\r'); writer.Write('\n');
                    Dictionary<string, string> headers = new Dictionary<string, string>(7);
                    headers.Add("host", uri.Host);

                    foreach (KeyValuePair<string, string> pair in headers)
                    {
                        writer.Write(Encoding.ASCII.GetBytes(pair.Key));
                        writer.Write(':');
                        writer.Write(Encoding.ASCII.GetBytes(pair.Value));
                        writer.Write('\r');
                        writer.Write('\n');
                    }
                    // empty line.
                    writer.Write('\r'); writer.Write('\n');

                    List<string> responseParts = null;
                    Dictionary<string, string> responseHeaders = new Dictionary<string, string>(13, StringComparer.OrdinalIgnoreCase);

                    // Reads the response header one byte at a time up to each '\n'; Trim removes
                    // the '\r', and a blank line marks the end of the headers.
                    while (true)
                    {
                        List<byte> line = new List<byte>(32);

                        while (true)
                        {
                            int b = stream.ReadByte();
                            if (b == -1)
                                throw new Exception("Connection closed before all headers were received!");
                            if (b == '\n' || IsAborting)
                                break;
                            line.Add((byte)b);
                        }

                        string sLine = Encoding.ASCII.GetString(line.ToArray()).Trim();
                        if (string.IsNullOrEmpty(sLine) || IsAborting)
                            break;

                        if (responseParts == null)
                        {
                            // The first line is the status line, so for "HTTP/1.1 200 OK" the
                            // second part, "200", is the status code.
                            responseParts = new List<string>(sLine.Split(' '));
                        }
                        else
                        {
                            string[] parts = sLine.Split(new char[] { ':' }, 2);
                            if (parts.Length == 2)
                                responseHeaders[parts[0].Trim()] = parts[1].Trim();
                        }
                    }

                    if (IsAborting)
                        throw new Exception("Download Aborted");

                    string sDownloadStatusCode = responseParts[1];
                    // A status that fails to parse stays 0 and is rejected by the 200 check.
                    int.TryParse(sDownloadStatusCode, out iStatusCode);

                    if (iStatusCode != 200)
                    {
                        throw new Exception("Response status is " + iStatusCode);
                    }

                    // The indexer throws when the response has no Content-Length header; the catch
                    // below reports that as a download error.
                    string sContentLength = responseHeaders["Content-Length"];
                    int iContentLength;
                    int.TryParse(sContentLength, out iContentLength);

                    if (iContentLength <= 0)
                    {
                        throw new Exception("Content length is 0!");
                    }

                    // 1073741824 bytes is 2^30, one gibibyte.
                    if (iContentLength >= 1073741824)
                    {
                        throw new Exception("Content length is larger than a gigabyte!");
                    }

                    byte[] bytes = new byte[DownFileBufferSize];

                    fs = File.Create(sTempFile, DownFileBufferSize);
                    {
                        int bytesRead = 0;

                        // Read may return fewer bytes than asked for, so the loop keeps going
                        // until the Content-Length total is reached.
                        while (bytesRead < iContentLength)
                        {
                            if (IsAborting)
                                throw new Exception("Download Aborted");

                            int newBytesRead = stream.Read(bytes, 0, DownFileBufferSize);

                            if (newBytesRead == 0)
                            {
                                throw new Exception("Connection closed before all data was received!");
                            }

                            fs.Write(bytes, 0, newBytesRead);
                            bytesRead += newBytesRead;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The partial temp file is deleted here so the finally block has nothing to
                    // move into place.
                    sError = "Exception while downloading file " + StatFileName + "\n" + e.ToString();
                    Debug.LogError(sError);
                    if (fs != null)
                        fs.Close();
                    if (File.Exists(sTempFile))
                        File.Delete(sTempFile);
                }
                finally
                {
                    if (tcpClient != null)
                        tcpClient.Close();
                    if (fs != null)
                        fs.Close();

                    // Runs on success and failure alike. A completed temp file replaces any old
                    // target, and bDownloadDone is set either way so the coroutine stops waiting.
                    if (File.Exists(sTargetFile))
                        File.Delete(sTargetFile);
                    if (File.Exists(sTempFile))
                        File.Move(sTempFile, sTargetFile);
                    bDownloadDone = true;
                }

                // Decompress

                if (File.Exists(sTargetFile) && sTargetFile.EndsWith(".7z"))
                {
                    // Unpacking only happens when the download left a ".7z" file; the result goes
                    // to a ".decompressing" name first.
                    FileStream inFs = null;
                    FileStream outFs = null;
                    string sUncompressedTargetFile = sTargetFile.Replace(".7z", string.Empty);

                    string sDecompressingFile = sUncompressedTargetFile + ".decompressing";

                    try
                    {
                        inFs = File.OpenRead(sTargetFile);
                        outFs = File.Create(sDecompressingFile);

                        // The file starts with 5 LZMA property bytes followed by an 8-byte
                        // uncompressed length, read with BitConverter.
                        byte[] properties = new byte[5];
                        inFs.Read(properties, 0, 5);

                        byte[] fileLengthBytes = new byte[8];
                        inFs.Read(fileLengthBytes, 0, 8);

                        long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
                        SevenZip.Compression.LZMA.Decoder coder = new SevenZip.Compression.LZMA.Decoder();
                        coder.SetDecoderProperties(properties);

                        {
                            coder.Code(inFs, outFs, inFs.Length, fileLength, null);
                            outFs.Flush();
                        }
                    }
                    catch (Exception e)
                    {
                        sError = "Exception while decompressing file:\n" + sTargetFile + ": \n" + e.ToString();
                        Debug.LogError(sError);
                        if (outFs != null)
                            outFs.Close();
                        if (File.Exists(sDecompressingFile))
                            File.Delete(sDecompressingFile);
                    }
                    finally
                    {
                        if (inFs != null)
                            inFs.Close();
                        if (outFs != null)
                            outFs.Close();

                        // The compressed file is always removed after an unpacking attempt. If
                        // unpacking fails, neither copy remains, so the next run downloads the
                        // file again.
                        if (File.Exists(sTargetFile))
                            File.Delete(sTargetFile);

                        if (File.Exists(sUncompressedTargetFile))
                            File.Delete(sUncompressedTargetFile);
                        // Only a finished output is renamed into place, replacing any older
                        // unpacked copy.
                        if(File.Exists(sDecompressingFile))
                            File.Move(sDecompressingFile, sUncompressedTargetFile);
                        bDecompressDone = true;
                    }
                }
                else
                {
                    // Files that aren't ".7z", and downloads that failed, have nothing to unpack.
                    bDecompressDone = true;
                }
            });

        while (!bDownloadDone || !bDecompressDone )
        {
            yield return new WaitForEndOfFrame();
        }
        // Freed only after both the download and the unpacking are finished, so the throttle
        // counts unpacking time too.
        m_iActiveDownloads--;

        // The detailed error text is only logged. PatchingError gets a general message, which
        // DownloadPatchFiles and AutoPatch check.
        if (!string.IsNullOrEmpty(sError))
            PatchingError = "A problem has been encontered.";

        log.Close();

        // A failed file still counts as done here, so StatFilesLeft measures attempts rather than
        // successes.
        StatFilesLeft--;
    }
}

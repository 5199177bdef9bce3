/*
 * Tracks asset bundles by name in two static collections: a list of names whose download is in
 * progress and a dictionary of bundles already loaded. Load is a coroutine that fetches
 * "<name>.bundle" from AssetBundlesUrl in the web player or from the local folder otherwise, then
 * moves the name from the loading list into the dictionary. Unload and UnloadAll remove names from
 * both collections, so a download that finishes afterwards is thrown away. IsBusy is set at the
 * start of each Load and cleared on every exit.
 */
using System;
using System.IO;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class AssetBundleManager
{
    public static string AssetBundlesUrl { get; set; }

    public static string AssetBundlesFolder { get; set; }

    private static List<string> m_aLoadingBundles = new List<string>(8);
    private static Dictionary<string, AssetBundle>m_aActiveBundes = new Dictionary<string, AssetBundle>(64);

    public static bool IsBusy { get; private set; }

    public static bool IsLoading(string sName)
    {
        return m_aLoadingBundles.Contains(sName);
    }

    public static bool IsLoaded(string sName)
    {
        return m_aActiveBundes.ContainsKey(sName);
    }

    public static bool IsAvailable(string sName)
    {
        // Looks only at the local folder, the same file Load reads outside the web player.
        return File.Exists(String.Format("{0}/{1}.bundle", AssetBundlesFolder, sName));
    }

    public static AssetBundle Get(string sName)
    {
        AssetBundle bundle = null;
        if (m_aActiveBundes.TryGetValue(sName, out bundle))
            return bundle;

        return null;
    }

    public static IEnumerator Load(string sName)
    {
        IsBusy = true;

        if (Application.isWebPlayer && String.IsNullOrEmpty(AssetBundlesUrl))
        {
            Debug.LogError("Error loading bundle: AsssetBundlesUrl not set.");
            IsBusy = false;
            yield return null;
            yield break;
        }

        // A name that is already loaded or already downloading is not fetched a second time.
        if (IsLoaded(sName) || IsLoading(sName))
        {
            IsBusy = false;
            yield return null;
            yield break;
        }

        m_aLoadingBundles.Add(sName);

        string sUrl;

        if (Application.isWebPlayer)
            sUrl = AssetBundlesUrl;
        else
            sUrl  = "file:///" + AssetBundlesFolder;

        sUrl += "/" + sName + ".bundle";

        WWW request = new WWW(sUrl);

        yield return request;

        // A failed request leaves the loading list, so a later Load can try again.
        if (request.error != null)
        {
            Debug.LogError("Error Loading Bundle: " + request.error);
            m_aLoadingBundles.Remove(sName);
            IsBusy = false;
            yield break;
        }

        AssetBundle bundle = request.assetBundle;

        if (!bundle)
        {
            Debug.LogError("Error Loading Bundle: Bundle is null.");
            m_aLoadingBundles.Remove(sName);
            IsBusy = false;
            yield break;
        }

        // If Unload ran while this coroutine waited, the name is gone from the loading list, so
        // the new bundle is unloaded with all its objects instead of being stored.
        if (m_aLoadingBundles.Contains(sName))
        {
            m_aActiveBundes[sName] = bundle;

            m_aLoadingBundles.Remove(sName);
        }
        else
            bundle.Unload(true);

        IsBusy = false;
    }

    public static void Unload(string sName, bool bAllObjects)
    {
        m_aLoadingBundles.Remove(sName);

        AssetBundle bundle = Get(sName);

        if (bundle)
        {
            bundle.Unload(bAllObjects);
            m_aActiveBundes.Remove(sName);
        }
    }

    public static void UnloadAll()
    {
        // The names are copied first because Unload removes entries from the collections being
        // read.
        List<string> names = new List<string>();

        names.AddRange(m_aLoadingBundles);
        names.AddRange(m_aActiveBundes.Keys);

        foreach (string name in names)
            Unload(name, true);
    }
}

using UnityEngine;

// What the scripts know of the device they run on. This build runs on a plain machine: not an
// Amazon device, bundles built for Android, ETC1 textures, English text.
public static class DeviceInfo
{
    // False on this machine; a test may set it to stand for an Amazon device.
    public static bool IsAmazon { get; set; }

    public static int AndroidVersion { get { return 4; } }

    // HD art for screens of at least 960 pixels on their long side.
    public static string ImageQuality
    {
        get { return Mathf.Max(Screen.width, Screen.height) >= 960 ? "hd" : "sd"; }
    }

    public static string BundlePlatform
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"; }
    }

    public static string Localisation { get { return "en"; } }

    public static string AndroidTextureFormat { get { return "ETC1"; } }
}

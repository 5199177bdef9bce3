/*
 * Draws a threefold-scaled GUI with one play button per clip path; pressing one localizes the
 * subtitle text and plays the clip with a release callback, which records the time so a notice
 * shows for three seconds.
 */
using UnityEngine;

public class TestELRENORVideo : MonoBehaviour
{
    public TextAsset _subtitlesSrt = null;
    public string[] _videoPaths = { "Intro.mp4", "video.mp4" };
    /// <summary>
    /// Negative infinity keeps the notice hidden until the first callback.
    /// </summary>
    public float _receivedReleasedTime = float.NegativeInfinity;

    void OnGUI()
    {
        // Every control is drawn three times larger, so a height of 35 becomes 105 pixels.
        GUI.matrix = Matrix4x4.Scale(new Vector3(3.0f, 3.0f, 1.0f));

        foreach (string sVideoPath in _videoPaths)
        {
            if (GUILayout.Button("Play Video "+sVideoPath, GUILayout.Height(35)))
            {
                string sLocalizedSRT = ELRENORVideo.LocalizeSRT(_subtitlesSrt.text, new ELRENORVideo.LocalizeDel(Localization.Localize));
                Debug.Log("sLocalizedSRT: " + sLocalizedSRT);
                ELRENORVideo.Play(sVideoPath, true, sLocalizedSRT , new ELRENORVideo.OnReleasedDel(OnVideoReleased));
            }
        }
        if (Time.realtimeSinceStartup - _receivedReleasedTime < 3.0f)
        {
            GUILayout.Label("Received Finished Event!", GUILayout.Height(35));
        }
    }
    public void OnVideoReleased()
    {
        Debug.Log("Received finished");
        _receivedReleasedTime = Time.realtimeSinceStartup;
    }
}

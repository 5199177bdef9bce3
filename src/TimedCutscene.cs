using System;
using UnityEngine;

[Serializable]
public class TimedCutscene {
    /// <summary>
    /// Compared against distance travelled before the cutscene may start.
    /// </summary>
    public int distance = 0;   // distance required before starting the cutscene

    public CutScene cutscene;

}

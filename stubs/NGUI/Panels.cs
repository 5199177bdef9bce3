// Stand-in for the UI widget library (NGUI): the panel over its widgets and the slider.
// Nothing is drawn; each keeps what the scripts set.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;

	/// <summary>Asks the panel to rebuild its widgets; there is nothing to draw.</summary>
	public void SetDirty() { }
}

/// <summary>A bar whose fill is sliderValue, from 0 to 1.</summary>
public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

/*
 * Shows progress through a level by sliding a face sprite along a line bar in proportion to the
 * camera's x position against the finish line's x. Open caches the camera transform and the finish
 * x; Update then sends the camera x to DisplayDistance every frame.
 */
using UnityEngine;

public class UIMiniMap : UIWindow {
	
	private static UIMiniMap _instance;
	
	public UISprite _spFace;
	public UISprite _spLineBar;
	

	static string panelName = "MinimapPanel";
	
	/// <summary>
	/// Instantiating the panel prefab lets its Awake set _instance, so the first access returns the
	/// new window.
	/// </summary>
	public static UIMiniMap Minimap
    {
        get { 
			if( _instance == null ){
				Instantiate(Resources.Load("Prefabs/UI/Panels/" + panelName));
			}
            return _instance; 
		}
    }
	
	
	UIPanel panel;
	
	int m_iObj;
	
	Transform camTransform;
	
	protected override void Awake()
	{
		panel = GetComponentInChildren<UIPanel>();
		base.Awake();
		_instance = this;
	}

    public override void Open()
    {
        base.Open();
		
		if(camTransform == null){
			camTransform = OT.view.camera.transform;
		}
		
		if(Finish.finishLine != null)
		{
			// Truncated to an int; it stays 0 without a finish line, and then the face stays at
			// the bar's start.
			m_iObj = (int)Finish.finishLine.transform.position.x;
		}
    }
	
	void DisplayDistance(int value)
	{		
		
		if(_spFace != null){
			float percent = 0;
			if(m_iObj != 0)
			{
				// For example camera x 300 and finish x 1200 give 0.25; with a bar scale of 405,
				// the face moves (405-5)*0.25 = 100 units. The value is not clamped.
				percent = value/(float)m_iObj;
			}
			
			Vector3 v = new Vector3((( _spLineBar.transform.localScale.x-5)*percent), 0, 0);;
			_spFace.transform.localPosition = _spLineBar.transform.localPosition + v;
		}
		if(panel != null)
			panel.SetDirty();
	}
	
	void Update()
	{
		if(camTransform != null){
			DisplayDistance((int)camTransform.localPosition.x);
		}
	}
}

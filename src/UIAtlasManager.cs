/*
 * Keeps one persistent manager that loads atlas and font prefabs from Resources on demand and
 * tracks which ones have registered. Windows and fonts report what they use through the
 * reference-counting calls. The first user of a name queues a load, and the last user leaving
 * hides the object. Update works through the queues one item per frame. RegisterAtlas and
 * RegisterFont store instances in name-keyed maps, raise the events and reparent the objects under
 * this manager. All bookkeeping is static, so it is shared no matter which component instance is
 * current.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

[ExecuteInEditMode]
public class UIAtlasManager : MonoBehaviour 
{
    #region Atlas static
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still points at the component being
		/// destroyed.
		/// </summary>
		private static UIAtlasManager _instance;

		public static event atlasDelegate EventAtlasRegistered;		
		public delegate void atlasDelegate(UIAtlas atlas );
		
		public static event fontDelegate EventFontRegistered;		
		public delegate void fontDelegate(UIFont font );
		
		/// <summary>
		/// Usage counts per name; an entry exists only while its count is at least one and is
		/// removed rather than dropped to zero.
		/// </summary>
		private static Dictionary<string,int> atlasReferences = new Dictionary<string,int>();
		private static Dictionary<string,int> fontReferences = new Dictionary<string,int>();
	    /// <summary>
	    /// Atlases are keyed by GameObject name and fonts by fontName.
	    /// </summary>
	    private static Dictionary<string, UIAtlas> atlases = new Dictionary<string, UIAtlas>();
	    private static Dictionary<string,UIFont> fonts = new Dictionary<string, UIFont>();

	    /// <summary>
	    /// FIFO queues of names waiting for Update to instantiate them; a name already queued is
	    /// not added again.
	    /// </summary>
	    private static List<string> atlasToLoad = new List<string>();
	    private static List<string> fontsToLoad = new List<string>();

	    /// <summary>
	    /// Containers found or created lazily, then cached.
	    /// </summary>
	    Transform atlasParent;
	    Transform fontParent;
	    Transform cameraXf;
	    /// <summary>
	    /// When set, the next Update logs every registered entry once and resets it to false.
	    /// </summary>
	    public bool log;

	    public static UIAtlasManager instance
	    {
	        get
	        {
	            // Unity's overloaded null check also treats a destroyed manager as missing, which
	            // triggers a fresh search.
	            if (_instance == null)
	            {
	                _instance = FindObjectOfType(typeof(UIAtlasManager)) as UIAtlasManager;
	                if (_instance == null)
	                {
	                    // The result is not assigned here; the getter returns whatever Awake set
	                    // during instantiation, or null.
	                    Instantiate(Resources.Load("Prefabs/UI/Root/UI Root"));
	                }
	            }
	            return _instance;
	        }
	    }

	    /// <summary>
	    /// Coroutine that hides and destroys every font, then queues each name again;
	    /// fontReferences counts are left unchanged.
	    /// </summary>
	    public IEnumerator ReloadFonts()
	    {
	        var fontsToReload = new List<string>();
	        
	        foreach (var pair in fonts)
	        {
	            fontsToReload.Add(pair.Key);
	            UnloadFont(pair.Key);
	            Destroy(pair.Value.gameObject);
	        }
	        // Destroy takes effect at frame end. The map is replaced after waiting so Update does
	        // not find stale keys and reactivate destroyed objects instead of instantiating new
	        // ones.
	        yield return new WaitForEndOfFrame();
	        fonts = new Dictionary<string, UIFont>();
            yield return new WaitForEndOfFrame();
	        foreach (var fName in fontsToReload)
            {
                LoadFont(fName);   
            }

	    }

	    /// <summary>
	    /// Returns null for unknown names; a null name throws from TryGetValue.
	    /// </summary>
	    public static UIAtlas GetAtlasByName(string atlasName)
	    {
	        UIAtlas atlas = null;
            atlases.TryGetValue(atlasName, out atlas);
            return atlas;
	    }

	    public static UIFont GetFontByName(string fontName)
	    {
	        UIFont font = null;
            fonts.TryGetValue(fontName, out font);
            return font;
	    }

		/// <summary>
		/// Only queues the name; the instantiation happens later in Update.
		/// </summary>
		public static void LoadAtlas(string atlasName)
	    {
            Debug.Log("Load Atlas: "+atlasName);
	        if (!atlasToLoad.Contains(atlasName))
	            atlasToLoad.Add(atlasName);

	    }

        public static void LoadFont(string fontName)
        {
            Debug.Log("Adding font to load : "+fontName);
            if (!fontsToLoad.Contains(fontName))
                fontsToLoad.Add(fontName);
            else
                Debug.LogWarning("Font already added To load : "+fontName);
        }

	    /// <summary>
	    /// Hides rather than destroys, and the entry stays in fonts, so a later load reactivates
	    /// the same object.
	    /// </summary>
	    public static void UnloadFont(string fontName)
	    {
            Debug.Log("Unloading Font : "+fontName);
	        UIFont font = null;
            fonts.TryGetValue(fontName, out font);
            if(font!=null)
                font.gameObject.SetActive(false);

	    }

	    public static void UnloadAtlas(string atlasName)
	    {
	        UIAtlas atlas = null;
            atlases.TryGetValue(atlasName, out atlas);
            if(atlas!=null)
                atlas.gameObject.SetActive(false);
	    }

	    /// <summary>
	    /// At most one queued item is handled per frame, and atlases go first. With two atlases and
	    /// one font queued, the font is instantiated on the third frame.
	    /// </summary>
	    void Update()
	    {
            if(atlasToLoad.Count>0)
            {
                var atlasName = atlasToLoad[0];
                atlasToLoad.RemoveAt(0);

                // An already-registered atlas was only hidden, so it is reactivated instead of
                // instantiated a second time.
                if(!atlases.ContainsKey(atlasName))
                {
                    Debug.Log("Creating : "+atlasName);
                    Instantiate(Resources.Load("Atlas/"+atlasName,typeof(GameObject)));
                }else{
                    atlases[atlasName].gameObject.SetActive(true);
                }

            }else if(fontsToLoad.Count>0)
            {
                var fontName = fontsToLoad[0];
                fontsToLoad.RemoveAt(0);
        		Debug.Log("Loading font : "+fontName);
                if(!fonts.ContainsKey(fontName))
                {
                    // These two names load from the international folder whatever the language;
                    // other fonts load from the folder named by the localized font_type value.
                    if(fontName=="credits" || fontName== "Currency")
                        Instantiate(Resources.Load("Fonts/international/"+fontName,typeof(GameObject)));
                    else
                        Instantiate(Resources.Load("Fonts/"+Localization.Localize("font_type")+"/"+fontName,typeof(GameObject)));
                }else{
                    fonts[fontName].gameObject.SetActive(true);
                }    
            }

            if(log)
            {
                foreach (KeyValuePair< string,UIAtlas> pair in atlases)
                {
                    Debug.Log(pair.Key +" : "+pair.Value.name);
                }

                foreach (KeyValuePair< string,UIFont> pair in fonts)
                {
                    Debug.Log(pair.Key +" : "+pair.Value.name);
                }
                log=false;
            }
	    }

	    /// <summary>
	    /// A font's atlas counts as one usage. Only the first reference queues a load, and only
	    /// when registerAtlas is set; the count is added either way.
	    /// </summary>
	    public static void RegisterFontAtlas(UIFont font)
	    {
	    	if(string.IsNullOrEmpty(font.mAtlasName))
	    		return;
	    	if( atlasReferences.ContainsKey(font.mAtlasName) ){
	    		atlasReferences[font.mAtlasName]++;
	    	}
	    	else{
	    		atlasReferences.Add(font.mAtlasName,1);
		    	if( font.registerAtlas)
		    		LoadAtlas(font.mAtlasName);
	    	}
	    }

	    /// <summary>
	    /// Names without a count entry are ignored, so extra calls cannot push a count below one.
	    /// </summary>
	    public static void UnregisterFontAtlas(UIFont font)
	    {
            if(string.IsNullOrEmpty(font.mAtlasName))
	    		return;
	    	if( atlasReferences.ContainsKey(font.mAtlasName) ){
	    		// When the last user leaves, the count entry is dropped, a load still queued is dropped
	    		// and the atlas is hidden.
	    		if( atlasReferences[font.mAtlasName] ==1 ){
	    			atlasReferences.Remove(font.mAtlasName);
	    			atlasToLoad.Remove(font.mAtlasName);
	    			UnloadAtlas(font.mAtlasName);
	    		}else{
	    			atlasReferences[font.mAtlasName]--;
	    		}
	    	}	    			
	    }

        /// <summary>
        /// Destroys every registered object and resets the maps and counts. The load queues are
        /// kept, so pending names are still instantiated by later Updates.
        /// </summary>
        public void UnloadAll()
        {
            foreach (var pair in atlases)
            {
                Destroy(pair.Value.gameObject);
            }
            atlases = new Dictionary<string, UIAtlas>();
            foreach (var pair in fonts)
            {
                Destroy(pair.Value.gameObject);
            }
            fonts = new Dictionary<string, UIFont>();
            fontReferences = new Dictionary<string,int>();
            atlasReferences = new Dictionary<string,int>();
        }

        /// <summary>
        /// A stale entry whose object was destroyed compares equal to null, so it is removed first
        /// and the new instance takes its place.
        /// </summary>
        public static void RegisterAtlas(UIAtlas atlas)
        {
            if(GetAtlasByName(atlas.name)==null)
                atlases.Remove(atlas.name);
                        
            if (!atlases.ContainsKey(atlas.name))
            {
                atlases.Add(atlas.name, atlas);

                
                if(EventAtlasRegistered!=null)
                    EventAtlasRegistered(atlas);

                // Reading instance may search the scene or instantiate the root prefab if no
                // manager exists yet.
                if(instance!=null)
                    instance.ParentToAtlas(atlas);

            }else{
                Debug.LogWarning("Atlas already registered ! "+atlas.name);
            }
            
        }
        public static void UnregisterAtlas(UIAtlas atlas)
        {
            atlases.Remove(atlas.name);
        }

        /// <summary>
        /// Same flow as RegisterAtlas, keyed on fontName.
        /// </summary>
        public static void RegisterFont(UIFont font)
        {
            Debug.Log("Regisering font : "+font.fontName);
            if(GetFontByName(font.fontName)==null)
                fonts.Remove(font.fontName);

            if (!fonts.ContainsKey(font.fontName))
            {
                Debug.Log("Event registered : "+font.fontName);
                fonts.Add(font.fontName, font);
                
                if(EventFontRegistered!=null)
                    EventFontRegistered(font);

                if(instance!=null)
                    instance.ParentToFont(font);
            }else{
                Debug.LogWarning("Font already registered ! "+font.fontName);
            }
            
        }
        public static void UnregisterFont(UIFont font)
        {
            Debug.Log("Unregister Font "+font.fontName);
            fonts.Remove(font.fontName);
        }

        void OnDestroy()
        {
            if(_instance == this)
            {
                _instance = null;
            }
            Debug.Log("DESTROY UIManager");
        }

        /// <summary>
        /// A second manager destroys itself at once. The survivor is kept across scene loads only
        /// in play mode, since Awake also runs in the editor.
        /// </summary>
        void Awake()
        {
            if(_instance == null)
            {
                _instance = this;
                if(Application.isPlaying)
                    DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log("UIManager Instance already existe, destroying new one");
                DestroyImmediate(gameObject);
                return;
            }
        }

        /// <summary>
        /// Uses the first direct child named Fonts, creating one if none exists.
        /// </summary>
        void ParentToFont(UIFont font)
        {

            if(fontParent == null)
            {
                foreach(Transform child in transform)
                {
                    if(child.name == "Fonts")
                    {
                        fontParent = child;
                        break;
                    }
                }
                if(fontParent == null)
                {
                    fontParent = new GameObject("Fonts").transform;
                    fontParent.parent = transform;
                }
            }

            font.transform.parent = fontParent;
        }
        
        void ParentToAtlas(UIAtlas atlas)
        {
            if(atlasParent == null)
            {
                foreach(Transform child in transform)
                {
                    if(child.name == "Atlas")
                    {
                        atlasParent = child;
                        break;
                    }
                }
                if(atlasParent == null)
                {
                    atlasParent = new GameObject("Atlas").transform;
                    atlasParent.parent = transform;
                }
            }

            atlas.transform.parent = atlasParent;
        }

        /// <summary>
        /// For example, two AddAtlasUsage calls give a count of 2. One RemoveAtlasUsage leaves 1,
        /// and a second removes the entry, drops any pending load and hides the atlas.
        /// </summary>
        public static void AddAtlasUsage(string atlasName)
        {
            if(atlasReferences.ContainsKey(atlasName))
            {
                atlasReferences[atlasName]++;
            }
            else
            {
                atlasReferences.Add(atlasName,1);
                LoadAtlas(atlasName);
            }
        }

	    public static void RemoveAtlasUsage(string atlasName)
	    {
            if(atlasReferences.ContainsKey(atlasName))
            {
                if(atlasReferences[atlasName] == 1 )
                {
                    atlasReferences.Remove(atlasName);
                    atlasToLoad.Remove(atlasName);
                    UnloadAtlas(atlasName);
                }
                else
                {
                    atlasReferences[atlasName]--;
                }
            }
	    }

	    /// <summary>
	    /// Each listed dependency adds one usage, so a name listed twice counts twice; fonts are
	    /// counted in fontReferences.
	    /// </summary>
	    public static void RegisterWindow(UIWindow window)
	    {
            Debug.Log("Registering : "+window.name);
	    	foreach(var atlasName in window.atlasDependencies)
	    	{
	    		AddAtlasUsage(atlasName);
	    	}
	    	
	    	foreach( var fontName in window.fontDependencies )
	    	{
	    		if(fontReferences.ContainsKey(fontName))
	    		{
                    Debug.Log("Updating font usage : " +fontName);
	    			fontReferences[fontName]++;
	    		}
	    		else
	    		{
	    			fontReferences.Add(fontName,1);
	    			LoadFont(fontName);
	    		}
	    	}
	    }
        
        /// <summary>
        /// Reverses RegisterWindow using the window's current dependency lists. If those lists
        /// changed in between, the counts no longer match.
        /// </summary>
        public static void UnregisterWindow(UIWindow window)
        {
	    	foreach(var atlasName in window.atlasDependencies)
	    	{
                RemoveAtlasUsage(atlasName);
	    	}
	    	foreach( var fontName in window.fontDependencies )
	    	{
	    		if(fontReferences.ContainsKey(fontName))
	    		{
	    			if( fontReferences[fontName] == 1 ){
						fontReferences.Remove(fontName);
						fontsToLoad.Remove(fontName);
    					UnloadFont(fontName);
    				}else{
    					fontReferences[fontName]--;
    				}
	    		}
	    	}
	    }
        
        /// <summary>
        /// Caches the transform of the first Camera found on this object or its children. A
        /// transform is reparented only when not already under it, and is then placed at the
        /// camera's local origin with unit scale.
        /// </summary>
        public void ParentToCamera(Transform _transform)
        {
            if (cameraXf == null)
                cameraXf = GetComponentInChildren<Camera>().transform;

            if (_transform.parent != cameraXf )
            {
                _transform.parent = cameraXf;
                _transform.localPosition = Vector3.zero;
                _transform.localScale = Vector3.one;
            }
        }
	#endregion
}

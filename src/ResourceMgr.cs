/*
 * Caches Resources.Load results by name until Reset is called. A name that loads as null is cached
 * too, so it is not retried before Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceMgr : MonoBehaviour
{
    private static Dictionary<string, UnityEngine.Object> _objects = new Dictionary<string, UnityEngine.Object>();
    
    public static void Reset()
    {
        _objects.Clear();
    }
    
    public static UnityEngine.Object LoadResource(string name)
    {
        if (!_objects.ContainsKey(name))
            _objects[name] = Resources.Load(name);
        
        return _objects[name];
    }
}

/*
 * Gives subclass T a static instance. The first read searches the scene with FindObjectOfType and
 * caches the result, and OnDestroy clears the cache so the next read searches again. If no such
 * object exists, the getter returns null.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>  
{
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
            }
            
            return _instance;
        }
    }

    void OnDestroy() 
    {
		_instance = null;
    }
    
    protected static T _instance; 
}

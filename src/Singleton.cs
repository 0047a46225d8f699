using UnityEngine;

/// <summary>
/// Lazy scene singleton: reuses a T already in the scene, otherwise creates a persistent GameObject
/// for it. Static state exists once per closed type T.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static T _instance;
    private static bool applicationIsQuitting = false;

    // This defines a static instance property that _attempts_ to find the manager object in the scene and
    // returns it to the caller.
    public static T Instance
    {
        get
        {
            // Once the app is quitting, no new object is ever created. Without this, an access
            // from another object's OnDestroy during shutdown would spawn a fresh GameObject after
            // _instance was cleared.
            if (applicationIsQuitting)
            {
                
                Debug.Log($"{typeof(T)} [Singleton] is already destroyed. Returning null. Please check HasInstance first before accessing instance in destructor.");
                return default(T);
            }

            // Unity's overloaded == treats a destroyed object as null, so a destroyed instance is
            // searched for or recreated here as well.
            if (_instance == null)
            {
                // Search for existing instance.
                _instance = FindObjectOfType(typeof(T)) as T;

                // Create new instance if one doesn't already exist.
                if (!_instance)
                {
                    // Need to create a new GameObject to attach the singleton to.
                    _instance = new GameObject().AddComponent<T>();
                    // Only a newly created instance is made persistent; one found in the scene
                    // keeps its own lifetime.
                    _instance.gameObject.name = _instance.GetType().FullName;
                
                    // Make instance persistent.
                    DontDestroyOnLoad(_instance);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Checks if the instance is destroyed or not
    /// </summary>
    public static bool HasInstance
    {
        get
        {
            return !IsDestroyed;
        }
    }

    /// <summary>
    /// Checks if the instance is destroyed or not
    /// </summary>
    public static bool IsDestroyed
    {
        get
        {
            if (_instance == null)
            {
                return true;
            }
            return false;
        }
    }


    protected virtual void OnDestroy()
    {
        // Any destroyed T clears the cache, so the next access searches the scene or creates
        // again.
        _instance = null;
        Debug.Log($"{typeof(T)} [Singleton] instance destroyed with the OnDestroy event");
    }

    protected virtual void OnApplicationQuit()
    {
        _instance = null;
        applicationIsQuitting = true;
        Debug.Log($"{typeof(T)} [Singleton] instance destroyed with the OnApplicationQuit event");
    }
}

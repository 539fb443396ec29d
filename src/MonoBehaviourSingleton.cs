using UnityEngine;

/// <summary>
/// Provides a simple Singleton pattern by default. You can specialize it with
/// custom components to provide more functionality.
/// </summary>
/// <typeparam name="T">The most basic type of object that should be used as the Singleton.</typeparam>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : Object
{
    private static T _Instance;

    public static T Instance {
        get {
            // If the instance is null then search the scene for one.
            if (_Instance == null) {
                // Cached after the first lookup, so the scene is searched only while no instance
                // has been found; a destroyed instance compares equal to null and triggers a new
                // search.
                _Instance = FindObjectOfType(typeof(T)) as T;
            }

            return _Instance;
        }
    }
}

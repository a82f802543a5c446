using UnityEngine;

/// <summary>
/// One live instance per type: the cached one, else the one in the scene, else a new object made for it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }

    /// <summary>
    /// True while a live instance exists; unlike Instance it never creates one.
    /// </summary>
    public static bool IsAwake
    {
        get { return instance != null || FindObjectOfType<T>() != null; }
    }

    public static void Activate()
    {
        // Reading Instance creates the object when the scene has none.
        var activeInstance = Instance;
    }
}

public class MonoSingleton<T> : Singleton<T> where T : MonoBehaviour
{
}

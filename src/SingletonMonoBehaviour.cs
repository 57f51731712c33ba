/*
 * Generic base that keeps one instance per component type T. Instance caches a scene object of
 * type T on first use and returns null if none exists. Awake keeps the object that Instance
 * resolves to across scene loads and destroys the GameObject of any other copy.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }

            return instance;
        }
    }

    public static bool IsInstantiated
    {
        get
        {
            return instance != null;
        }
    }

    protected void Awake()
    {
        CheckInstance();
    }

    private bool CheckInstance()
    {
        if (this == Instance)
        {
            DontDestroyOnLoad(this);
            return true;
        }
        Destroy(gameObject);
        return false;
    }
}

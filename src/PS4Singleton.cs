using UnityEngine;

public class PS4Singleton : MonoBehaviour
{
    private static PS4Singleton instance = null;

    public static PS4Singleton Instance
    {
        get
        {
            if (instance)
            {
                return instance;
            }

            // A copy already placed in a scene is preferred over creating a new GameObject.
            instance = FindObjectOfType(typeof(PS4Singleton)) as PS4Singleton;

            if (instance)
            {
                return instance;
            }

            return CreateInstance();
        }
    }

    private static PS4Singleton CreateInstance()
    {
        if (instance)
        {
            return instance;
        }

        // No instance found in scene, we create a new one.
        GameObject obj = new GameObject();

        // We add the PS4Singleton component to the GameObject
        InitializeAudioInstance(obj.AddComponent<PS4Singleton>());

        // AddComponent runs Awake at once, which sets the field; the second initialize call then
        // matches itself and only reassigns it.
        return instance;
    }

    void Awake()
    {
        InitializeAudioInstance(this);
    }

    private static void InitializeAudioInstance(PS4Singleton singletonInstance)
    {
        // The first registered object wins; a repeat call for that same object just reassigns it
        // and marks it again.
        if (instance != null && instance != singletonInstance)
        {
            // If we already have a different instance, we destroy the new one to keep our singleton.
            Destroy(singletonInstance.gameObject);
            return;
        }

        // We set the instance with the current object.
        instance = singletonInstance;

        // We make sure to keep the instance alive every scene change.
        DontDestroyOnLoad(singletonInstance.gameObject);
    }
}

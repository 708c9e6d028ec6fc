using UnityEngine;

public abstract class SingletonMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Set on quit and never cleared by this class.
    /// </summary>
    public static bool Quitting { get; private set; }
    void OnApplicationQuit()
    {
        Quitting = true;
    }
}

/// <summary>
/// Scene-wide single instance of T. Instance returns the registered component, else one found in
/// the scene, else a new GameObject carrying T that survives scene loads; the result is cached,
/// so once made it can be read from any thread. While the application quits nothing new is made
/// and null is returned. A subclass that declares its own Awake hides this one; Instance then
/// finds it through FindObjectOfType.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : SingletonMonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    private static readonly object _lock = new object();

    public static T Instance
    {
        get
        {
            T instance = _instance;
            if (instance != null)
                return instance;

            lock (_lock)
            {
                if (_instance == null)
                {
                    if (Quitting)
                        return null;

                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        T created = go.AddComponent<T>();
                        if (_instance == null)
                            _instance = created;
                        DontDestroyOnLoad(go);
                    }
                }
                return _instance;
            }
        }
    }

    void Awake()
    {
        lock (_lock)
        {
            if (_instance == null)
                _instance = this as T;
        }
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }
}

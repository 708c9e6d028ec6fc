/*
 * Lazily creates one instance of T for each closed generic type on the first read of Instance,
 * with a lock so that concurrent first reads create only one.
 */
using System;

public abstract class SingletonInstance<T> where T : class
{
    private static readonly object Sync = new object();
    private static T _instance = null;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                CreateInstance();
            }
            return _instance;
        }
    }

    private static void CreateInstance()
    {
        lock (Sync)
        {
            if (_instance == null)
            {
                // The true argument lets Activator use a non-public parameterless constructor,
                // such as the protected one a subclass keeps.
                _instance = (T)Activator.CreateInstance(typeof(T), true);
            }
        }
    }

    protected SingletonInstance()
    {
    }
}

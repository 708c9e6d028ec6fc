/*
 * Lazily creates one shared instance per closed type T through reflection, guarded by
 * double-checked locking.
 */
using System;
using System.Reflection;

public abstract class IVSingleton<T> where T : class
{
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

    /// <summary>
    /// Each closed generic type gets its own lock and instance.
    /// </summary>
    private static readonly object Sync = new object();
    private static T _instance = default(T);

    static void CreateInstance()
    {
        lock (Sync)
        {
            if (_instance == null)
            {
                var type = typeof(T);
                var ctors = type.GetConstructors();
                // GetConstructors returns only public constructors, so T must declare none public.
                // CreateInstance with nonPublic true then calls its parameterless one.
                if (ctors.Length > 0)
                {
                    throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour", type.Name));
                }

                _instance = (T)Activator.CreateInstance(type, true);
            }
        }
    }
}

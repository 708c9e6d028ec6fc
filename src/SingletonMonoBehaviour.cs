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

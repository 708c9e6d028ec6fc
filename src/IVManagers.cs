/*
 * Owns one persistent @Managers GameObject and static manager instances exposed through static
 * properties. Instance and Start both call Init. Init finds or creates @Managers, attaches this
 * component and keeps it across scenes. It then initialises the data, resource, sound, network and
 * async resource managers in that order, once.
 */
using UnityEngine;

public class IVManagers : MonoBehaviour     // Parents
{
    // Instance
    static IVManagers s_instance = null;
    /// <summary>
    /// Reading Instance runs Init, so the first access performs the whole setup.
    /// </summary>
    public static IVManagers Instance { get { Init(); return s_instance; } }

    // Manager
    static IVDataManager _data = new IVDataManager();
    static IVResourceManager _resource = new IVResourceManager();
    static IVSoundManagerEx _sound = new IVSoundManagerEx();
    static IVNetworkManager _network = new IVNetworkManager();
    static IVResourceAsyncManager _resourceAsync = new IVResourceAsyncManager();
    static IVCreditManager _credit = new IVCreditManager();
    public static IVDataManager Data { get { return _data; } }
    public static IVResourceManager Resource { get { return _resource; } }
    public static IVSoundManagerEx Sound { get { return _sound; } }
    public static IVNetworkManager Network { get { return _network; } }
    public static IVResourceAsyncManager ResourceAsync { get { return _resourceAsync; } }
    public static IVCreditManager Credit { get { return _credit; } }

    void Start()
    {
        Init();
    }   // 비활성화 방지

    public static void Init()
    {
        if (s_instance == null)
        {
            GameObject go = GameObject.Find("@Managers");
            if (go == null)
            {
                go = new GameObject { name = "@Managers" };
            }

            // s_instance is set before the managers' Init calls, so those calls can reach Instance
            // without repeating setup.
            s_instance = Utils.GetOrAddComponent<IVManagers>(go);

            DontDestroyOnLoad(go);

            _data.Init();
            _resource.Init();
            _sound.Init();
            _network.Init();
            _resourceAsync.Init();
        }
    }
}

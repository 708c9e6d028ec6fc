/*
 * Loads every GameObject and TextAsset stored under one Addressables key, instantiates the prefabs
 * under a persistent parent object and records the text asset names. The coroutine first releases
 * the handles from the previous load, then loads GameObjects and TextAssets one after the other;
 * either failure reports false to the callback and raises an error code on the channel. Download
 * sizes are added to a running total when each size query completes, which can happen after the
 * coroutine has moved on. Before new prefabs are instantiated, the children already under
 * "HoleAssetParent" are destroyed, and that parent survives scene loads.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;

public class IVAddressableAssetsManager : SingletonMonoBehaviour<IVAddressableAssetsManager>
{
    public static string RuntimeLoadPath { get; set; }

    [SerializeField] IVErrorEventChannelSO _loadingErrorChannel;

    protected IVAddressableAssetsManager() { }

    // Get Address Label && Assets
    AsyncOperationHandle<IList<GameObject>> loadWithSingleKeyHandle;
    AsyncOperationHandle<IList<TextAsset>> loadTextAssets;

    public IList<TextAsset> textAssets;

    [HideInInspector] public string[] _minimapName;

    /// <summary>
    /// Running total that is only ever added to, so it grows with every call to
    /// AddressableAssetsLoad.
    /// </summary>
    public long totalDownloadSize = 0;

    protected override void OnAwake()
    {
        RuntimeLoadPath = "https://cdn-assets.example";

        Addressables.InitializeAsync();

        // Starts with three slots and is enlarged by AddressableAssetsLoad when a key holds more
        // text assets.
        _minimapName = new string[3];
    }

    public IEnumerator AddressableAssetsLoad(string key, Action<bool> onFinishedCallback)
    {
        // Both handle fields are reassigned below, so the previous results must be released first
        // or they would stay loaded with no handle left to free them.
        AddressableAssetsRelease();

        Addressables.GetDownloadSizeAsync(key).Completed += op=> {
            totalDownloadSize += op.Result;

            Addressables.Release(op);
        };

        loadWithSingleKeyHandle = Addressables.LoadAssetsAsync<GameObject>(key, obj => {});

        yield return loadWithSingleKeyHandle;

        if(loadWithSingleKeyHandle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Failed)
        {
            // The callback gets false before the error is raised, and the coroutine stops without
            // touching the hole parent.
            onFinishedCallback(false);
            _loadingErrorChannel.RaiseEvent(IVErrorCode.E501);
            yield break;
        }

        IList<GameObject> list = loadWithSingleKeyHandle.Result;

        loadTextAssets = Addressables.LoadAssetsAsync<TextAsset>(key, obj => {});

        yield return loadTextAssets;

        if(loadTextAssets.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Failed)
        {
            onFinishedCallback(false);
            _loadingErrorChannel.RaiseEvent(IVErrorCode.E502);
            yield break;
        }

        textAssets = loadTextAssets.Result;

        // The array only grows, never shrinks: if a previous key gave 5 names and this one gives
        // 2, slots 2 to 4 keep the old names.
        if(textAssets != null && textAssets.Count != 0)
        {
            if (textAssets.Count > _minimapName.Length)
                Array.Resize(ref _minimapName, textAssets.Count);

            for (int i = 0; i < textAssets.Count; i++)
            {
                // The array grows above when a key holds more text assets than it has slots.
                _minimapName[i] = loadTextAssets.Result[i].name;
            }
        }

        GameObject holeParent = GameObject.Find("HoleAssetParent");
        if (holeParent == null)
            holeParent = new GameObject("HoleAssetParent");

        DontDestroyOnLoad(holeParent);

        // Delete all instantiated objects
        foreach(Transform trans in holeParent.transform)
        {
            // Destroy is deferred to the end of the frame, so the old children still exist while
            // the new ones are instantiated below.
            Destroy(trans.gameObject);
        }

        if(list.Count != 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                GameObject obj = Instantiate(list[i], holeParent.transform);

                // find
                int idx = obj.name.IndexOf("("[0]);
                // Instantiate names the copy after the prefab plus "(Clone)", so cutting at the
                // first '(' gives back the prefab name, e.g. "Hole01(Clone)" becomes "Hole01".
                string newName = obj.name.Substring(0, idx);

                obj.name = newName;

                if(obj.name.Contains("onemesh"))
                    IVFieldChecker.SetHoleOneMesh(obj);
            }
        }
        else
        {
            // Exception handling : addressable Load Fail
            Debug.Log("Addressable Error !! ZERO DATA !! ");
            // An empty list raises E501, yet the method still reaches the end and passes true to
            // the callback.
            _loadingErrorChannel.RaiseEvent(IVErrorCode.E501);

            if(SceneManager.GetActiveScene().name == "LoadingScene")
            {
                IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_SCENE;
                IVUtil.IVMoveToLandingPageDelegate();
            }
        }

        // Waits one frame before reporting success.
        yield return null;

        onFinishedCallback(true);

        yield break;
    }

    public void AddressableAssetsRelease()
    {
        if(loadWithSingleKeyHandle.IsValid())
            Addressables.Release(loadWithSingleKeyHandle);

        if(loadTextAssets.IsValid())
            Addressables.Release(loadTextAssets);
    }
}

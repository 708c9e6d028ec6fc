// Stand-in for Unity's UnityEngine.AddressableAssets (Addressables): InitializeAsync, LoadAssetAsync, LoadAssetsAsync,
// GetDownloadSizeAsync, Release, and the AssetReference type. Assets come from what the player or a test provides
// through StandIn.AddressableContent: text assets from files under its Root folder, any other asset (GameObjects,
// sprite atlases, fonts) from the builders registered under a key. A key that gives nothing of the type asked ends
// in Status Failed, as an unknown key does in Unity. Everything is local: download sizes are 0.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>A serialized reference to an addressable asset (a field type only; the game's code loads nothing through it).</summary>
    [Serializable]
    public class AssetReference
    {
    }

    public static class Addressables
    {
        private static readonly HashSet<string> s_Warned = new HashSet<string>();

        public static AsyncOperationHandle InitializeAsync()
        {
            var operation = new AsyncOperation<bool>();
            NextFrame.Post(() => operation.Complete(true, true));
            return new AsyncOperationHandle(operation);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var operation = new AsyncOperation<TObject>();
            NextFrame.Post(() =>
            {
                var assets = Find<TObject>(key, single: true);
                if (assets.Count > 0) operation.Complete(assets[0], true);
                else { WarnNotFound<TObject>(key); operation.Complete(default, false); }
            });
            return new AsyncOperationHandle<TObject>(operation);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var operation = new AsyncOperation<IList<TObject>>();
            NextFrame.Post(() =>
            {
                var assets = Find<TObject>(key, single: false);
                if (assets.Count == 0)
                {
                    WarnNotFound<TObject>(key);
                    operation.Complete(null, false);
                    return;
                }
                foreach (var asset in assets) callback?.Invoke(asset);
                operation.Complete(assets, true);
            });
            return new AsyncOperationHandle<IList<TObject>>(operation);
        }

        /// <summary>Bytes still to download for the key: always 0, everything is local.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            var operation = new AsyncOperation<long>();
            NextFrame.Post(() => operation.Complete(0L, true));
            return new AsyncOperationHandle<long>(operation);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (!handle.IsValid())
            {
                Debug.LogError("Addressables.Release was called on an invalid operation handle.");
                return;
            }
            handle.Operation.References--;
        }

        private static List<TObject> Find<TObject>(object key, bool single)
        {
            string name = key?.ToString() ?? "";
            var assets = global::StandIn.AddressableContent.Load(name, typeof(TObject), single);
            return assets.OfType<TObject>().ToList();
        }

        private static void WarnNotFound<TObject>(object key)
        {
            lock (s_Warned)
            {
                if (s_Warned.Add(key + "|" + typeof(TObject)))
                    Debug.LogWarning($"Addressables: InvalidKeyException: No Location found for Key={key}, Type={typeof(TObject)}");
            }
        }
    }
}

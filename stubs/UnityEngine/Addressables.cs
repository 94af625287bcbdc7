// Stand-in for Addressables: LoadAssetAsync returns what the host registered under the key
// (prefabs, and blank placeholders for art).
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(TObject result) { Result = result; }
        public TObject Result { get; }
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, Object> assets = new();

        /// <summary>Host side: what the addressable group would hold under this key.</summary>
        public static void Register(string key, Object asset) => assets[key] = asset;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            if (assets.TryGetValue(key.ToString(), out var asset) && asset is TObject result)
                return new AsyncOperationHandle<TObject>(result);
            Debug.LogError($"InvalidKeyException: no asset under the key '{key}' of type {typeof(TObject).Name}");
            return new AsyncOperationHandle<TObject>(default);
        }
    }
}

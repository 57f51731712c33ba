/*
 * Serializable Addressables reference limited to ObjectPool assets, so it can be assigned in the
 * inspector.
 */
using UnityEngine;
using QFSW.MOP2;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class AssetReferencePoolObject : AssetReferenceT<ObjectPool>
{
    public AssetReferencePoolObject(string guid) : base(guid)
    { }
}

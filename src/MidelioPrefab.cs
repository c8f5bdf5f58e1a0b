/*
 * Names an asset and the bundle or Resources folder that holds it.
 */
using UnityEngine;

[System.Serializable]
public class MidelioPrefab
{
    public string BundleName;
    public string PrefabName;
}

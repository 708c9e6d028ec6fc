/*
 * Asset, made from the editor's Create menu, holding one device-name string.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Datas/BleData")]
public class BleData : ScriptableObject
{
    public string DeviceName;
}

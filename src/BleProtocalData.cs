/*
 * Asset, made from the editor's Create menu, holding a service UUID and further named strings, all
 * stored as plain text.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Datas/BleProtocalData")]
public class BleProtocalData : ScriptableObject
{
    public string ServiceUUID;
    public string DeviceID;
    public string HW_VER;
    public string FW_VER;
    public string DeviceTime;
    public string CMD;
    public string EVT;
    public string RX;
    public string IR;
    public string HEARTBEAT;
    public string FW;
}

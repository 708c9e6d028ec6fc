/*
 * Declares a plain data holder for ready-zone values and a component that registers
 * OnMqttEventMessage with the DRANOFENConnector singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class  ReadyZoneData
{
    public  int  status = 0;
    public  int  bfind =0;
    public  float  bx = 0;
    public  float  by = 0;
    public  float  bz = 0;

}

public class IVShotData : MonoBehaviour
{
    public  IVGameSystem  _ivGameSystem;

    // Start is called before the first frame update
    void Start()
    {
        // Registration happens in Start and removal in OnDestroy, both with the same method
        // reference, so removal matches the earlier registration.
        DRANOFENConnector.Instance.SetEventMessageHandler(OnMqttEventMessage);
    }

    private void OnDestroy()
    {
        DRANOFENConnector.Instance.UnsetEventMessageHandler(OnMqttEventMessage);
    }

    bool OnMqttEventMessage(byte[] message)
    {
        return true;
    }

    IEnumerator MqttUpdate()
    {
        yield return null;
    }
}

/*
 * Singleton component that holds only a log tag and a protected constructor.
 */
using UnityEngine;
using UnityEngine.Events;

public class IVBluetoothManager : SingletonMonoBehaviour<IVBluetoothManager>
{
    private const string TAG = "BluetoothManager";

    protected IVBluetoothManager() { }
}

/*
 * Tells the assigned IVData component to show Distance data at startup.
 */
using UnityEngine;
using VELSALIO;

public class IVDrivingRange : MonoBehaviour
{
    public GameObject _dataContainer = null;
    public IVData _data = null;

    private void Start()
    {
        _data.Set(IVGameData.GameDataEnum.Distance);
    }
}

/*
 * Watches aiming data published through IVGameData and opens the aiming stick popup whenever a
 * stable reading arrives and no popup exists yet. Three coroutines can publish generated aiming
 * data once per second for as long as the popup object stays active: stable readings with random
 * angles, stable readings at a fixed angle of -5.1, or unstable readings at -5. All of them use
 * one random position chosen in Start. Their output goes back through the same AimingDataToUI
 * event, so a stable reading also passes through CheckOpenPopup.
 */
using System.Collections;
using UnityEngine;
using System;
using Newtonsoft.Json;

public class IVAimStickDetector : MonoBehaviour
{
    public GameObject IVAimingStickPopup;

    private Coroutine _coSendStatus_1_Data;
    private Coroutine _coSendStatus_0_Data;
    private Coroutine _coSendRangeOver_Status_1_data;
    /// <summary>
    /// These are the status codes carried in AimingData.Status.
    /// </summary>
    private const int unstable = 0;
    private const int stable = 1;
    private const int finish = 2;

    private const bool TEST = false;
    private Vector3 _randomPos;

    void Start()
    {
        // The position is fixed for the life of this component: x is between 10 and 30, y is
        // between -10 and 10, and z is 0.
        _randomPos = new Vector3(UnityEngine.Random.Range(10f, 30f), UnityEngine.Random.Range(-10f, 10f), 0f);

        IVGameData._gameDataDelegate += GameDataEvent;
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        { 
            case IVGameData.GameDataEnum.AimingDataToUI:
                {
                    var aimingData = (IVGameData.AimingData)value;

                    if (aimingData.Status == stable)
                    {
                        CheckOpenPopup();
                    }
                }
                break;
        }
    }

    public void CheckOpenPopup()
    {
        // This searches the whole scene, so the popup is opened only when no IVAimingStickPopup
        // instance exists anywhere, not just under this object.
        if (FindObjectOfType<IVAimingStickPopup>() == null)
        {
            IVUtil.ShowAimingStickPopup();
        }
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    private void Update()
    {
    }

    IEnumerator CoSendStatus_1_Data()
    {
        // The loop ends on the first check after the popup object is deactivated, so up to one
        // more reading can be sent after it closes.
        while (IVAimingStickPopup.activeSelf)
        {
            var rd = UnityEngine.Random.Range(-10f, 10f);

            SetGameData(stable, rd, _randomPos);

            yield return new WaitForSeconds(1);
        }

        _coSendStatus_1_Data = null;
    }

    IEnumerator CoSendRangeOverStatus_1_Data()
    {
        while (IVAimingStickPopup.activeSelf)
        {
            SetGameData(stable, -5.1f, _randomPos);

            yield return new WaitForSeconds(1);
        }

        _coSendRangeOver_Status_1_data = null;
    }

    IEnumerator CoSendStatus_0_Data()
    {
        while (IVAimingStickPopup.activeSelf)
        {
            SetGameData(unstable, -5f, _randomPos);

            yield return new WaitForSeconds(1);
        }

        _coSendStatus_1_Data = null;
    }

    private void SetGameData(int status, float angle, Vector3 position)
    {
        IVUtil.SetGameData(IVGameData.GameDataEnum.AimingDataToUI, new IVGameData.AimingData
        {
            Status = status,
            Angle = angle,
            Position = position
        });
    }

    private void ClearAimingDataInPlayerPref()
    {
        // Resets every stored aiming stick status, angle and position component to zero.
        IVUtil.GetSharedData().SetPlayerPrefsInt("aiming_stick_status", 0);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_angle", 0);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.x", 0);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.y", 0);
        IVUtil.GetSharedData().SetPlayerPrefsFloat("aiming_stick_position.z", 0);

    }

    /// <summary>
    /// Stops any running coroutine and clears its handle, so the handle fields stay null whenever
    /// no coroutine is running.
    /// </summary>
    private void StopCoroutines()
    {
        if (_coSendStatus_1_Data != null)
        {
            StopCoroutine(_coSendStatus_1_Data);
            _coSendStatus_1_Data = null;
        }
        if (_coSendStatus_0_Data != null)
        {
            StopCoroutine(_coSendStatus_0_Data);
            _coSendStatus_0_Data = null;
        }
        if (_coSendRangeOver_Status_1_data != null)
        {
            StopCoroutine(_coSendRangeOver_Status_1_data);
            _coSendRangeOver_Status_1_data = null;
        }
    }

}

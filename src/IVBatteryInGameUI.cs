/*
 * Blinks a battery icon in game when the sensor's battery is low, and keeps it transparent
 * otherwise. A battery message at level 15 or below with charging status 0 or 1 starts the blink
 * coroutine. That coroutine loops while the stored level stays under 15 and the status is not 2. A
 * disconnect or scan state clears the icon and stops the blink.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IVBatteryInGameUI : MonoBehaviour
{
    [SerializeField] private Image _batteryImage;

    private readonly Color _transColor = new Color(1, 1, 1, 0);
    private readonly Color _originColor = new Color(1, 1, 1, 1);

    private Coroutine _blinkCoroutine;

    /// <summary>
    /// Static, so the last reading is shared by every instance and kept across scene loads; 999 and
    /// 99 are the starting values before any message arrives.
    /// </summary>
    private static uint _currentLevel = 999;
    private static uint _currentChargingStaus = 99;

    /// <summary>
    /// Starting as CONNECTED means the equality check ignores a first CONNECTED notification.
    /// </summary>
    private DRANOFENConnector.ConnectionStatus connectionStatus = DRANOFENConnector.ConnectionStatus.CONNECTED;

    void Awake()
    {
        Debug.Log("IVBatteryUI::OnAwake()");
        DRANOFENConnector.Instance?.SetBatteryMessageHandler(OnBatteryMessage);
        DRANOFENConnector.Instance?.SetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
    }

    private void OnDestroy()
    {
        Debug.Log("IVBatteryUI::OnDestroy()");
        DRANOFENConnector.Instance?.UnsetBatteryMessageHandler(OnBatteryMessage);
        DRANOFENConnector.Instance?.UnsetBLEConnectionStateChangedHandler(OnConnectionStateChanged);

        if (_blinkCoroutine != null) StopCoroutine(_blinkCoroutine);

    }

    private void OnConnectionStateChanged(int state)
    {
        if (connectionStatus == (DRANOFENConnector.ConnectionStatus)state) return;
        connectionStatus = (DRANOFENConnector.ConnectionStatus)state;

        switch (state)
        {
            case (int)DRANOFENConnector.ConnectionStatus.DISCONNECTED:
            case (int)DRANOFENConnector.ConnectionStatus.SCANNING:
                _batteryImage.color = _transColor;

                if (_blinkCoroutine != null)
                {
                    StopCoroutine(_blinkCoroutine);
                    _blinkCoroutine = null;
                }
                break;
        }
    }


    void Start()
    {
        _batteryImage.color = _transColor;
    }

    private bool OnBatteryMessage(uint level, uint chargingStatus)
    {
        Debug.Log("IVBatteryUI::OnBatteryMessage()");
        _currentLevel = level;
        _currentChargingStaus = chargingStatus;

        if (chargingStatus == 1 || chargingStatus == 0) // charing, None Charging
        {
            if (level <= 15)
            {
                if(_blinkCoroutine == null)
                    _blinkCoroutine = StartCoroutine(BlankCoroutine());
            }
        }
        return true;
    }

    private IEnumerator BlankCoroutine()
    {
        // The loop re-reads the static fields on each pass, so a message with level 15 or more, or
        // with status 2, ends it after the current cycle; entering at exactly 15 exits at once.
        // Each cycle is 0.5 s transparent and then 1 s opaque.
        while (_currentLevel < 15 && _currentChargingStaus != 2)
        {
            _batteryImage.color = _transColor;
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.5f);
            _batteryImage.color = _originColor;
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(1.0f);
        }

        _batteryImage.color = _transColor;
        _blinkCoroutine = null;
    }
}

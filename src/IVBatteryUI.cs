/*
 * Shows the sensor's battery on a menu icon, with a percent label and a cover image whose fill
 * grows as the level drops. Battery messages store the reading in static fields and redraw through
 * UpdateRemainBattery. OnEnable also calls UpdateRemainBattery with the stored values, so a panel
 * shown again keeps the last reading. Disconnect or scan states clear the icon and stop the blink,
 * and a charging status of 2 swaps in the charging sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
public class IVBatteryUI : MonoBehaviour
{
    [SerializeField] private Image _batteryImage;
    [SerializeField] private Image _coverIamge;
    [SerializeField] private Image _lineImage;
    [SerializeField] private TMP_Text _btrText;

    [Space]
    [SerializeField] private Sprite _charginSprite;

    private Sprite _originSprite;

    private readonly Color _transColor = new Color(1, 1, 1, 0);
    private readonly Color _originColor = new Color(1, 1, 1, 1);

    private Coroutine _blinkCoroutine;

    /// <summary>
    /// Public and static, so other code can read the last level; 999 is the start value, which
    /// UpdateRemainBattery treats as no reading yet.
    /// </summary>
    public static uint _currentLevel = 999;
    private static uint _currentChargingStaus = 99;

    private DRANOFENConnector.ConnectionStatus connectionStatus;



    void Awake()
    {
        Debug.Log("IVBatteryUI::OnAwake()");
        DRANOFENConnector.Instance?.SetBatteryMessageHandler(OnBatteryMessage);
        DRANOFENConnector.Instance?.SetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
        // Kept so the discharge branch can restore the normal sprite after the charging sprite was
        // shown.
        _originSprite = _batteryImage.sprite;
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
                _lineImage.color = _transColor;
                if (_btrText != null) _btrText.color = _transColor;

                if (_blinkCoroutine != null)
                {
                    StopCoroutine(_blinkCoroutine);
                    _blinkCoroutine = null;
                }
                break;
        }
    }

  

    void OnEnable()
    {
        UpdateRemainBattery(_currentLevel, _currentChargingStaus);
    }

    private bool OnBatteryMessage(uint level, uint chargingStatus)
    {
        _currentLevel = level;
        _currentChargingStaus = chargingStatus;
        UpdateRemainBattery(level, chargingStatus);
        _batteryImage.color = _originColor;
        _lineImage.color = _originColor;

        if (_btrText != null) _btrText.color = _originColor;
        return true;
    }

    public void UpdateRemainBattery(uint level, uint chargingStatus)
    {
        // With no connector instance the ?. gives null, which is not equal to false, so the check
        // moves on to the level test.
        if (DRANOFENConnector.Instance?.IsBLEConnected == false ||
            _currentLevel == 999)
        {
            _batteryImage.color = _transColor;
            _lineImage.color = _transColor;
            if (_btrText != null) _btrText.color = _transColor;
            return;
        }
        if (_btrText != null) _btrText.text = $"{level}%";
        if (chargingStatus == 1 || chargingStatus == 0)// Discharge
        {
            if (_batteryImage.sprite != _originSprite)
            {
                _batteryImage.sprite = _originSprite;
            }

            // The cover fill steps in quarters: level 80 gives 0, 60 gives 0.25, 30 gives 0.5, and
            // 10 gives 0.75 and also starts the blink below.
            if (level >= 75)
            {
                _coverIamge.fillAmount = 0;
            }
            else if (level >= 50)
            {
                _coverIamge.fillAmount = 0.25f;
            }
            else if (level >= 25)
            {
               
                    _coverIamge.fillAmount = 0.5f;
            }
            else
            {
                _coverIamge.fillAmount = 0.75f;
            }

            if (level <= 15)
            {
                if (_blinkCoroutine == null)
                    _blinkCoroutine = StartCoroutine(BlankCoroutine());
            }
        }
        else if (chargingStatus == 2) // Charging
        {
            // Status values other than 0, 1 and 2 change neither the sprite nor the fill, so only
            // the percent text is updated.
            _batteryImage.sprite = _charginSprite;
            _coverIamge.fillAmount = 0;
        }
    }

    private IEnumerator BlankCoroutine()
    {
        // Each cycle hides the icon for 0.5 s and shows it for 1 s; when the loop ends, the icon
        // keeps the opaque color from the last pass.
        while (_currentLevel < 15 && _currentChargingStaus != 2)
        {
            _batteryImage.color = _transColor;
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.5f);
            _batteryImage.color = _originColor;
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(1.0f);
        }

        _blinkCoroutine = null;
    }

}

/*
 * Shows the paired Bluetooth sensor's name, or a "No device" label, on a menu button, and lets the
 * user pair or unpair. Start picks the first label from the connector's state and the stored name,
 * and later connection changes switch it through OnConnectionStateChanged. A click while connected
 * asks to disconnect. If confirmed, it sets Mqtt_Setup to 0, drops the link and opens the pairing
 * popup; otherwise a click opens the pairing popup directly.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Unity calls this component's event functions after those of scripts with a lower execution order
/// value.
/// </summary>
[DefaultExecutionOrder(310)]
public class IVBluetoothUI : MonoBehaviour
{
    [SerializeField] private Color _noDeviceColor = new Color(255, 192, 0, 1);

    [SerializeField] private RectTransform _bluetoothRect;
    [SerializeField] private Button _bluetoothButton;
    [SerializeField] private Image _bluetoothImage;
    [SerializeField] private TMP_Text _bluetoothText;

    private DRANOFENConnector.ConnectionStatus connectionStatus;

    void Awake()
    {
        DRANOFENConnector.Instance?.SetBLEConnectionStateChangedHandler(OnConnectionStateChanged);

        _bluetoothButton.onClick.AddListener(() =>
        {
            // The selected object is captured before any popup opens, so each callback can hand
            // focus back to it whether the user confirms or cancels.
            GameObject go = EventSystem.current.currentSelectedGameObject;

            IVSoundHelper.PlayMenuClick();

            if (DRANOFENConnector.Instance.IsBLEConnected && !string.IsNullOrEmpty(IVConfig.IV_BLUETOOTHNAME))
            {
                IVUtil.ShowBluetoothDisconnectPopup((req) =>
                {
                    if (req == false)
                    {
                        EventSystem.current.SetSelectedGameObject(go);
                        return;
                    }

                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 0);
                    DRANOFENConnector.Instance.DisconnectBLE();
                    IVUtil.ShowBluetoothPopup((res) =>
                    {
                        EventSystem.current.SetSelectedGameObject(go);
                    });
                });
            }
            else
            {
                
                IVUtil.ShowBluetoothPopup((res) =>
                {
                    EventSystem.current.SetSelectedGameObject(go);
                });
            }
        });
    }


    void OnDestroy()
    {
        DRANOFENConnector.Instance?.UnsetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
    }


    void Start()
    {
        if (DRANOFENConnector.Instance.IsBLEConnected && !string.IsNullOrEmpty(IVConfig.IV_BLUETOOTHNAME))
            OnConnected();
        else
            OnDisconnected();
        
    }

    /// <summary>
    /// Waits 0.1 s before marking the rect for a layout rebuild, so the rebuild runs after the
    /// label text and color have changed.
    /// </summary>
    private IEnumerator LayoutRebuild(RectTransform rt)
    {
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.1f);
        LayoutRebuilder.MarkLayoutForRebuild(rt);
    }

    public void OnConnected()
    {
        Debug.Log("IVBluetoothUI::OnConnected");
        _bluetoothImage.color = Color.white;
        _bluetoothText.color = Color.white;
        string bleName = IVConfig.IV_BLUETOOTHNAME;

        if (!string.IsNullOrEmpty(bleName))
        {
            // Keeps all but the last six characters, then adds a dash and four upper-cased
            // characters from index 11, so the name needs at least 15 characters; a 17-character
            // name "XXXXXXXXXXXabcdef" becomes "XXXXXXXXXXX-ABCD".
            _bluetoothText.text = bleName.Substring(0, bleName.Length- 6) + "-" + bleName.Substring(11, 4).ToUpper();
        }
        StartCoroutine(LayoutRebuild(_bluetoothRect));
    }

    public void OnDisconnected()
    {
        Debug.Log("IVBluetoothUI::OnDisconnected");
        _bluetoothImage.color = _noDeviceColor;
        _bluetoothText.color = _noDeviceColor;
        _bluetoothText.text = "No device";

        StartCoroutine(LayoutRebuild(_bluetoothRect));
    }

    private void OnConnectionStateChanged(int state)
    {
        Debug.Log($"IVBluetoothUI::OnConnectionStateChanged({connectionStatus} -> {(DRANOFENConnector.ConnectionStatus)state})");
        if (connectionStatus == (DRANOFENConnector.ConnectionStatus)state) return;

        connectionStatus = (DRANOFENConnector.ConnectionStatus)state;

        switch (state)
        {
            case (int)DRANOFENConnector.ConnectionStatus.CONNECTED:
                OnConnected();
                break;
            case (int)DRANOFENConnector.ConnectionStatus.DISCONNECTED:
            case (int)DRANOFENConnector.ConnectionStatus.SCANNING:
            // CONNECTING also shows "No device", so the name appears only once a link is made.
            case (int)DRANOFENConnector.ConnectionStatus.CONNECTING:
                OnDisconnected();
                break;
        }
    }
}

/*
 * Shows an in-game Bluetooth icon only while the sensor is disconnected: a connection makes the
 * image transparent, and a disconnect or scan restores the color captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
[DefaultExecutionOrder(310)]
public class IVBluetoothUIGame : MonoBehaviour
{
    [SerializeField] private Image _bluetoothImage;
    
    
   
    private Color _origin;
    private Color _transparent;
    private DRANOFENConnector.ConnectionStatus connectionStatus;

    void Awake()
    {
        DRANOFENConnector.Instance?.SetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
        // Captured before Start changes the image, so OnDisconnected can restore the designed
        // color.
        _origin = _bluetoothImage.color;
        _transparent = new Color(_origin.r, _origin.b, _origin.g, 0);

    }


    void OnDestroy()
    {
        DRANOFENConnector.Instance?.UnsetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
    }


    void Start()
    {

        // Starts hidden and assumes a connection, then takes the sensor's link as it is now.
        connectionStatus = DRANOFENConnector.ConnectionStatus.CONNECTED;
        OnConnected();
        if (DRANOFENConnector.Instance?.IsBLEConnected == false)
            OnConnectionStateChanged((int)DRANOFENConnector.ConnectionStatus.DISCONNECTED);
    }

    private void OnConnectionStateChanged(int state)
    {
        // Repeated states return here, so once Start has seeded CONNECTED, only a real change
        // recolors the icon.
        if (connectionStatus == (DRANOFENConnector.ConnectionStatus)state) return;

        connectionStatus = (DRANOFENConnector.ConnectionStatus)state;

        switch (state)
        {
            case (int)DRANOFENConnector.ConnectionStatus.CONNECTED:
                OnConnected();
                break;
            case (int)DRANOFENConnector.ConnectionStatus.DISCONNECTED:
            // CONNECTING matches no case, so the icon keeps its current color.
            case (int)DRANOFENConnector.ConnectionStatus.SCANNING:
                OnDisconnected();
                break;
        }
    }

    public void OnConnected()
    {
        _bluetoothImage.color = _transparent;
    }

    private IEnumerator LayoutRebuild(RectTransform rt)
    {
        // A null target ends the coroutine without waiting.
        if (rt == null) yield break;

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(0.1f);
        LayoutRebuilder.MarkLayoutForRebuild(rt);
    }

    public void OnDisconnected()
    {
        _bluetoothImage.color = _origin;
    }
}

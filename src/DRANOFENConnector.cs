using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VELSALIO;
using VELSALIO.Web;
using Newtonsoft.Json;
using UnityEngine;
#if UNITY_IOS
#endif

public class DRANOFENConnector : SingletonMonoBehaviour<DRANOFENConnector>
{
    private const string TAG = "DRANOFENConnector";

    public enum ConnectionStatus {
        DISCONNECTED = 0,
        CONNECTING = 1,
        CONNECTED = 2,
        DISCONNECTING = 3,
        SCANNING = 4
    }

    // state of the native WriteChunk progress callback (state, total, current)
    public enum UpdateBegin {
        UPDATE_BEGIN_ERROR = -1,
        UPDATE_BEGIN_NONE_UPDATEABLE = 0,
        UPDATE_BEGIN_PROCESS = 1
    }

    // first byte of a value of 86602102; 0x11 is also the type of the commands sent (MQTT message)
    public enum MessageProtocol : byte {
        TYPE_EVENT_MESSAGE = 0x11,
        TYPE_IR_MESSAG = 0x12,
        TYPE_HEART_BEAT_MESSAG = 0x13,
        TYPE_BATTERY_MESSAGE = 0x14
    }

    private enum MODULES {
        MMI = 0,
        LM,
        LAUNCHER,
        MODULE_COUNT
    }

    /***
     native interface common
    ***/
    private IosContainer iosContainer;
    private BLEClient.ClientWrapper clientWrapper;

    // callback handlers
    private BLEClient.ClientWrapper.ScanResultHandler               mScanResultHandler;
    private BLEClient.ClientWrapper.ConnectionStateChangedHandler   mConnectionStateChangedHandler;
    private BLEClient.ClientWrapper.ServiceDiscoveredHandler        mServiceDiscoveredHandler;
    private BLEClient.ClientWrapper.CharacteristicValueChangedHandler mCharacteristicValueChangedHandler;
    private BLEClient.ClientWrapper.NotificationHandler             mNotificationHandler;

    private PluginCallback pluginCallback = null;
    // send events
    public delegate void fnScanResultHandler(string address, string name, int rssi);
    public delegate void fnBLEConnectionStateChangedHandler(int state);
    public delegate void fnBLEInitStateChangedHandler(int state);
    public delegate void fnServiceDiscoveredHandler(int type, string uuid, int uuidLength);
    public delegate void fnCharacteristicValueChangedHandler(string uuid, byte[] value);
    public delegate void fnNotificationHandler(string uuid, byte[] value);
    public delegate void fnDownloadProgressHandler(int state, int total, int current);

    public delegate bool fnEventMessageHandler(byte[] value);
    public delegate bool fnIRMessageHandler(uint code, int repeat);
    public delegate bool fnBatteryMessageHandler(uint batteryLevel, uint chargingStatus);
    public delegate bool fnHeartBeatMessageHandler();
    public delegate void fnMessageHandler(string uuid, byte[] value);

    private fnScanResultHandler _scanResultHandler = null;
    private fnServiceDiscoveredHandler _serviceDiscoveredHandler = null;
    private fnBLEConnectionStateChangedHandler _bleConnectionStateChangedHandler = null;
    private fnCharacteristicValueChangedHandler _characteristicValueChangedHandler = null;
    private fnNotificationHandler _notificationHandler = null;
    private fnDownloadProgressHandler _downloadProgressHandler = null;

    private static int refCount = 0;
    private ConnectionStatus m_BLEConnectionStatus;
    private CancellationTokenSource m_CancellationTokenSource;
    public float _connectTime = -1.0f;
    private string _previousBTName = string.Empty;
    public bool useBLE = true;

    protected DRANOFENConnector() {
    }

    public static byte[] HexStringToByteArray(String s) 
    {
        return Enumerable.Range(0, s.Length)
            .Where(x => x % 2 == 0)
            .Select(x => Convert.ToByte(s.Substring(x, 2), 16))
            .ToArray();
    }

    async Task StartScanImpl(bool enableFilter) 
    {
        Debug.Log($"{TAG}::StartScanImpl({enableFilter}) >>>");
#if UNITY_IOS
        iosContainer.CallClientFunction("StartScan", enableFilter);
#else
        BLEClient.ClientWrapper.StartScan(enableFilter);
#endif
        Debug.Log($"{TAG}::StartScanImpl({enableFilter}) <<<");
    }

    public void StartScan(bool enableFilter)
    {
        Debug.Log($"{TAG}::StartScan({enableFilter}) >>>");
        Task.Factory.StartNew(() => StartScanImpl(enableFilter));
        Debug.Log($"{TAG}::StartScan({enableFilter}) <<<");
    }

    async Task StopScanImpl() {
        Debug.Log("DRANOFENConnector::StopScanImpl >>>");
        #if UNITY_IOS
        iosContainer.CallClientFunction("StopScan");
        #else
        BLEClient.ClientWrapper.StopScan();
        #endif
        Debug.Log("DRANOFENConnector::StartScanImpl >>>");
    }

    public void StopScan() {
        Debug.Log("DRANOFENConnector::StopScan");
        Task.Factory.StartNew(() => StopScanImpl());        
    }

    async Task DiscoverServicesImpl() {
        Debug.Log("DRANOFENConnector::DiscoverServicesImpl");
        #if UNITY_IOS
        iosContainer.CallClientFunction("DiscoverServices");
        #else
        BLEClient.ClientWrapper.DiscoverServices();
        #endif
    }

    public void DiscoverServices() {
        Debug.Log("DRANOFENConnector::DiscoverServices");
        Task.Factory.StartNew(() => DiscoverServicesImpl());        
    }

    public void SetScanResultHandler(fnScanResultHandler handler) {
        _scanResultHandler += handler;
    }

    public void UnsetScanResultHandler(fnScanResultHandler handler) {
        _scanResultHandler -= handler;
    }

    public void OnScanResult(string address, int addressLength, string name, int nameLength, int rssi) {
        Debug.Log($"[ {address} : {name}, {rssi}]");
        if (_scanResultHandler != null) {
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (_scanResultHandler != null) _scanResultHandler(address, name, rssi);
            });
        }
    }

    public void SetServiceDiscoveredHandler(fnServiceDiscoveredHandler handler) {
        Debug.Log($"{TAG}::SetServiceDiscoveredHandler [ {handler} ]");
        _serviceDiscoveredHandler += handler;
    }

    public void UnsetServiceDiscoveredHandler(fnServiceDiscoveredHandler handler) {
        Debug.Log($"{TAG}::UnsetServiceDiscoveredHandler [ {handler} ]");
        _serviceDiscoveredHandler -= handler;
    }

    public void OnServiceDiscovered(int type, string uuid, int uuidLength) {
        if (_serviceDiscoveredHandler != null) {
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (_serviceDiscoveredHandler != null) _serviceDiscoveredHandler(type, uuid, uuidLength);
            });
        }

        if (string.Equals(uuid, "86602101-6b7e-439a-bdd1-489a3213e9bb", StringComparison.OrdinalIgnoreCase)) {
            Task.Factory.StartNew(() => EnableNotification(uuid));
        }
    }

    public void SetBLEConnectionStateChangedHandler(fnBLEConnectionStateChangedHandler handler) {
        Debug.Log($"{TAG}::SetBLEConnectionStateChangedHandler({handler})");
        _bleConnectionStateChangedHandler += handler;
    }

    public void UnsetBLEConnectionStateChangedHandler(fnBLEConnectionStateChangedHandler handler) {
        Debug.Log($"{TAG}::UnsetBLEConnectionStateChangedHandler({handler})");
        _bleConnectionStateChangedHandler -= handler;
    }

    async Task OnBLEConnectionStateChangedImpl(int state) {
        Debug.Log($"{TAG}::OnBLEConnectionStateChangedImpl({state})");
        if (_bleConnectionStateChangedHandler != null) {
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (_bleConnectionStateChangedHandler != null) {
                    if(state == 2)
                        Debug.Log("DRANOFENConnector: BLE Connection Success");
                    _bleConnectionStateChangedHandler(state);
                }
            });
        }
    }

    public void OnBLEConnectionStateChanged(int state) {
        Debug.Log($"{TAG}::OnBLEConnectionStateChanged({state}) [  handler: {_bleConnectionStateChangedHandler} ]");
        m_BLEConnectionStatus = (ConnectionStatus)state;
        Task.Factory.StartNew(() => OnBLEConnectionStateChangedImpl(state));        
    }

    public void SetCharacteristicValueChangedHandler(fnCharacteristicValueChangedHandler handler) {
        Debug.Log($"{TAG}::SetCharacteristicValueChangedHandler({handler})");
        _characteristicValueChangedHandler += handler;
    }

    public void UnsetCharacteristicValueChangedHandler(fnCharacteristicValueChangedHandler handler) {
        Debug.Log($"{TAG}::UnsetCharacteristicValueChangedHandler({handler})");
        _characteristicValueChangedHandler -= handler;
    }

    public void OnCharacteristicValueChanged(string uuid, string value) {
        Debug.Log($"DRANOFENConnector::OnCharacteristicValueChanged({uuid})");
        Debug.Log($"{TAG}: OnCharacteristicValueChanged - [ handler: {_characteristicValueChangedHandler}]");
        if (_characteristicValueChangedHandler != null) {
            Task.Factory.StartNew(() => {
                UnityMainThreadDispatcher.Instance().Enqueue(() => {
                    if (_characteristicValueChangedHandler != null) _characteristicValueChangedHandler(uuid, HexStringToByteArray(value));
                });
            });
        }
    }

    public void SetNotificationHandler(fnNotificationHandler handler) {
        Debug.Log($"{TAG}::SetNotificationHandler({handler})");
        _notificationHandler += handler;
    }

    public void UnsetNotificationHandler(fnNotificationHandler handler) {
        Debug.Log($"{TAG}::UnsetNotificationHandler({handler})");
        _notificationHandler -= handler;
    }

    public void OnNotify(string uuid, byte[] value) {
        Debug.Log($"DRANOFENConnector::OnNotify({uuid})");
        Debug.Log($"{TAG}: OnNotify - [ handler: {_notificationHandler}]");
        if (_notificationHandler != null) {
            Task.Factory.StartNew(() => {
                UnityMainThreadDispatcher.Instance().Enqueue(() => {
                    if (_notificationHandler != null) _notificationHandler(uuid, value);
                });
            });
        }
    }

    Task ConnectImpl(string address) {
        Debug.Log($"DRANOFENConnector::ConnectImpl +++");
        IVConfig.IV_BLUETOOTHNAME = address;
        int ret = -1;

        #if UNITY_IOS
        iosContainer.CallClientFunction("Connect:iOSCallback:", address);
        ret = 0;
        #else
        ret = BLEClient.ClientWrapper.Connect(address);
        #endif
        if (ret != 0)
        {
            IVConfig.IV_BLUETOOTHNAME = string.Empty;
        }
        Debug.Log($"{TAG}::ConnectImpl --- {ret}");

        return Task.CompletedTask;
    }

    public void ConnectBLE(string address) {
        Debug.Log("DRANOFENConnector::Connect to " + address);
        Task.Factory.StartNew(() => ConnectImpl(address));
    }

    Task DisconnectImpl() {
        Debug.Log($"DRANOFENConnector::DisconnectImpl +++");
#if UNITY_IOS
        iosContainer.CallClientFunction("Disconnect");
#else
        BLEClient.ClientWrapper.Disconnect();
#endif
        Debug.Log($"DRANOFENConnector::DisconnectImpl ---");
        return Task.CompletedTask;
    }

    public void DisconnectBLE() {
        Debug.Log("DRANOFENConnector::Disconnect from ...");
        Task.Factory.StartNew(() => DisconnectImpl());
    }

    async void EnableNotificationImpl(string uuid)
    {
        #if UNITY_IOS
        iosContainer.CallClientFunction("EnableNotification", uuid);
        #else
        BLEClient.ClientWrapper.EnableNotification(uuid);
        #endif
    }

    public void EnableNotification(string uuid) {
        Debug.Log("DRANOFENConnector::EnableNotification ...");
        Task.Factory.StartNew(() => EnableNotificationImpl(uuid));
    }


    async void DisableNotificationImpl(string uuid)
    {
        #if UNITY_IOS
        iosContainer.CallClientFunction("DisableNotification", uuid);
        #else
        BLEClient.ClientWrapper.DisableNotification(uuid);
        #endif
    }

    public void DisableNotification(string uuid) {
        Debug.Log("DRANOFENConnector::DisableNotification ...");
        Task.Factory.StartNew(() => DisableNotificationImpl(uuid));        
    }

    async void SendCommandImpl(byte[] cmd)
    {
        Debug.Log("DRANOFENConnector::SendCommandImpl ...");
        byte[] buffer = new byte[cmd.Length+1];
        buffer[0] = 0x11; // implicit for MQTT message
        Array.Copy(cmd, 0, buffer, 1, cmd.Length);
        #if UNITY_IOS
        iosContainer.CallClientFunction("Write", "86602101-6b7e-439a-bdd1-489a3213e9bb", buffer);
        #else
        BLEClient.ClientWrapper.Write("86602101-6b7e-439a-bdd1-489a3213e9bb", buffer);
        #endif
    }

    public void SendCommand(byte[] cmd) {
        Debug.Log("DRANOFENConnector::SendCommand(" + BitConverter.ToString(cmd).Replace("-", "") + ")");
        Task.Factory.StartNew(() => SendCommandImpl(cmd));
    }

    public void OnDownloadProgress(int state, int total, int current) {
        if (_downloadProgressHandler != null) {
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (_downloadProgressHandler != null) _downloadProgressHandler(state, total, current);
            });
        }
    }

    public void Download(byte[] chunk, string filename, fnDownloadProgressHandler handler) {
        _downloadProgressHandler = handler;
        #if UNITY_IOS
        iosContainer.CallClientFunction("WriteChunk", "86602201-6b7e-439a-bdd1-489a3213e9bb", chunk, filename, new fnDownloadProgressHandler(OnDownloadProgress));
        #else
        BLEClient.ClientWrapper.WriteChunk("86602201-6b7e-439a-bdd1-489a3213e9bb", chunk, filename, new BLEClient.ClientWrapper.DownloadProgressHandler(OnDownloadProgress));
        #endif
    }

    public int Read(string uuid, out byte[] data) {
        int ret = 0;
        #if UNITY_IOS
        iosContainer.CallClientFunction("Read", out data, uuid);
        ret = data.Length;
        #else
        ret = BLEClient.ClientWrapper.Read(uuid, out data);
        #endif
        Debug.Log($"{TAG}::Read({uuid}) -> ({ret}) bytes: {data}");
        return ret;
    }

    protected override void OnAwake() {
        Debug.Log("DRANOFENConnector::OnAwake");
        m_BLEConnectionStatus = ConnectionStatus.DISCONNECTED;

#if UNITY_IOS
        // initialize native side. just once
        if(refCount == 0) {
            // create container
            iosContainer = new IosContainer(); 
            // create a native container (instance) and link C++ event handler to it
            if(iosContainer != null) {
                iosContainer.CallContainerFunction("CreateClientInstance", "BleClient"); 
                Debug.Log($"{TAG}::OnAwake: CreateClientInstance done");
                iosContainer.CallContainerFunction("EnableLogging", true);
                iosContainer.CallContainerFunction("EnableClientLogging", true);
            }
            refCount++;
        }
#else
        // initialize native side. just once
        if(refCount == 0) {
            pluginCallback = new PluginCallback();
            mScanResultHandler = new BLEClient.ClientWrapper.ScanResultHandler(pluginCallback.OnScanResult);
            mConnectionStateChangedHandler = new BLEClient.ClientWrapper.ConnectionStateChangedHandler(pluginCallback.OnConnectionStateChanged);
            mServiceDiscoveredHandler = new BLEClient.ClientWrapper.ServiceDiscoveredHandler(pluginCallback.OnServiceDiscovered);
            mCharacteristicValueChangedHandler = new BLEClient.ClientWrapper.CharacteristicValueChangedHandler(pluginCallback.OnCharacteristicValueChanged);
            mNotificationHandler = new BLEClient.ClientWrapper.NotificationHandler(pluginCallback.OnNotify);

			BLEClient.ClientWrapper.SetScanResultHandler(mScanResultHandler);
			BLEClient.ClientWrapper.SetConnectionStateChangedHandler(mConnectionStateChangedHandler);
			BLEClient.ClientWrapper.SetServiceDiscoveredHandler(mServiceDiscoveredHandler);
			BLEClient.ClientWrapper.SetCharacteristicValueChangedHandler(mCharacteristicValueChangedHandler);
			BLEClient.ClientWrapper.SetNotificationHandler(mNotificationHandler);

            BLEClient.ClientWrapper.Open();
            refCount++;
        }
#endif

        this.m_CancellationTokenSource = new CancellationTokenSource();

        Debug.Log($"{TAG}::OnAwake: refCount: {refCount}");
    }

    void OnEnable() {
        Debug.Log("DRANOFENConnector::OnEnable");

        CancellationToken token = m_CancellationTokenSource.Token;

        this.SetBLEConnectionStateChangedHandler(new fnBLEConnectionStateChangedHandler(this.onConnectionStateChanged));
        this.SetServiceDiscoveredHandler(new fnServiceDiscoveredHandler(this.onServiceDiscovered));
        this.SetCharacteristicValueChangedHandler(new fnCharacteristicValueChangedHandler(this.onCharacteristicValueChanged));
    }
    
    void OnApplicationQuit(){
        BLEClient.ClientWrapper.StopScan();
        BLEClient.ClientWrapper.Disconnect();
    }

    void OnDisable() {
        Debug.Log("DRANOFENConnector::OnDisable");

        this.m_CancellationTokenSource.Cancel();

        this.UnsetCharacteristicValueChangedHandler(new fnCharacteristicValueChangedHandler(this.onCharacteristicValueChanged));
        this.UnsetServiceDiscoveredHandler(new fnServiceDiscoveredHandler(this.onServiceDiscovered));
        this.UnsetBLEConnectionStateChangedHandler(new fnBLEConnectionStateChangedHandler(this.onConnectionStateChanged));
    }

    void OnDestroy() {
        Debug.Log("DRANOFENConnector::OnDestroy");
        refCount--;
        Debug.Log($"{TAG}::OnDestroy:refCount: {refCount}");
        if(refCount == 0) {
#if UNITY_IOS
            iosContainer.CallContainerFunction("DestroyClientInstance"); 
            Debug.Log($"{TAG}::OnAwake: DestroyClientInstance done");
            // destroy container
            iosContainer.Dispose();
            iosContainer = null;
#else
			BLEClient.ClientWrapper.SetNotificationHandler(null);
			BLEClient.ClientWrapper.SetServiceDiscoveredHandler(null);
			BLEClient.ClientWrapper.SetConnectionStateChangedHandler(null);
			BLEClient.ClientWrapper.SetScanResultHandler(null);
            BLEClient.ClientWrapper.Close();
#endif            
        }
    }

    private fnEventMessageHandler _eventMessageHandler = null;

    public void SetEventMessageHandler(fnEventMessageHandler handler)
    {
        _eventMessageHandler += handler;
    }

    public void UnsetEventMessageHandler(fnEventMessageHandler handler)
    {
        _eventMessageHandler -= handler;
    }

    public void OnEventMessage(byte[] message)
    {
        if (_eventMessageHandler != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (_eventMessageHandler != null) _eventMessageHandler(message);
            });
        }
    }

    // handlers
    private fnIRMessageHandler _irMessageHandler = null;

    public void SetIRMessageHandler(fnIRMessageHandler handler) {
        Debug.Log($"{TAG}::SetIRMessageHandler({handler})");
        _irMessageHandler += handler;
    }

    public void UnsetIRMessageHandler(fnIRMessageHandler handler) {
        Debug.Log($"{TAG}::UnsetIRMessageHandler({handler})");
        _irMessageHandler -= handler;
    }

    public void OnIRMessage(byte[] message)
    {
        if (message.Length < 4)
        {
            Debug.LogError($"IR message is too short ({BitConverter.ToString(message)}:{message.Length})");
            return;
        }

        UInt32 code = BitConverter.ToUInt32(message, 0);
        int repeat = (message.Length > 4 ? message[4] : 0);
        
        Debug.Log($"process ir: {code}, {repeat}, {_irMessageHandler}");

        if (_irMessageHandler != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                if (_irMessageHandler != null) _irMessageHandler(code, repeat);
            });
        }
    }

    private fnBatteryMessageHandler _batteryMessageHandler = null;

    public void SetBatteryMessageHandler(fnBatteryMessageHandler handler)
    {
        _batteryMessageHandler += handler;
    }

    public void UnsetBatteryMessageHandler(fnBatteryMessageHandler handler)
    {
        _batteryMessageHandler -= handler;
    }

    public void OnBatteryMessage(byte[] message)
    {
        Debug.Log($"{TAG}::OnBatteryMessage({BitConverter.ToString(message)}): [ handler: {_batteryMessageHandler} ]");

        UInt32 batteryLevel = 0;
        UInt32 chargingStatus = 0;
        batteryLevel = message[0];
        if(message.Length >= 2) {
            chargingStatus = message[1];
        }
        Debug.Log($"battery: {batteryLevel}, {chargingStatus}");
        IVBatteryUI._currentLevel = batteryLevel;

        if (_batteryMessageHandler != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                if (_batteryMessageHandler != null) _batteryMessageHandler(batteryLevel, chargingStatus);
            });
        }
    }

    public bool IsBLEConnected {
        get {
            return (this.m_BLEConnectionStatus == ConnectionStatus.CONNECTED);
        }
    }   

    public float GetTimeSinceConnect()
    {
        return Time.realtimeSinceStartup - _connectTime;
    }

    private fnHeartBeatMessageHandler _heartbeatMessageHandler = null;

    public void SetHeartBeatMessageHandler(fnHeartBeatMessageHandler handler)
    {
        _heartbeatMessageHandler += handler;
    }

    public void UnsetHeartBeatMessageHandler(fnHeartBeatMessageHandler handler)
    {
        _heartbeatMessageHandler -= handler;
    }

    public void OnHeartBeatMessage(byte[] message)
    {
        if (_heartbeatMessageHandler != null)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                if (_heartbeatMessageHandler != null) _heartbeatMessageHandler();
            });
        }
    }

    private fnMessageHandler _messageHandler = null;

    public void SetMessageHandler(fnMessageHandler handler) {
        Debug.Log($"{TAG}::SetIRMessageHandler({handler})");
        _messageHandler += handler;
    }

    public void UnsetMessageHandler(fnMessageHandler handler) {
        Debug.Log($"{TAG}::UnsetIRMessageHandler({handler})");
        _messageHandler -= handler;
    }

    public void OnMessage(string uuid, byte[] payload) {
        Debug.Log($"DRANOFENConnector::OnMessage({uuid}, {BitConverter.ToString(payload)})");
    }

    public void onConnectionStateChanged(int state)
    {
        Debug.Log($"{TAG}::onConnectionStateChanged({state})");
        switch(state) {
            case 0: // disconnected
                Debug.Log($"{TAG}::onConnectionStateChanged({state}):DISCONNECTED");
                _previousBTName = IVConfig.IV_BLUETOOTHNAME;
                IVConfig.IV_BLUETOOTHNAME = String.Empty;
                break;
            case 1: // connecting
                Debug.Log($"{TAG}::onConnectionStateChanged({state}):CONNECTING");
                break;
            case 2: // connected
                Debug.Log($"{TAG}::onConnectionStateChanged({state}):CONNECTED");
                if (String.IsNullOrEmpty(IVConfig.IV_BLUETOOTHNAME))
                {
                    IVConfig.IV_BLUETOOTHNAME = _previousBTName;
                }
                #if UNITY_EDITOR
                if(string.IsNullOrEmpty(IVConfig.IV_BLUETOOTHNAME)) {
                    #if UNITY_IOS
                    IVConfig.IV_BLUETOOTHNAME = "0000";
                    #else
                    IVConfig.IV_BLUETOOTHNAME = "00000";
                    #endif
                }
                #endif

                IVConfig.IV_BLUETOOTH_UPDATE = false;
                _connectTime = Time.realtimeSinceStartup;
                DiscoverServices();
                StartCoroutine(CoGetDeviceUUID());

                if (IVShotManager.Instance._hg_status == IVShotManager.HG_STATUS.HG_STATUS_DETECT ||
                    IVShotManager.Instance._hg_status == IVShotManager.HG_STATUS.HG_STATUS_READY)
                {
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                }
                StartCoroutine(CoFirmwareVersionChk());
                if (!IVUtil.GetActiveSceneName().Contains("Main"))
                {
                    StartCoroutine(RetrySetClub());
                }
              
                break;
            case 3: // disconnecting
                Debug.Log($"{TAG}::onConnectionStateChanged({state}):DISCONNECTING");
                break;
        }
    }
    
    private IEnumerator RetrySetClub()
    {
        int retryCnt = 0;
        yield return new WaitForSeconds(2);
        for(; retryCnt < 2; retryCnt++)
        {
            IVClubData.currentClub = IVClubData.currentClub;
            yield return new WaitForSeconds(1);
        }
    }
    private IEnumerator NoBTSignal()
    {
        DisconnectBLE();
        IVConfig.IV_BLUETOOTHNAME = null;
        IVUtil.GetIVMain().BluetoothUISet();

        yield return IVUtil.YieldInstructionCache.WaitForSeconds(3);
        IVUtil.ShowBluetoothPopup((res) => {

        }); 
    }

    private IEnumerator CoGetDeviceUUID()
    {
        int retryCount = 0;
        do {
            byte[] serialData;
            int serialSize = SingletonMonoBehaviour<DRANOFENConnector>.Instance.Read("86602001-6b7e-439a-bdd1-489a3213e9bb", out serialData);
            if(serialSize > 0) {
                byte[] bSerial = new byte[serialSize];
                Array.Copy(serialData, bSerial, serialSize);
                Debug.Log("DRANOFENConnector.CoGetDeviceUUID: (deviceUuid) -" + Encoding.Default.GetString(bSerial));
                IVConfig.CONNECTED_DEVICE_SERIALNUMBER = Encoding.Default.GetString(bSerial).Trim();
                Api.GetWallet(VELSALIO.Model.Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER, res => {
                    if (res != null)
                    {
                        if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                        {
                            if (res.data.ContainsKey("deviceCreditWallet"))
                            {
                                int cnt = int.Parse(res.data["deviceCreditWallet"]["balance"].ToString());
                                VELSALIO.Model.Me.Instance.Device_CreditBalance = cnt;
                                IVUtil.SetUserCreditUI();
                            }
                        }
                        else
                        {
                            Debug.Log(" @[GetWallet] Error code : "+ res.statuscode.ToString());
                        }
                    }
                });
                break;
            }
            Debug.Log(String.Format(" @@ [Device BT] Failed get deviceUuid !!! retryCnt {0}", retryCount));
            yield return new WaitForSeconds(1.0f);
        } while(retryCount++ < 3);
    }

    private IEnumerator CoFirmwareVersionChk() 
    {
        byte[] versionData = null; 
        int retryCount = 0;
        do
        {
            SingletonMonoBehaviour<DRANOFENConnector>.Instance.Read("86602003-6b7e-439a-bdd1-489a3213e9bb", out versionData);
            if (versionData != null)
                break;

            yield return new WaitForSeconds(1.0f);

        } while (retryCount++ < 3);

        if (versionData == null)
            yield break;


        Debug.Log("DRANOFENConnector.FirmwareVersionChk: [VER(dev_raw)] "+ Encoding.Default.GetString(versionData));

        string[] device_version = new string[(int)MODULES.MODULE_COUNT];
        string[] server_version = new string[(int)MODULES.MODULE_COUNT];
        string[] firmware_ver = new string[2];
        int update_mmi = 0, update_lm = 0;

        var versionString = JsonConvert.DeserializeObject<Dictionary<string, string>>(Encoding.Default.GetString(versionData));

        versionString.TryGetValue("mmi", out device_version[(int)MODULES.MMI]);
        versionString.TryGetValue("lm", out device_version[(int)MODULES.LM]);
        if(device_version[(int)MODULES.MMI] != null) {
            var split = device_version[(int)MODULES.MMI].Split(' ');
            device_version[(int)MODULES.MMI] = split[0];
        } else {
            yield break;
        }

        Debug.Log("DRANOFENConnector.FirmwareVersionChk: [VER(dev)] MMI: " + device_version[(int)MODULES.MMI]
                + ", LM: " + device_version[(int)MODULES.LM]); 
        
        IVConfig.CONNECTED_DEVICE_MMI_VERSION = device_version[(int)MODULES.MMI];
        IVConfig.CONNECTED_DEVICE_LM_VERSION = device_version[(int)MODULES.LM];

        IVUserActivityManager.Instance.LogDeviceConnect();

        UnityEngine.Object.FindObjectOfType<IVBacktraceManager>()?.SetAttribute("MMI Version", IVConfig.CONNECTED_DEVICE_MMI_VERSION);
        UnityEngine.Object.FindObjectOfType<IVBacktraceManager>()?.SetAttribute("LM Version", IVConfig.CONNECTED_DEVICE_LM_VERSION);

        Api.GetConfig(res => {
            Debug.Log(String.Format("Api.GetConfig: res= {0}", res?.statuscode));
            if (res!= null)
            {
                if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
                {
                    server_version[(int)MODULES.MMI] = res.data["firmware"]["mmi"]["version"].ToString();
                    server_version[(int)MODULES.LM] = res.data["firmware"]["cam"]["version"].ToString();
                    Debug.Log("DRANOFENConnector.FirmwareVersionChk: VER(svr)] MMI: " + server_version[(int)MODULES.MMI]
                                + ", LM: " + server_version[(int)MODULES.LM]);

                    try
                    {
                        update_mmi = IVUtil.CompareVersions(device_version[(int)MODULES.MMI], server_version[(int)MODULES.MMI]);
                    }
                    catch { };

                    try
                    {
                        update_lm = IVUtil.CompareVersions(device_version[(int)MODULES.LM], server_version[(int)MODULES.LM]);
                    }
                    catch { };

                    if(update_mmi == 1 || update_lm == 1) {
                        string[] url = new string[2];
                        url[(int)MODULES.MMI] = res.data["firmware"]["mmi"]["url"].ToString();
                        url[(int)MODULES.LM] = res.data["firmware"]["cam"]["url"].ToString();
                        IVConfig.IV_BLUETOOTH_UPDATE = true;

                        if(update_mmi == 1) {
                            firmware_ver[(int)MODULES.MMI] = device_version[(int)MODULES.MMI];
                            firmware_ver[(int)MODULES.LM] = server_version[(int)MODULES.MMI];
                            IVUtil.ShowFirmwarePopup(update_mmi, 0, url, firmware_ver, (callback) => {
                            });
                        } else if(update_lm == 1) {
                            firmware_ver[(int)MODULES.MMI] = device_version[(int)MODULES.LM];
                            firmware_ver[(int)MODULES.LM] = server_version[(int)MODULES.LM];
                            IVUtil.ShowFirmwarePopup(0, update_lm, url, firmware_ver, (callback) => {
                            });
                        }
                    }
                }
            }
        });
    }

    async Task onServiceDiscoveredImpl(int type, string uuid, int uuidLength) {
        Debug.Log($"{TAG}::onServiceDiscoveredImpl({type},{uuid},{uuidLength})");
        if (type == (int)BLEClient.ServiceDiscoveredType.Characteristic) {
            Debug.Log("DRANOFENConnector::onServiceDiscoveredImpl: " + uuid + " is characteristic");
            if (string.Equals(uuid, "86602102-6b7e-439a-bdd1-489a3213e9bb", StringComparison.OrdinalIgnoreCase)) {
                UnityMainThreadDispatcher.Instance().Enqueue(() => {
                    EnableNotification(uuid);
                });
            }  
        } else {
            Debug.Log("DRANOFENConnector::onServiceDiscoveredImpl: " + uuid + " is service ... skip");
        }
    }

    public void onServiceDiscovered(int type, string uuid, int uuidLength) {
        Task.Factory.StartNew(() => onServiceDiscoveredImpl(type, uuid, uuidLength));
    }

    async Task onCharacteristicValueChangedImpl(string uuid, byte[] rawvalue) {
        if (string.Equals(uuid, "86602102-6b7e-439a-bdd1-489a3213e9bb", StringComparison.OrdinalIgnoreCase)
            || string.Equals(uuid, "{86602102-6b7e-439a-bdd1-489a3213e9bb}", StringComparison.OrdinalIgnoreCase)) {
            if (rawvalue.Length == 0) {
                 return;
            }
            byte[] value = new byte[rawvalue.Length-1];
            Buffer.BlockCopy(rawvalue, 1, value, 0, rawvalue.Length-1);

            switch (rawvalue[0]) {
                case (byte)MessageProtocol.TYPE_EVENT_MESSAGE:
                    if (_eventMessageHandler != null)
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            _eventMessageHandler(value);
                        });
                    }
                    break;
                case (byte)MessageProtocol.TYPE_IR_MESSAG:
                    {
                        if (value.Length < 4)
                        {
                            Debug.LogError($"IR message is too short ({BitConverter.ToString(value)}:{value.Length})");
                            break;
                        }

                        UInt32 code = BitConverter.ToUInt32(value, 0);
                        int repeat = (value.Length > 4 ? value[4] : 0);
                        
                        Debug.Log($"process ir: {code}, {repeat}, {_irMessageHandler}");

                        if (_irMessageHandler != null)
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                                if (_irMessageHandler != null) _irMessageHandler(code, repeat);
                            });
                        }
                        break;
                    }
                case (byte)MessageProtocol.TYPE_HEART_BEAT_MESSAG:
                    if (_heartbeatMessageHandler != null)
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                            if (_heartbeatMessageHandler != null) _heartbeatMessageHandler();
                        });
                    }
                    break;
                case (byte)MessageProtocol.TYPE_BATTERY_MESSAGE:
                    {
                        UInt32 batteryLevel = 0;
                        UInt32 chargingStatus = 0;
                        batteryLevel = value[0];
                        if(value.Length >= 2) {
                            chargingStatus = value[1];
                        }
                        Debug.Log($"battery: {batteryLevel}, {chargingStatus}");
                        IVBatteryUI._currentLevel = batteryLevel;

                        if (_batteryMessageHandler != null)
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(()=> {
                                if (_batteryMessageHandler != null) _batteryMessageHandler(batteryLevel, chargingStatus);
                            });
                        }
                        break;
                    }
            }
        }
        else
            Debug.LogWarning("DRANOFENConnector::onCharacteristicValueChangedImpl() - Value should not processed by client");
    }

    public void onCharacteristicValueChanged(string uuid, byte[] value) {
        Debug.Log($"DRANOFENConnector::onCharacteristicValueChanged({uuid})");
        onCharacteristicValueChangedImpl(uuid, value);
    }

    async Task onNotifyImpl(string uuid, byte[] value) {
        if (string.Equals(uuid, "86602101-6b7e-439a-bdd1-489a3213e9bb", StringComparison.OrdinalIgnoreCase))
        {
            if (_eventMessageHandler != null)
            {
                UnityMainThreadDispatcher.Instance().Enqueue(()=>
                {
                    if (_eventMessageHandler != null) _eventMessageHandler(value);
                });
            }
        }
    }

    public void onNotify(string uuid)
    {
        Debug.Log("DRANOFENConnector::onNotify()");
        byte[] value;
        Read(uuid, out value);
        onNotifyImpl(uuid, value);
    }

    public class PluginCallback
    {
        public void OnScanStateChanged(int state) {
            Debug.Log($"{TAG}::PluginCallback:onScanStateChanged({state})");
        }

        public void OnScanResult(string addr, int addrLength, string name, int nameLength, int rssi) {
            Debug.Log($"{TAG}::PluginCallback:onScanResult ... {addr}, {name}, {rssi}");
            SingletonMonoBehaviour<DRANOFENConnector>.Instance?.OnScanResult(addr, addrLength, name, nameLength, rssi);
        }

        public void OnConnectionStateChanged(int state) {
            Debug.Log($"{TAG}::PluginCallback:onBLEConnectionStateChanged({state})");
            SingletonMonoBehaviour<DRANOFENConnector>.Instance?.OnBLEConnectionStateChanged(state);
        }

        public void OnServiceDiscovered(int type, string uuid, int uuidLength) {
            Debug.Log($"{TAG}::PluginCallback:onServiceDiscovered({type}, {uuid})");
            SingletonMonoBehaviour<DRANOFENConnector>.Instance?.OnServiceDiscovered(type, uuid, uuidLength);
        }

        public void OnCharacteristicValueChanged(string uuid, int uuidLength, string value, int valueLength) {
            Debug.Log($"{TAG}::PluginCallback:onOnCharacteristicValueChanged({uuid}, {uuidLength}, {value}, {valueLength})");
            SingletonMonoBehaviour<DRANOFENConnector>.Instance?.OnCharacteristicValueChanged(uuid, value);
        }

        public void OnNotify(string uuid, int uuidLength, byte[] value, int valueLength) {
            Debug.Log($"{TAG}::PluginCallback:onNotify({uuid}, {uuidLength}, {BitConverter.ToString(value)}, {valueLength}) -> this should be processed by mqtt. do not propagate");
        }        
    }

}

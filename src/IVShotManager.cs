/*
 * Bridges the game and a BLE sensor reached through the DRANOFENConnector singleton. Outgoing
 * commands are 8-byte frames: byte 0 is a command id from 0x81 to 0x87, byte 1 is the low byte of
 * a rolling transmit counter, and the rest is payload. HG_Send_CMD sends each frame. Incoming
 * frames reach OnEventMessage, which switches on byte 0 (1 ready, 2 shot, 3 status, 4 stick, 6
 * charge, 7 club), decodes fixed offsets and publishes the results through IVUtil.SetGameData or
 * IVGameData._gameDataDelegate. GameDataEvent turns game-side keys back into commands. A coroutine
 * polls sensor status every 4 seconds, and OnApplicationPause drops and restores the link around
 * backgrounding.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;



public class IVShotManager : SingletonMonoBehaviour<IVShotManager>
{
    const string TAG = "ShotManager";


    public struct HG_READY_INFO
    {
        public int status;
        public float ball_x;
        public float ball_y;
        public float ball_z;
    };

    /// <summary>
    /// Decoded sensor values. Shot events (type 2) fill the ball fields, and club events (type 7)
    /// fill club_path through club_dynamic_loft.
    /// </summary>
    public struct HG_RESULT_SHOT
    {
        public float ball_speed;
        public float ball_angle;
        public float ball_dir;
        public float ball_srate;
        public float ball_saxis;
        public float ball_sback;
        public float ball_sside;
        public float club_speed;
        public float club_path;
        public float club_face_angle;
        public float club_attack_angle;
        public float club_dynamic_loft;
        public float club_impact_hor;
        public float club_impact_ver;
        public float club_swing_plane;
        public float club_smash_factor;

    };
    /// <summary>
    /// The status event casts its raw byte straight to this enum, so the range checks in
    /// OnEventMessage rely on this declaration order; HG_STATUS_INIT is 2.
    /// </summary>
    public enum HG_STATUS
    {
        HG_STATUS_NONE,
        HG_STATUS_IDLE,
        HG_STATUS_INIT,
        HG_STATUS_DETECT,
        HG_STATUS_READY,
        HG_STATUS_SHOT,
        HG_STATUS_DONE,
    };



    /// <summary>
    /// Filled from stick events (type 4), with each Int32 payload scaled by 1/100.
    /// </summary>
    public struct HG_STICK_DATA
    {
        public int status;
        public float angle;
        public float stick_x;
        public float stick_y;
        public float stick_z;
    };



    //필드
    public float _beaconSignal;
    /// <summary>
    /// Last status reported by a type 3 event. OnApplicationPause snapshots it into
    /// _previous_hg_status so detect mode can be re-armed on resume.
    /// </summary>
    public HG_STATUS _hg_status;
    HG_STATUS _previous_hg_status;
    string _previous_hg_name;

    HG_RESULT_SHOT _hg_result_shot;
    HG_STICK_DATA _hg_stick_data;


    /// <summary>
    /// Actions deferred by QueueEvent. One is dequeued and run after each received message and
    /// after each ProcessEvent delay.
    /// </summary>
    Queue<Action> _eventQueue = new Queue<Action>();
    private static readonly object _Lock = new object();

    int _handed;
    /// <summary>
    /// Static club selection from the Mqtt_Club key. The ready-event handler reads it to decide
    /// whether values 0 to 3 get the ready-zone status adjustment.
    /// </summary>
    static int _club_sel = 0;
    static int _club_num = 0;


    /// <summary>
    /// Replaced with a new object on every ready event whose status is not 100.
    /// </summary>
    public static ReadyZoneData _readyzoneData;

    /// <summary>
    /// Static so that a second instance's Start does not launch a second polling loop.
    /// </summary>
    static UnityEngine.Coroutine _mainCoroutine;

    IVGameData.AimingData _aiming_data;
    IVGameData.ShotData _shotdata;
    IVGameData.ClubData _clubdata;

    bool _eventing;
    bool _process;
    bool _shot_end;
    /// <summary>
    /// Realtime timestamp of the last stick command sent. Stick events arriving within 10 seconds
    /// after it are dropped.
    /// </summary>
    static float _stick_ok_time = 0f;

    /// <summary>
    /// Incremented once per command; only its low 8 bits go into byte 1. _rx_id counts received
    /// messages modulo 256 and is only logged.
    /// </summary>
    int _tx_id;
    int _rx_id;
    int _status;
    /// <summary>
    /// Counts status replies outside the 2..8 range while detect mode is on. It resets on any reply
    /// in range.
    /// </summary>
    int _status_cnt;
    bool _isDetectmode;
    bool _isShot;
    bool _isBackground;

    /// <summary>
    /// Only the first 12 of these 16 bytes are ever written: the ball position block of a ready
    /// event.
    /// </summary>
    byte[] bpos_ready = new byte[16];
    /// <summary>
    /// Command buffers are reused across calls. Bytes a command never writes keep their initial
    /// zero, so a status request goes out as id, counter, then six zero bytes.
    /// </summary>
    byte[] _cmd_msg_shot = new byte[8];
    byte[] _cmd_msg_club = new byte[8];
    byte[] _cmd_msg_status = new byte[8];
    byte[] _cmd_msg_close = new byte[8];
    byte[] _cmd_msg_stick = new byte[8];
    byte[] _cmd_msg_charge = new byte[8];
    byte[] _cmd_msg_shotclub = new byte[8];


    protected IVShotManager() { }

    /// <summary>
    /// Registers the incoming-message handler and the game-data listener. OnDestroy removes both.
    /// </summary>
    protected override void OnAwake()
    {
        Debug.Log("ShotManager::OnAwake");
        SingletonMonoBehaviour<DRANOFENConnector>.Instance.SetEventMessageHandler(OnEventMessage);
        IVGameData._gameDataDelegate += GameDataEvent;
    }


    void Start()
    {
        Debug.Log("ShotManager::Start");

        if (_mainCoroutine == null)
            _mainCoroutine = StartCoroutine(HomeGolfMmiMain());
    }
    void Update()
    {

    }

    void OnApplicationQuit()
    {
        Debug.Log("ShotManager::OnApplicationQuit");
    }

    void OnDestroy()
    {
        Debug.Log("ShotManager::OnDestroy");
        IVGameData._gameDataDelegate -= GameDataEvent;

        // The null-conditional skips unregistering when the connector instance is already gone
        // during teardown.
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.UnsetEventMessageHandler(OnEventMessage);
    }

    /// <summary>
    /// Declared as an IEnumerator so the resume path can wait across frames. Pausing saves state
    /// and drops BLE; resuming tries to reconnect to the saved device name.
    /// </summary>
    System.Collections.IEnumerator OnApplicationPause(bool pause)
    {
        Debug.Log(string.Format("{0}::OnApplicationPause::{1}", TAG, pause));

        _isBackground = pause;

        if (pause)
        {
            _previous_hg_status = _hg_status;
            _previous_hg_name = IVConfig.IV_BLUETOOTHNAME;

            SingletonMonoBehaviour<DRANOFENConnector>.Instance.DisconnectBLE();

        }

        else

        {
            Debug.Log(string.Format("{0}::OnApplicationPause::Previous Status > {1}", TAG, _previous_hg_status));
            Debug.Log(string.Format("{0}::Connect Status> BLE: {1}", TAG, SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected));

            // No reconnect is attempted when _connectTime is negative or no device name is stored.
            if (SingletonMonoBehaviour<DRANOFENConnector>.Instance._connectTime < 0 || string.IsNullOrEmpty(IVConfig.IV_BLUETOOTHNAME))
                yield break;

            IVUtil.ShowWaitingPopup();

            yield return IVUtil.YieldInstructionCache.WaitForSeconds(1.5f);

            if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && SingletonMonoBehaviour<DRANOFENConnector>.Instance.GetTimeSinceConnect() > 0)
                SingletonMonoBehaviour<DRANOFENConnector>.Instance.ConnectBLE(_previous_hg_name);



            // Polls the connection once per frame and gives up after 5 seconds of accumulated
            // deltaTime.
            float timeout = 0.0f;
            while (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && SingletonMonoBehaviour<DRANOFENConnector>.Instance.GetTimeSinceConnect() > 0)
            {
                timeout += Time.deltaTime;

                if (timeout > 5.0f)
                    break;

                yield return null;
            }

            if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && SingletonMonoBehaviour<DRANOFENConnector>.Instance.GetTimeSinceConnect() > 0)
            {
                // Still disconnected after the wait, so the Bluetooth popup is shown with a
                // callback that does nothing.
                IVUtil.ShowBluetoothPopup(res => {; });

            }

            else
                Debug.Log("BLE connected");

            IVUtil.CloseWaitingPopup();

            // If the sensor was detecting before the pause, this publishes Mqtt_Setup 1, the key
            // GameDataEvent maps to HG_Detect_Shot(1).
            if (_previous_hg_status == HG_STATUS.HG_STATUS_DETECT)
            {
                IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Setup, 1); // detect shot
            }

            Debug.Log("====OnApplicationPause End====");
        }
    }

    //YieldCInstruction 있는 메인 루프
    IEnumerator HomeGolfMmiMain()
    {
        // Realtime wait of 3 seconds before the first poll.
        yield return new WaitForSecondsRealtime(3);
        Debug.Log("ShotManager::WorkerTaskImpl +++");

        while (SingletonMonoBehaviour.Quitting == false)
        {
            if (SingletonMonoBehaviour<DRANOFENConnector>.Instance != null)
            {
                if (SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected && !_isBackground)
                {
                    // 현재 상태 수신
                    _status = HG_Get_Status();

                    if (IVConfig.IV_BLUETOOTHNAME != null && !IVConfig.IV_BLUETOOTH_UPDATE)
                    {
                        // When _beaconSignal reaches 15, it is reset and the link is dropped. If
                        // the connection is not back after 3 seconds, the Bluetooth popup is
                        // shown.
                        if (_beaconSignal >= 15.0f)
                        {
                            _beaconSignal = 0f;
                            SingletonMonoBehaviour<DRANOFENConnector>.Instance.DisconnectBLE();

                            yield return IVUtil.YieldInstructionCache.WaitForSeconds(3f);

                            // 2023.01.31 재접속 실패시 예외
                            if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected)
                            {
                                IVUtil.ShowBluetoothPopup(res => {; });
                            }
                        }
                    }
                }

                else if (IVConfig.IV_BLUETOOTHNAME == null || SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected)
                {
                    Debug.Log(string.Format("{0}::WorkerTaskImpl: BLE:{1}", TAG, SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected));
                }
            }

            // 2022.10.27 타이머 4초로 복귀
            yield return IVUtil.YieldInstructionCache.WaitForSeconds(4f);
        }

        Debug.Log("{TAG}::WorkerTaskImpl +++");
    }



    /// <summary>
    /// Invokes the delegate directly. Because GameDataEvent is subscribed to it, this also sets
    /// _isShot through the Shot case.
    /// </summary>
    void Shot()
    {
        Debug.Log($"[MqttSetup] speed:{_shotdata.speed}, angle:{_shotdata.angle}, dir:{_shotdata.dir}, srate:{_shotdata.srate}, saxis:{_shotdata.saxis}, sback:{_shotdata.backspin}, sside:{_shotdata.sidespin}");

        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot, _shotdata);
    }

    /// <summary>
    /// Copies the latest stick reading into _aiming_data and publishes it as AimingDataToUI.
    /// </summary>
    private void Set_AimingStick()
    {
        Vector3 pos = new Vector3(_hg_stick_data.stick_x, _hg_stick_data.stick_y, _hg_stick_data.stick_z);
        _aiming_data.Status = _hg_stick_data.status;
        _aiming_data.Angle = _hg_stick_data.angle;
        _aiming_data.Position = pos;

        IVUtil.SetGameData(IVGameData.GameDataEnum.AimingDataToUI, _aiming_data);
    }

    /*******************************************************************
    * 유니티 데이터 콜백 함수
    *******************************************************************/
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.Mqtt_Setup:
                HG_Detect_Shot((int)value);
                break;
            case IVGameData.GameDataEnum.Mqtt_Club:
                var setClub = ((int, int))value;
                _club_sel = setClub.Item1;
                _club_num = setClub.Item2;
                // The club command is built from the stored handedness plus the new selection, so
                // SetHanded must run first for the right value to go out.
                HG_Set_Club(_handed, _club_sel, _club_num);
                break;
            case IVGameData.GameDataEnum.Shot:
                _isShot = true;
                break;
            case IVGameData.GameDataEnum.Shot_Done:
                _isShot = false;
                // Shot_Done clears the in-flight flag and the buffered shot. Status-based
                // re-arming of detect mode can run again after this.
                MqttReset();
                break;
            case IVGameData.GameDataEnum.AimingDataToSensor:
                // Stamped before sending so the stick echoes that follow are discarded for the
                // next 10 seconds.
                _stick_ok_time = Time.realtimeSinceStartup;
                var data = ((int, int))value;
                HG_Set_Stick(data.Item1, data.Item2);
                break;
            case IVGameData.GameDataEnum.ClubData:
                HG_Get_ClubData();
                break;
        }

    }

    /*******************************************************************
    * 핸들 양손 체크 
    *******************************************************************/

    public void SetHanded(int handed)
    {
        _handed = handed;
    }
    /*******************************************************************
    * Protocol 처리 파트
    *******************************************************************/


    public void CmdTest()
    {
        // Sends detect mode 0 and then a club frame with handed 1, club_sel 5, club_num 4.
        Debug.Log("CMD.TEST---------------------->");
        HG_Detect_Shot(0);
        HG_Set_Club(1, 5, 4);
    }

    void MqttReset()
    {
        _process = false;
        _shot_end = false;

        _shotdata = new IVGameData.ShotData();
    }



    /// <summary>
    /// Sends only while BLE is connected but logs the hex frame either way. Callers have already
    /// incremented _tx_id, so the return value is the next counter: a frame carrying 5 returns 6.
    /// </summary>
    public int HG_Send_CMD(byte[] msg)
    {
        if (SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected)
        {
            SingletonMonoBehaviour<DRANOFENConnector>.Instance?.SendCommand(msg);
        }
        Debug.Log("[MMI] TX(CMD): " + BitConverter.ToString(msg).Replace("-", "") + ", tx_id: " + _tx_id);

        return (_tx_id & 0xff);
    }
    /// <summary>
    /// Mode goes in byte 2. Mode 1 turns on _isDetectmode, which enables the status watchdog in
    /// OnEventMessage; any other mode turns it off.
    /// </summary>
    public int HG_Detect_Shot(int mode)
    {
        _cmd_msg_shot[0] = (byte)(0x81); // cmd_id
        _cmd_msg_shot[1] = (byte)(_tx_id++ & 0xff);
        _cmd_msg_shot[2] = (byte)(mode);

        if (mode == 1)
            _isDetectmode = true;
        else
            _isDetectmode = false;
        return HG_Send_CMD(_cmd_msg_shot);
    }
    /// <summary>
    /// Payload order is club_num, club_sel, handed, which differs from the parameter order. Each
    /// value is truncated to one byte.
    /// </summary>
    public int HG_Set_Club(int handed, int club_sel, int club_num)
    {
        _cmd_msg_club[0] = (byte)(0x82); // cmd_id
        _cmd_msg_club[1] = (byte)(_tx_id++ & 0xff);
        _cmd_msg_club[2] = (byte)(club_num);
        _cmd_msg_club[3] = (byte)(club_sel);
        _cmd_msg_club[4] = (byte)(handed);

        return HG_Send_CMD(_cmd_msg_club);
    }
    public int HG_Get_Status()
    {
        _cmd_msg_status[0] = (byte)(0x83); // cmd_id
        _cmd_msg_status[1] = (byte)(_tx_id++ & 0xff);
        return HG_Send_CMD(_cmd_msg_status);
    }
    public int HG_Close()
    {
        _cmd_msg_close[0] = (byte)(0x84); // cmd_id
        _cmd_msg_close[1] = (byte)(_tx_id++ & 0xff);
        return HG_Send_CMD(_cmd_msg_close);
    }

    /// <summary>
    /// Confirm goes in byte 2 and the angle is packed little-endian into bytes 3 to 6. For example,
    /// 300 (0x12C) becomes 2C 01 00 00.
    /// </summary>
    public int HG_Set_Stick(int confirm, int angle)
    {
        _cmd_msg_stick[0] = (byte)(0x85); // cmd_id
        _cmd_msg_stick[1] = (byte)(_tx_id++ & 0xff);
        _cmd_msg_stick[2] = (byte)confirm;
        _cmd_msg_stick[3] = (byte)(angle & 0xff);
        _cmd_msg_stick[4] = (byte)((angle >> 8) & 0xff);
        _cmd_msg_stick[5] = (byte)((angle >> 16) & 0xff);
        _cmd_msg_stick[6] = (byte)((angle >> 24) & 0xff);
        return HG_Send_CMD(_cmd_msg_stick);
    }
    public int HG_Get_Charge()
    {
        _cmd_msg_charge[0] = (byte)(0x86); // cmd_id
        _cmd_msg_charge[1] = (byte)(_tx_id++ & 0xff);
        return HG_Send_CMD(_cmd_msg_charge);
    }

    public int HG_Get_ClubData()
    {
        _cmd_msg_shotclub[0] = (byte)(0x87); // cmd_id
        _cmd_msg_shotclub[1] = (byte)(_tx_id++ & 0xff);
        return HG_Send_CMD(_cmd_msg_shotclub);

    }
    //status 값 받아오는 형식
    bool OnEventMessage(byte[] message)
    {
        _rx_id = (_rx_id + 1) & 0xff;

        Debug.Log("[MMI] RX(EVT): " + BitConverter.ToString(message).Replace("-", "") + ", rx_id: " + _rx_id);
        if (message[0] == 1)    // READY
        {
            Debug.Log(string.Format("[MMI] RX: ReadyStatus : {0}", message[2]));
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Ready, (int)message[2]);

            // 세션시작 알림
            if (message[2] != 100)
            {
                // Ball-found flag 0 clears the stored position; otherwise bytes 4 to 15 are
                // copied.
                if (message[3] == 0)
                {
                    for (int i = 0; i < 12; i++)
                        bpos_ready[i] = 0;
                }
                else
                {
                    for (int i = 0; i < 12; i++)
                        bpos_ready[i] = message[4 + i];
                }

                _readyzoneData = new ReadyZoneData();
                _readyzoneData.status = (int)message[2];
                _readyzoneData.bfind = (int)message[3];
                // Position Int32s at offsets 4, 8 and 12 are read even when the found flag is 0,
                // then divided by 100; raw 1250 gives 12.5.
                _readyzoneData.bx = ((float)BitConverter.ToInt32(message, 4)) / 100;
                _readyzoneData.by = ((float)BitConverter.ToInt32(message, 8)) / 100;
                _readyzoneData.bz = ((float)BitConverter.ToInt32(message, 12)) / 100;

                // For club_sel 0 to 3, x and y both zero force status to 0. Otherwise status and
                // bfind are each raised by one, so status 2 with bfind 1 becomes 3 and 2. Other
                // selections are published unchanged.
                if (0 <= _club_sel && _club_sel <= 3)
                {
                    if (_readyzoneData.bx == 0 && _readyzoneData.by == 0)
                        _readyzoneData.status = 0;
                    else
                    {
                        _readyzoneData.status += 1;
                        _readyzoneData.bfind += 1;
                    }
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_ReadyZone, _readyzoneData);
                }
                else
                    IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_ReadyZone, _readyzoneData);

            }
        }

        else if (message[0] == 2)   // SHOT DATA
        {
            Debug.Log("[MMI] RX : ShotData");
            Int16 v16 = 0;

            // Seven Int16 fields at offsets 2 to 14. -32768 marks a missing value and becomes
            // -9999. Speed, angle, direction and spin axis are divided by 100 (raw 4512 gives
            // 45.12); spin rate, backspin and sidespin stay raw.
            v16 = BitConverter.ToInt16(message, 2);
            _hg_result_shot.ball_speed = (v16 == -32768) ? -9999f : (float)v16 / 100f;
            v16 = BitConverter.ToInt16(message, 4);
            _hg_result_shot.ball_angle = (v16 == -32768) ? -9999f : (float)v16 / 100f;
            v16 = BitConverter.ToInt16(message, 6);
            _hg_result_shot.ball_dir = (v16 == -32768) ? -9999f : (float)v16 / 100f;
            v16 = BitConverter.ToInt16(message, 8);
            _hg_result_shot.ball_srate = (v16 == -32768) ? -9999f : (float)v16 / 1f;
            v16 = BitConverter.ToInt16(message, 10);
            _hg_result_shot.ball_saxis = (v16 == -32768) ? -9999f : (float)v16 / 100f;
            v16 = BitConverter.ToInt16(message, 12);
            _hg_result_shot.ball_sback = (v16 == -32768) ? -9999f : (float)v16 / 1f;
            v16 = BitConverter.ToInt16(message, 14);
            _hg_result_shot.ball_sside = (v16 == -32768) ? -9999f : (float)v16 / 1f;

            _shotdata.speed = _hg_result_shot.ball_speed;
            _shotdata.angle = _hg_result_shot.ball_angle;
            _shotdata.dir = _hg_result_shot.ball_dir;
            _shotdata.srate = _hg_result_shot.ball_srate;
            _shotdata.saxis = _hg_result_shot.ball_saxis;
            _shotdata.sidespin = _hg_result_shot.ball_sside;
            _shotdata.backspin = _hg_result_shot.ball_sback;

            Debug.Log(string.Format("Recv Shot Data {0:F2} {1:F2} {2:F2} {3:F2} {4:F2} {5:F2} {6:F2}",
                _shotdata.speed, _shotdata.angle, _shotdata.dir, _shotdata.srate, _shotdata.saxis, _shotdata.backspin, _shotdata.sidespin)
                );
            Shot();
            // After the shot is published, raising ClubData makes GameDataEvent send the club-data
            // request (0x87), whose answer is a type 7 frame.
            IVUtil.SetGameData(IVGameData.GameDataEnum.ClubData, null);
        }
        else if (message[0] == 3)   // STATUS
        {
            // Values above 6 have no named member but still take part in the numeric range check
            // below.
            _hg_status = (HG_STATUS)message[2];

            // While detecting with no shot in flight, statuses 2 to 8 reset the counter. Any other
            // value increments it, and on the second consecutive out-of-range reply detect mode is
            // re-requested through Mqtt_Setup 1.
            if (_isDetectmode && !_isShot)
            {
                if ((int)_hg_status >= (int)HG_STATUS.HG_STATUS_INIT && (int)_hg_status <= 8)
                {
                    _status_cnt = 0;
                }
                else
                {
                    _status_cnt++;
                    if (_status_cnt > 1)
                    {
                        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Mqtt_Setup, 1);
                        _status_cnt = 0;
                    }
                }
            }


            Debug.Log(string.Format("[MMI] RX : GetStatus {0}", _hg_status));

        }
        else if (message[0] == 4)   // STICK DATA
        {
            Debug.Log(string.Format("[MMI] RX : SendStick {0}", _hg_status));


            // 의미없는 드랍으로 MMI 서브 프로세스 부하 저감
            // stick 값 셋팅 먼저하고 나서 일정시간 들어온 stick값을 discard하도록 구현변경
            if (Time.realtimeSinceStartup - _stick_ok_time > 10)
            {
                _hg_stick_data.status = (int)message[2];
                _hg_stick_data.angle = ((float)BitConverter.ToInt32(message, 4)) / 100;
                _hg_stick_data.stick_x = ((float)BitConverter.ToInt32(message, 8)) / 100;
                _hg_stick_data.stick_y = ((float)BitConverter.ToInt32(message, 12)) / 100;
                _hg_stick_data.stick_z = ((float)BitConverter.ToInt32(message, 16)) / 100;

                Set_AimingStick();
            }
        }

        // charge 값 변경
        else if (message[0] == 6)
        {

            Debug.Log(string.Format("[MMI] RX : SetGameData {0}", _hg_status));
            // Charge value from byte 2, published as Mqtt_Charge.
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Charge, (int)message[2]);
        }

        //CLUB Data
        else if (message[0] == 7)
        {
            // Four Int16 club values at offsets 2 to 8, divided by 100, with -32768 mapped to
            // -9999 as in the shot frame.
            Int16 i16 = 0;
            i16 = BitConverter.ToInt16(message, 2);
            _hg_result_shot.club_path = (i16 == -32768) ? -9999f : (float)i16 / 100f;
            i16 = BitConverter.ToInt16(message, 4);
            _hg_result_shot.club_face_angle = (i16 == -32768) ? -9999f : (float)i16 / 100f;
            i16 = BitConverter.ToInt16(message, 6);
            _hg_result_shot.club_attack_angle = (i16 == -32768) ? -9999f : (float)i16 / 100f;
            i16 = BitConverter.ToInt16(message, 8);
            _hg_result_shot.club_dynamic_loft = (i16 == -32768) ? -9999f : ((float)i16) / 100;

            _clubdata.club_speed = _hg_result_shot.club_speed;
            _clubdata.club_path = _hg_result_shot.club_path;
            _clubdata.club_face_angle = _hg_result_shot.club_face_angle;
            _clubdata.club_attack_angle = _hg_result_shot.club_attack_angle;
            _clubdata.club_dynamic_loft = _hg_result_shot.club_dynamic_loft;
            _clubdata.club_impact_hor = _hg_result_shot.club_impact_hor;
            _clubdata.club_impact_ver = _hg_result_shot.club_impact_ver;
            _clubdata.club_swing_plane = _hg_result_shot.club_swing_plane;
            _clubdata.club_smash_factor = _hg_result_shot.club_smash_factor;

            Debug.Log($"@@@@ [IVShotManager] Path : {_clubdata.club_path} // FaceAngle : {_clubdata.club_face_angle} // AttackAngle : {_clubdata.club_attack_angle} // DynamicLoft : {_clubdata.club_dynamic_loft}");


            // Each angle is written individually through the write-only setter before the whole
            // struct is published as SetClubData.
            IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Club_path, _clubdata.club_path);
            IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Face_angle, _clubdata.club_face_angle);
            IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Attack_angle, _clubdata.club_attack_angle);
            IVUtil.SetGameDataWriteOnly(IVGameData.GameDataEnum.Dynamic_loft, _clubdata.club_dynamic_loft);
            IVUtil.SetGameData(IVGameData.GameDataEnum.SetClubData, _clubdata);
        }

        // Concurrency 처리
        if (SingletonMonoBehaviour<IVShotManager>.Instance._eventQueue.Count > 0)
            SingletonMonoBehaviour<IVShotManager>.Instance._eventQueue.Dequeue()();
        return true;
    }

    /// <summary>
    /// Starts ProcessEvent immediately when nothing is queued. Otherwise the start is deferred
    /// behind the queue, so events run one after another.
    /// </summary>
    public void QueueEvent(byte[] evt)
    {
        if (_eventQueue.Count > 0)
            _eventQueue.Enqueue(() => { StartCoroutine(ProcessEvent(evt)); });
        else
            StartCoroutine(ProcessEvent(evt));
    }

    private IEnumerator ProcessEvent(byte[] message)
    {
        lock (_Lock)
        {
        }

        // Spaces queued events 0.2 seconds apart before handing off to the next queued action.
        yield return new WaitForSeconds(0.2f);
        if (_eventQueue.Count > 0)
            _eventQueue.Dequeue()();
    }

}

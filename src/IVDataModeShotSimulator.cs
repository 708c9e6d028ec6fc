/*
 * Runs a data-mode golf shot from numeric launch values. It publishes them to game data and
 * simulates the ball on the IVShot physics: a flight, or a putt in putting mode. From the result
 * it derives apex, distance, carry and run, replays the simulated positions over several frames,
 * and finally raises Shot_Done. Ready must be called before the parameterised
 * ShootBallButtonEvent, and each Shot clears it again. The game-data handler and the delayed done
 * check share shotDoneCheck, so the check skips Shot_Done when one already arrived.
 */
using System;
using System.Collections;
using UnityEngine;

public class IVDataModeShotSimulator
{
    /// <summary>
    /// Gate for the parameterised ShootBallButtonEvent: Ready sets it, and Done and the end of
    /// every Shot clear it.
    /// </summary>
    public bool _ready = false;

    /// <summary>
    /// Only ever incremented here, whereas ShotCount can also be reset from outside through its
    /// public setter.
    /// </summary>
    public int TotalShotCount { get; private set; } = 0;
    public int ShotCount { set; get; }

    private readonly GameObject _ball;

    /// <summary>
    /// Indexed by the Floor game setting, so that setting must be 0 or 1. Both entries hold the
    /// same point, so the floor choice does not move the tee.
    /// </summary>
    private readonly Vector3[] _teePosition = new Vector3[2] { new Vector3(0f, 0.0865f, 0f), new Vector3(0f, 0.0865f, 0f) };

    private readonly Action<IVGameData.ShotData> _afterShot;

    private readonly Vector3 _targetPos = new Vector3(100, 0, 0);
    private const float drawTick = 0.01f;
    private const int drawSpeed = 25;


    private Coroutine _coLookAtObjects;
    bool shotDoneCheck = false;

    bool PuttingMode { get; set; } = false;

    /// <summary>
    /// Subscribes to the static game-data delegate. While subscribed, that delegate stays non-null
    /// when Shot and AddBallPosition invoke it directly.
    /// </summary>
    public IVDataModeShotSimulator(GameObject ball, Action<IVGameData.ShotData> afterShot, bool puttingMode = false)
    {
        _ball = ball;
        _afterShot = afterShot;
        PuttingMode = puttingMode;
        IVGameData._gameDataDelegate += GameDataEvent;
    }

    ~IVDataModeShotSimulator()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    /// <summary>
    /// After_Shot clears the flag and Shot_Done sets it. This lets ShotDoneCheckCoroutine tell
    /// whether a Shot_Done arrived during its wait.
    /// </summary>
    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.After_Shot)
        {
            shotDoneCheck = false;
        }

        if (key == IVGameData.GameDataEnum.Shot_Done)
        {
            shotDoneCheck = true;
        }
    }


    public Vector3 GetStartBallPosition()
    {
        return _teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)];
    }

    /// <summary>
    /// Returns the simulated resting point when the physics holds a non-negative stop index. A
    /// negative index falls back to the ball's current transform position.
    /// </summary>
    public Vector3 GetLastPosition()
    {
        IV_Ball_Physics phy = _ball.GetComponent<IVShot>()._phy;
        if (phy._sim_stop_index < 0)
            return _ball.transform.position;
        else
            return phy._sim_pos[phy._sim_stop_index];
    }

    /// <summary> 샷이 나갈 수 있도록 준비 상태로 설정 </summary>
    public void Ready()
    {
        _ready = true;
    }

    /// <summary> 강제로 마무리 시키는용도 </summary>
    public void Done()
    {
        _ready = false;
    }

    /// <summary>
    /// Entry point for explicit values; it is ignored unless Ready was called since the last shot.
    /// </summary>
    public void ShootBallButtonEvent(float speed, float angle, float dir, float srate, float saxis, float sback, float sside, float descending, float intoOut, float dynamicLoft, float faceAngle)
    {
        if (!_ready)
            return;

        // Only an exact zero is rejected; negative speeds pass through to Shot.
        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }

        Shot(speed, angle, dir, srate, saxis, sback, sside, descending, intoOut, dynamicLoft, faceAngle);
    }

    /// <summary>
    /// Replays the values already stored in game data without checking _ready. It then stores a
    /// ClubData built from the same values.
    /// </summary>
    public void ShootBallButtonEvent()
    {
        float speed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);
        float dir = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_direction);
        float angle = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_angle);
        float saxis = IVUtil.GetGameData(IVGameData.GameDataEnum.Spin_axis);
        float srate = IVUtil.GetGameData(IVGameData.GameDataEnum.Launch_spin);
        float sside = IVUtil.GetGameData(IVGameData.GameDataEnum.Side_spin);
        float sback = IVUtil.GetGameData(IVGameData.GameDataEnum.Back_spin);
        float descending = IVUtil.GetGameData(IVGameData.GameDataEnum.Attack_angle);
        float intoOut = IVUtil.GetGameData(IVGameData.GameDataEnum.Club_path);
        float dynamicLoft = IVUtil.GetGameData(IVGameData.GameDataEnum.Dynamic_loft);
        float faceAngle = IVUtil.GetGameData(IVGameData.GameDataEnum.Face_angle);
        if (speed == 0)
        {
            Debug.LogError("speed = 0 !!");
            return;
        }
        Shot(speed, angle, dir, srate, saxis, sback, sside, descending, intoOut,dynamicLoft,faceAngle);

        IVGameData.ClubData clubData = new IVGameData.ClubData();
        // club_speed receives the ball speed value, since no separate club speed is read here.
        clubData.club_speed = speed;
        // Club path and face angle are written from the measured values read above.
        clubData.club_path = intoOut;
        clubData.club_face_angle = faceAngle;
        clubData.club_attack_angle = descending;
        clubData.club_dynamic_loft = dynamicLoft;
        IVUtil.SetGameData(IVGameData.GameDataEnum.SetClubData, clubData);
    }

    /// <summary>
    /// Order matters. The ball is placed on the tee before the simulation reads its position, and
    /// Distance and Carry are stored before Run reads them back.
    /// </summary>
    private void Shot(float speed, float angle, float dir, float srate, float saxis, float sback, float sside , float descending , float intoOut, float dynamicLoft, float faceAngle)
    {
        ShotCount++;
        TotalShotCount++;
        _ball.transform.localPosition = GetStartBallPosition();

        // UI에 사용될 수치들 재계산
        IVUtil.SetGameData(IVGameData.GameDataEnum.Ball_speed, speed);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_angle, angle);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_direction, dir);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Launch_spin, srate);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Spin_axis, saxis);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Back_spin, sback);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Side_spin, sside);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Attack_angle, descending);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Club_path, intoOut);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Dynamic_loft, dynamicLoft);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Face_angle, faceAngle);
        Rigidbody rb = _ball.GetComponent<Rigidbody>();
        // Putting mode skips the IVShot launch and only runs the putt simulation below.
        if (!PuttingMode)
            _ball.GetComponent<IVShot>().Shot(rb, _targetPos, speed, angle, dir, srate, saxis, /* 가상addspin */ 0, 0, 0, false);

        Vector3 apex = Vector3.zero;
        Vector3 carry = Vector3.zero;
        float carryDistance, runDistance;


        carry = Vector3.zero;
        if (!PuttingMode)
        {
            // sim_flight fills the apex and carry that are read next. In putting mode both stay at
            // Vector3.zero.
            _ball.GetComponent<IVShot>()._phy.sim_flight(rb.transform.position, _targetPos, Time.fixedDeltaTime, speed, angle, dir, srate, saxis, 0f, 0f, 0f, 0f, false);
            apex = _ball.GetComponent<IVShot>()._phy._sim_apex; // APEX 좌표 입력
            carry = _ball.GetComponent<IVShot>()._phy._sim_carry; // CARRY 좌표 입력
            int carryIndex = _ball.GetComponent<IVShot>()._phy._sim_carry_index;

            float round_tick = Time.fixedDeltaTime;

            float dis = _ball.GetComponent<IVShot>()._phy.GetSimDistance();

            float distanceCarry = Vector3.Distance(rb.transform.position, carry) / round_tick;
        }
        else
        {
            // The Green_speed setting picks an entry from the physics object's green table. The
            // putt is simulated with zero launch angle and no spin.
            float green_flag = _ball.GetComponent<IVShot>()._phy._smeter_surface_green[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed)];
            _ball.GetComponent<IVShot>()._phy.sim_putt(rb.transform.position, _targetPos, Time.fixedDeltaTime, speed, 0, dir, 0, 0, 0, 0, 0, green_flag, false);
            int stopIndex = _ball.GetComponent<IVShot>()._phy._sim_stop_index;
            float roundTick = Time.fixedDeltaTime;
        }

        // Raising After_Shot also reaches this object's own handler, which clears shotDoneCheck
        // for the new shot.
        IVGameData._gameDataDelegate(IVGameData.GameDataEnum.After_Shot, 1);

        IVUtil.SetGameData(IVGameData.GameDataEnum.Apex, apex.y);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Distance, Vector3.Distance(GetLastPosition(), _teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)]));

        // In putting mode carry is the origin, so with the tee at (0, 0.0865, 0) the stored carry
        // is 0.0865.
        carryDistance = Vector3.Distance(_teePosition[(int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Floor)], carry);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Carry, carryDistance);

        // Run reads both values back from game data; for example, Distance 200 and Carry 185 give
        // Run 15.
        runDistance = IVUtil.GetGameData(IVGameData.GameDataEnum.Distance) - IVUtil.GetGameData(IVGameData.GameDataEnum.Carry);
        IVUtil.SetGameData(IVGameData.GameDataEnum.Run, runDistance);

        // The replay runs on the IVManagers object because this class is not a MonoBehaviour.
        _coLookAtObjects = IVManagers.Instance.StartCoroutine(AddBallPosition());
        _afterShot?.Invoke(new IVGameData.ShotData()
        {
            speed = speed,
            angle = angle,
            dir = dir,
            backspin = sback,
            saxis = saxis,
            sidespin = sside,
            srate = srate,
            club_attack_angle = descending,
            club_path = intoOut,
            club_dynamic_loft = dynamicLoft,
            club_face_angle = faceAngle
        });
        _ready = false;
    }


    /// <summary> 비긴퍼트 볼 궤적 동시에 그려주기 </summary>
    private IEnumerator AddBallPosition()
    {
        // Replays the simulated path up to the stop index by publishing samples as
        // RealtimeBallPos, then signals that the shot is done.
        IV_Ball_Physics phy = _ball.GetComponent<IVShot>()._phy;
        int count = 0;
        int endCount = phy._sim_stop_index;
        float startTime = Time.realtimeSinceStartup;

        // StartCoroutine runs up to this yield immediately, so the _afterShot callback in Shot
        // runs before the first sample is published.
        yield return null;
        Vector3 previous = -Vector3.zero; // 같은 값을 줄 이기 위한 임시 변수
        while (count < endCount)
        {
            // Each frame consumes up to drawSpeed (25) samples, skipped or not, so a stop index of
            // 500 takes 20 frames.
            for (int i = 0; i < drawSpeed; i++)
            {
                if (count < endCount)
                {
                    // Samples within 0.001 of the last published one are skipped. Because previous
                    // starts at the origin, a first sample there is skipped too.
                    if (Vector3.Distance(phy._sim_pos[count], previous) < 0.001f)
                    {
                        count += 1;
                    }
                    else
                    {
                        previous = phy._sim_pos[count];

                        IVUtil.SetGameData(IVGameData.GameDataEnum.RealtimeBallPos, phy._sim_pos[count++]);
                    }
                }
            }

            yield return null;
        }
               
        // In the putting practice data mode scene, Shot_Done is raised as soon as the replay ends;
        // elsewhere the done check waits three seconds first.
        if (IVConfig._landingPage == IVConfig.LANDINGPAGE.PUTTINGPRACTICE_DATAMODE_SCENE)
        {
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);
        }
        else
        {
            IVManagers.Instance.StartCoroutine(ShotDoneCheckCoroutine());
        }
    }

    private IEnumerator ShotDoneCheckCoroutine()
    {
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(3f);
        // Shot_Done is raised only if none arrived through the game-data delegate during the wait.
        if (!shotDoneCheck)
        {
            IVGameData._gameDataDelegate(IVGameData.GameDataEnum.Shot_Done, 1);
        }
    }

    public void Clear()
    {
    }
}

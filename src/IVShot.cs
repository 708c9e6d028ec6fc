/*
 * Launches a golf ball and decides when it has stopped. Shot resets the rigidbody, scales speed
 * and spin by the configured ball type, builds a launch velocity with calc_dir or a putt heading,
 * hands them to IV_Ball_Physics and sets m_start. FixedUpdate then applies the physics forces each
 * step until the static out-of-bounds flag, a long slow spell or repeated reversals while rolling
 * call StopBall. LevelBonus can adjust the inputs by player level beforehand.
 */
using UnityEngine;
using System;
using Vectrosity;
using System.Collections.Generic;
using TMPro;
using System.Collections;

public class IVShot : MonoBehaviour
{
    /// <summary>
    /// Passed as Shot's player_level by putting practice; Shot does not use the level.
    /// </summary>
    public enum HitType
    {
        HT_PUTTING
    }

    /// <summary>
    /// Mqtt_Setup value sent when play resumes after a setup popup closes.
    /// </summary>
    public enum ShotResult
    {
        Normal = 1
    }

    /// <summary>
    /// After_Shot value sent when the ball is played from the green (a putt).
    /// </summary>
    public enum LandingPosition
    {
        Green = 2
    }

    public TMP_InputField _LaunchSpeed;
    public TMP_InputField _LaunchAngle;
    public TMP_InputField _LaunchDir;
    public TMP_InputField _SpinRate;
    public TMP_InputField _SpinAxis;
    public TMP_InputField _WindDir;
    public TMP_InputField _WindSpeed;
    public TMP_InputField _Altitude;
    public TMP_InputField _Humidity;

    public float m_LaunchSpeed;
    public float m_LaunchAngle;
    public float m_LaunchDir;
    public float m_SpinRate;
    public float m_SpinAxis;
    public float m_WindDir;
    public float m_WindSpeed;
    public float m_Altitude;
    public float m_Humidity;


    Vector3 _pdir = Vector3.zero;
    Vector3 _cdir = Vector3.zero;
    public TMP_Text _Total;
    public TMP_Text _Carry;
    public TMP_Text _Run;
    public TMP_Text _Apex;
    public TMP_Text _Time;
    public GameObject _ball;
    public GameObject _copyball;
    public Rigidbody rb;
    public float holein_spd;

    /// <summary>
    /// Shots taken since the last InitCountZero; Shot increments it.
    /// </summary>
    public int Count { get; private set; }
    public bool m_start;
    Vector3 _prevpos = new Vector3(0, 0, 0);

    Vectrosity.VectorLine line;
    Vectrosity.VectorLine line1;
    Vectrosity.VectorLine line2;
    Vectrosity.VectorLine line3;

    float start_time;

    public void InitCountZero()
    {
        Count = 0;

        IVSoundHelper.StopAll();
    }

    /// <summary>
    /// Rows of {threshold, value}: LevelBonus compares its adjusted distance with column 0 and caps
    /// boosted speed at 90% of column 1.
    /// </summary>
    float[,] stab = new float[,]{   { 10.0f, 10f},
                                    { 25.0f, 15f},
                                    { 65.0f, 30f},
                                    { 85.0f, 35f},
                                    {105.0f, 40f},
                                    {125.0f, 45f}};

    private void OnApplicationQuit()
    {
    }

    private void Awake()
    {
        m_start = false;
        // Created in Awake with a back-reference, so it exists before any Shot call.
        _phy = new IV_Ball_Physics(this);
        _phy.init();
    }

    float _pangle;
    int _pcdir_cnt;

    public MeshCollider _GreenCollider;
    public int _stop_count;

    public IV_Ball_Physics _phy;

    int _shot_frame_cnt;
    Vector3 _force;
    TrailRenderer _ball_trail;

    void FixedUpdate()
    {
        if (!m_start) return;

        // IsOutOfBound is static and shared by every IVShot; the first running instance to see it
        // clears it.
        if (IsOutOfBound)
        {
            StopBall();
            IsOutOfBound = false;
            return;
        }

        // 0.04 is a squared speed, so under 0.2 units per second; 31 slow steps in a row, about
        // 0.62 s at Unity's default 0.02 s step, end the shot.
        if (rb.velocity.sqrMagnitude < 0.04f)
        {
            _stop_count++;
            if (_stop_count > 30) {
                StopBall();
                Debug.Log("Ball Stop");
                return;
            }
        }
        else
            _stop_count = 0;

        // Only during the rolling phase reported by the physics is the heading compared with the
        // previous step's.
        if (IV_Ball_Physics._shot_roll_start == 1)
        {
            _cdir = rb.velocity;
            float DotProduct = _cdir.x * _pdir.x + _cdir.y * _pdir.y + _cdir.z * _pdir.z;
            float VectorsMagnitude = _cdir.magnitude * _pdir.magnitude;
            float Angle;
            if (VectorsMagnitude == 0)
                Angle = 0f;
            else
                Angle = Mathf.Acos(DotProduct / VectorsMagnitude) * Mathf.Rad2Deg;
            Angle = Mathf.Abs(Angle);
            // Above 150 degrees the ball has nearly reversed; six such steps in a row stop it.
            if (Angle > 150)
                _pcdir_cnt++;
            else
                _pcdir_cnt = 0;

            if (_pcdir_cnt > 5) {
                StopBall();
                Debug.Log("Ball Stop 1");
                return;
            }
            _pdir = _cdir;
        }

        // The counter is passed before incrementing, so the first step of each shot passes 0.
        _phy.calc_Force(_shot_frame_cnt++);
    }

    public bool HasBallStopped()
    {
        return !m_start;
    }

    void StopBall()
    {
        // Sleeping halts the body in place, and clearing m_start idles FixedUpdate and makes
        // HasBallStopped true.
        rb.Sleep();
        m_start = false;
    }

    void PositionTrack()
    {
        Debug.DrawLine(_prevpos, transform.position, Color.red, 300, true);
        _prevpos = transform.position;
    }

    public void RandomSetting()
    {
        // Integer Random.Range excludes its upper bound, so launch speed, for example, is 30 to
        // 69.
        _LaunchSpeed.text = UnityEngine.Random.Range(30, 70).ToString();
        _LaunchAngle.text = UnityEngine.Random.Range(-10, 10).ToString();
        _LaunchDir.text = UnityEngine.Random.Range(35, 55).ToString();
        _SpinRate.text = UnityEngine.Random.Range(5000, 7000).ToString();
        _SpinAxis.text = UnityEngine.Random.Range(-30, 30).ToString();
        _WindDir.text = UnityEngine.Random.Range(0, 360).ToString();
        _WindSpeed.text = UnityEngine.Random.Range(0, 30).ToString();
        _Altitude.text = UnityEngine.Random.Range(0, 2000).ToString();
        _Humidity.text = UnityEngine.Random.Range(0, 100).ToString();
    }

    /// <summary>
    /// Ignores height, aims from ball toward target, yaws by deg plus dir, then pitches up by angle
    /// about the horizontal axis across that heading and scales by speed. Example: ball at origin,
    /// target (0,0,10), deg and dir 0, angle 30, speed 40 gives about (0,20,34.6).
    /// </summary>
    public Vector3 calc_dir(Vector3 bpos, Vector3 tpos, float dir, float angle, float speed, float deg)
    {
        Vector3 ball, target;
        Vector3 vdir;
        Vector3 raxis;

        ball = bpos;
        target = tpos;
        ball.y = 0;
        target.y = 0;

        vdir = (target - ball).normalized;
        vdir = Quaternion.AngleAxis(deg, Vector3.up) * vdir;

        Vector3 pdir = Quaternion.AngleAxis(dir, Vector3.up) * vdir;

        raxis.x = -pdir.z;
        raxis.y = pdir.y;
        raxis.z = pdir.x;

        Vector3 rvec = Quaternion.AngleAxis(angle, raxis) * pdir * speed;

        return rvec;
    }

	public void Shot(Rigidbody irb, Vector3 targetPos, float speed, float ang, float dir, float srate, float saxis, float wspd, float wdir, float deg, bool putt_mode = false, int player_level = 2)
	{
        Count++;

        rb = irb;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints.None;

        // Full shots reset the debug trace, start time and drag; putts keep the current drag.
        if (!putt_mode)
        {
            _prevpos = Vector3.zero;
            start_time = Time.time;
            rb.drag = 0;
        }

        _phy.set_ball(rb);
        Vector3 _dir;
        int _balltype = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.BallType);
        float s_coe, srate_coe;
        // Ball type scales speed and spin before the launch vector is built, so the velocity
        // magnitude already includes the scaling.
        _phy.get_speed_spin_by_balltype_simple(_balltype, speed, ang, srate, out s_coe, out srate_coe);
        speed *= s_coe;
        srate *= srate_coe;
        if (!putt_mode)
        {
            _dir = calc_dir(rb.transform.position, targetPos, dir, ang, speed, deg);
            _phy.set_Input(_dir, srate, saxis, wspd, wdir, speed, putt_mode);
        }
        else
        {
            // Putts get a flat heading turned by deg, with dir handed to the physics separately.
            Vector3 tdir = (targetPos - rb.transform.position).normalized;
            Vector3 trdir = Quaternion.Euler(0, deg, 0) * tdir;
            _phy.set_input_putt(speed, dir, trdir);
        }
        // Counters reset before m_start is set, so the shot's first FixedUpdate starts from zero.
        _stop_count = 0;
        _shot_frame_cnt = 0;
        m_start = true;
	}

    /// <summary>
    /// Maps vdat linearly from [vmin,vmax] onto [cmin,cmax], clamped at the ends; type 1 reverses
    /// it and a zero-width range gives the midpoint. Example: type 1, vdat 20 in [1,40] onto [1,2]
    /// gives about 1.51.
    /// </summary>
    private void pl_coefcal(int type, float vdat, float vmin, float vmax, float cmin, float cmax, ref float coef)
    {
        float vdelt = vmax - vmin;
        float cdelt = cmax - cmin;

        if (vdelt == 0 || cdelt == 0) { coef = (cmin + cmax) / 2; return; }

        if (type == 1)
        {
            if (vdat < vmin) { coef = cmax; return; }
            if (vdat > vmax) { coef = cmin; return; }
            coef = (vmax - vdat) / vdelt * cdelt + cmin;
        }
        else
        {
            if (vdat < vmin) { coef = cmin; return; }
            if (vdat > vmax) { coef = cmax; return; }
            coef = (vdat - vmin) / vdelt * cdelt + cmin;
        }
    }

    /// <summary>
    /// Adjusts the ref inputs before a shot: level 1 scales wind and spin axis by 0.7, any level
    /// other than 1 or 2 scales wind by 0.3, and level 0 also scales direction and spin axis by 0.3
    /// and may raise speed. Putts are unchanged.
    /// </summary>
    public void LevelBonus(Rigidbody irb, Vector3 targetPos, ref float speed, ref float ang, ref float dir, ref float srate, ref float saxis, ref float wspd, bool putt_mode, int player_level = 2)
    {
        float[] apexMax = new float[6];
        // stab.Length counts all 12 cells, so halving gives the 6 rows; the caps become 9, 13.5,
        // 27, 31.5, 36 and 40.5.
        for (int i = 0; i < stab.Length / 2; i++)
            apexMax[i] = stab[i, 1] * 0.9f;

        if (!putt_mode)
        {
            var ballPos2 = new Vector2(irb.transform.position.x, irb.transform.position.z);
            var targetPos2 = new Vector2(targetPos.x, targetPos.z);
            float _d = Vector2.Distance(ballPos2, targetPos2);
            int fmask = IVFieldChecker.GetFieldMask(irb.transform.position);

            if (player_level == 2)
            {
                wspd *= 1f;
            }
            else if (player_level == 1)
            {
                wspd *= 0.7f;
            }
            else
            {
                wspd *= 0.3f;
            }

            if (player_level == 1)
            {
                saxis *= 0.7f;
            }
            else if (player_level == 0)
            {
                dir *= 0.3f;
                saxis *= 0.3f;

                float coef = 0.0f;
                // The speed boost applies only far from the target (over 80), at low speed (under
                // 40) and off the green and apron.
                if (_d > 80 && speed < 40 && (IVFieldChecker.MaskType)fmask != IVFieldChecker.MaskType.MT_GREEN && (IVFieldChecker.MaskType)fmask != IVFieldChecker.MaskType.MT_APRON)
                {
                    pl_coefcal(1, speed, 1f, 40f, 1f, 2f, ref coef);

                    float calcspd = speed * coef;

                    // The distance is stretched by the lie's speed effect: a value of 20 divides
                    // by 0.8, turning 100 into 125.
                    float _calchight = _d * (1f / (1f - (Mathf.Abs(IVUtil.FieldDependentSpeed(fmask)) / 100f)));

                    {
                        // The first row whose threshold exceeds the adjusted distance and whose
                        // cap the boosted speed exceeds clamps it; later rows are not checked.
                        if (_calchight < stab[0, 0] && calcspd > apexMax[0])
                        {
                            calcspd = apexMax[0];
                        }
                        else if (_calchight < stab[1, 0] && calcspd > apexMax[1])
                        {
                            calcspd = apexMax[1];
                        }
                        else if (_calchight < stab[2, 0] && calcspd > apexMax[2])
                        {
                            calcspd = apexMax[2];
                        }
                        else if (_calchight < stab[3, 0] && calcspd > apexMax[3])
                        {
                            calcspd = apexMax[3];
                        }
                        else if (_calchight < stab[4, 0] && calcspd > apexMax[4])
                        {
                            calcspd = apexMax[4];
                        }
                        else if (_calchight < stab[5, 0] && calcspd > apexMax[5])
                        {
                            calcspd = apexMax[5];
                        }

                        // Example: distance 100, lie effect 0, speed 20 gives 30.3, under every
                        // matching cap, so speed rises to 30.3; speed is never lowered here.
                        if (calcspd > speed)
                        {
                            speed = calcspd;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Each end of frame adds the previous endpoint and the ball's position; the line is created at
    /// three points and recolored and redrawn from five on, looping until stopped.
    /// </summary>
    IEnumerator LineDraw()
    {
        List<Vector3> linePoints = new List<Vector3>();
        while (true) 
        {
            if (linePoints.Count == 0)
            {
                linePoints.Add(new Vector3(_ball.transform.position.x, _ball.transform.position.y, _ball.transform.position.z));
            }
            else
            {
                linePoints.Add(linePoints[linePoints.Count - 1]);
                linePoints.Add(new Vector3(_ball.transform.position.x, _ball.transform.position.y, _ball.transform.position.z));
            }

            if (linePoints.Count == 3)
            {
                line = new VectorLine("BallLine", linePoints, 10f, LineType.Continuous);
                line.Draw3D();
            }

            if (linePoints.Count >= 5)
            {
                line.SetColor(new Color32(255, 200, 0, 255));
                line.Draw3D();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void SimulatorBtn()
    {
        if (_copyball.activeInHierarchy)
            _copyball.SetActive(false);
        else
            _copyball.SetActive(true);
    }

    public int GetFieldMaskToIndex(Vector3 ballpos)
    {
        return IVFieldChecker.GetFieldMask(ballpos);
    }

    public string OBCheck(Vector3 ballpos)
    {
        // The ray starts at ballpos itself, so only surfaces below it are hit; a miss or any tag
        // other than Map or Hazard reads as OB.
        Ray obray = new Ray();
        obray.origin = ballpos;
        obray.direction = Vector3.down;
        RaycastHit hit;
        if (Physics.Raycast(obray, out hit, Mathf.Infinity, IVUtil.FindLayerMask("OB")))
        {
            if (hit.transform.tag == "Map") return "Map";
            if (hit.transform.tag == "Hazard") return "Hazard";
            return "OB";
        }
        return "OB";
    }

    IEnumerator ball_line_change()
    {
        if (_ball_trail == null)
            _ball_trail = GameObject.FindGameObjectWithTag("Ball").GetComponent<TrailRenderer>();

        // Sparser trail vertices for 0.3 s, then the physics line flag is cleared and normal
        // spacing restored.
        _ball_trail.minVertexDistance = 0.3f;
        yield return new WaitForSeconds(0.3f);
        _phy._line_flg = false;
        _ball_trail.minVertexDistance = 0.1f;
    }

    public static float[] test_input = new float[] { 40f, 40f, 0f, 0f, 0f, 0f, 0f, 0f, 0.025f, 0f };

    public  static bool IsOutOfBound = false;
}

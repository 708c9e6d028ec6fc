/*
 * Simulates a golf ball's flight, bounces and roll, either by driving a live Unity Rigidbody one
 * step at a time or by predicting a whole shot on an internal point-mass integrator. For the live
 * ball, one of the set_Input overloads or set_input_putt stores the launch velocity and spin.
 * calc_Force then takes a step index t, where t == 0 starts the shot. Each call picks drag and
 * lift from calc_force_flight or slope and friction from calc_force_roll, applies them, and on a
 * ground hit freezes the body while check_collision stores the bounce in _col for the next call to
 * apply. sim_flight and sim_putt repeat the same phase logic on _simRb and _simCol, filling
 * _sim_pos and the apex, carry and stop outputs. The phase lives in _shot_flight_cnt, the static
 * _shot_roll_start and the spin in _w0 or w, and init must run first because it fills every
 * constant the force code divides by.
 */
#define IV_DEBUG_ON
using UnityEngine;

// 골프 필드 물리시뮬레이션을 하는 스크립트
public class IV_Ball_Physics
{
    /// <summary>
    /// Air and ball constants, filled only by init(). Until init runs every field is zero, and
    /// calc_force_flight divides by mu, b_rad and bmass, so its forces would come out infinite or
    /// NaN. ttick is copied from Time.fixedDeltaTime once, when init runs, and is the step
    /// sim_rb_Update integrates with.
    /// </summary>
    struct GolfFlightParam
    {
        public float bmass;    // 골프공의 질량
        public float ttick;    // 시뮬레이션의 시간 간격
        public float b_rad;    // 골프공의 반지름
        public float w_hgt;    // 바람관련 변수, 무시함
        public float m_bh;     // 볼을 치는 높이 (티그라운드 높이)
        public float mu;       // 공기의 점성계수
        public float roe;      // 공기의 밀도
        public float srdc;     // 공의 스핀감소율 (=> 클수록 빨리 멈춤)
        public float stimp;    // 그린피치속도 (=> 클수록 빨리 굴러감)
        public float b_mu;     // 골프공과 골프그린사이의 마찰계수
    }
    /// <summary>
    /// Index of the last sample calc_Force wrote to _ball_pos; get_ball_pos rejects any start index
    /// past it. Only steps with t below 2048 are recorded, so it never exceeds 2047.
    /// </summary>
    int _ball_pos_len;
    /// <summary>
    /// Time of that last sample, t * Time.fixedDeltaTime. get_ball_pos returns Vector3.zero for any
    /// time at or after it: with 0.02 s steps and t = 150 the limit is 3 s.
    /// </summary>
    float _ball_pos_time;

    /// <summary>
    /// Point-mass state for the prediction runs. sim_rb_AddForce adds to force (mode 0) or straight
    /// to velocity (mode 2). sim_rb_Update turns force into acc, steps velocity and position, then
    /// clears force, so forces must be added again on every step.
    /// </summary>
    struct SimRigidBody
    {
        public Vector3 position;
        public Vector3 velocity;
        public Vector3 force;
        public Vector3 acc;
        public int constraints;
    }
    /// <summary>
    /// Kept apart from the Rigidbody in _rb so that sim_flight and sim_putt can trace a whole shot
    /// without moving the live ball.
    /// </summary>
    SimRigidBody _simRb;

    // 필드에서 오는 마커를 맞았을때 충돌정보를 담는 구조체
    struct sCollisionInfo
    {
        public Vector3 ip; // 충돌시작위치->마커와 공이충돌한 위치
        public Vector3 iv; // 입사속도
        public float iw; // 입사 backspin속도
        public Vector3 cp; // 충돌한 위치
        public Vector3 bv; // 반사속도
        public float bw; // 반사 backspin 속도
        public float ba; // 반사 axis 각도
        public Vector3 dp; // 반사되기까지의 나머지 시간만큼 지난 다음에 이동한 점
        public Vector3 dv; // 반사되고 새로운 시작점
    }
    /// <summary>
    /// Bounce record for the prediction runs. sim_check_collision writes it and sim_flight or
    /// sim_putt read it on the step after a hit, so a prediction never overwrites the live ball's
    /// _col.
    /// </summary>
    sCollisionInfo _simCol;

    /// <summary>
    /// Results of the last sim_flight or sim_putt call; the indices point into _sim_pos. Apex is
    /// the step with the greatest y, carry the step of the first hit (only sim_flight fills it),
    /// and stop the loop index when the run ended. _sim_time is that index times dt, and every call
    /// resets all of them to zero first.
    /// </summary>
    public int _sim_apex_index;
    public int _sim_carry_index;
    public int _sim_stop_index;
    public float _sim_time;
    public Vector3 _sim_apex;
    public Vector3 _sim_carry;
    public Vector3 _sim_total;

    /// <summary>
    /// Green stimp values chosen by the Green_speed game setting. set_Input, calc_Force and
    /// sim_putt copy the selected entry into _smeter_surface[2], the MT_GREEN slot. A setting
    /// outside 0..6 throws IndexOutOfRangeException.
    /// </summary>
    public float[] _smeter_surface_green = new float[] {8, 9, 10, 11, 12, 13, 14};
    /// <summary>
    /// Roll divisor per surface, indexed by MaskType value: 15 entries, MT_TEE through MT_OTHER.
    /// calc_force_roll uses 0.7028 / value, so a larger value means less rolling resistance: at
    /// rest, 10 gives 0.07028 and 1 gives 0.7028.
    /// </summary>
    float[] _smeter_surface = new float[] {3f, 3f, 10f, 1f, 0.5f, 5f, 0.5f, 20f, 0.1f, 2f, 2f, 10f, 10f, 2f, 0.1f};
    /// <summary>
    /// Surface friction per MaskType, read as mu_s in calc_bounce_ext. Every call site reaches
    /// calc_bounce_ext only for masks 0 to 7, so bounces read only the first eight entries.
    /// </summary>
    float[] _mu_surface = new float[] {0.45f, 0.45f, 0.35f, 0.55f, 0.7f, 0.5f, 1.0f, -0.4f, 0.8f, -0.2f, 0f, -0.2f, -0.4f, 0.85f, 1.0f};

    // 충돌 정보, 상황 기록에 필요한 변수
    Vector3[] _ball_pos = new Vector3[2048];
    byte[] _ball_status = new byte[2048];

    // 시뮬레이션 변수 위치 기록
    public Vector3[] _sim_pos = new Vector3[2048];

    // 공이 지면에 충돌하기 위한 충돌 체크 layer mask
    int _layerMask = IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Collisionmesh") | IVUtil.FindLayerMask("Hole");
    /// <summary>
    /// check_ray_putting casts only against this layer, while check_ray and sim_check_ray use
    /// _layerMask, which also covers Onemesh and Hole.
    /// </summary>
    int _puttingLayerMask = IVUtil.FindLayerMask("Collisionmesh");
    
    /// <summary>
    /// calc_Force refreshes this from GetFieldMask at the ball position at the start of every call.
    /// set_input_putt forces it to MT_GREEN before the first step.
    /// </summary>
    public MaskType _masktype = MaskType.MT_GREEN;
    /// <summary>
    /// The values index _smeter_surface and _mu_surface directly, so the order here must match
    /// those arrays. MT_GRASS is an alias of MT_FAIRWAY (1), and GetFieldMask returns 14, MT_OTHER,
    /// when nothing is found below the ball.
    /// </summary>
    public enum MaskType
    {
        MT_TEE = 0, MT_FAIRWAY, MT_GREEN, MT_ROUGH, MT_ROUGH_HEAVY, MT_APRON, MT_BUNKER, MT_ROAD, MT_WATER 
        , MT_TREE, MT_LEAF, MT_STRUCTURE, MT_ROCK, MT_HOLEFLAG, MT_OTHER
        , MT_GRASS = MT_FAIRWAY
    }

    // 골프볼이 퍼팅시 속도에 따라 skid를 발생시키기 위한 데이터
    float _smeter = 10.83f;
    /// <summary>
    /// The skid threshold is the start speed squared times (1 - 0.22) squared. For a start speed of
    /// 2 m/s that is 4 * 0.6084 = 2.4336, so the ball skids while it is faster than 2 * 0.78 = 1.56
    /// m/s.
    /// </summary>
    float _SKID_DROP = 0.22f;
    /// <summary>
    /// Multiplies the rolling coefficient cr in calc_force_roll while a putt is above the skid
    /// threshold; for example, 0.0721 becomes 0.194.
    /// </summary>
    float _SKID_ROE = 2.69f;



    // 퍼팅에 대한 방향,위치 정보
    Vector3 _v3d = new Vector3 (0, 0, 0);
    /// <summary>
    /// After each calc_Force step, y is replaced with the ball's distance to the field, clamped to
    /// 0..100. That height feeds the wind profile on the next flight step.
    /// </summary>
    Vector3 _prev_pos = new Vector3(0, 0, 0);

    // Green경사에서 공을 굴리기 위한 데이터
    float _ROE_COEFF = -7.0071435f;

    GolfFlightParam _gfp;
    /// <summary>
    /// Live bounce record. check_collision or check_collision_putting fill it on a hit, and the
    /// next calc_Force call, seeing _shot_flight_cnt at 0, takes dv, dp, bw and ba from it.
    /// </summary>
    sCollisionInfo _col;
    IVShot _ivShot;

    public Rigidbody _rb;
    /// <summary>
    /// A squared speed, compared against v.sqrMagnitude in calc_force_roll; InitPuttPhysics sets
    /// it.
    /// </summary>
    float _skid_threshold;
    float _start_speed;
    float _input_speed;
    float _ballspeed;
    /// <summary>
    /// Spin in rad/s carried from one calc_Force call to the next. It is set from rpm on the first
    /// step and from the bounce on a restart. After that it is replaced by the decayed flight spin,
    /// or by speed / radius while rolling.
    /// </summary>
    float _w0;
    float _spin;
    float _saxis;
    float _wspd;
    float _wdir;
    public int _shot_frame_cnt;
    /// <summary>
    /// Phase counter inside a segment. It is 1 on the step that applies the launch or bounce
    /// velocity, 0 right after a hit so the next call applies the bounce, and larger while forces
    /// and hit tests run.
    /// </summary>
    public int _shot_flight_cnt;
    bool _putt_mode;
    /// <summary>
    /// Counts bounces passed to calc_bounce_ext by the live and the prediction hit tests alike;
    /// set_ball resets it. The casts set _line_flg when they hit while this equals 1.
    /// </summary>
    public int _bound_cnt;
    /// <summary>
    /// Only ever set to true within this class.
    /// </summary>
    public bool _line_flg;
    /// <summary>
    /// Scratch query objects shared by several methods. _hit is written by check_ray, GetGradient,
    /// GetGradient_Normal, sim_check_collision and sim_rb_Update, so its contents hold only right
    /// after the call that filled it.
    /// </summary>
    Vector3 _check;
    Ray _ray;
    RaycastHit _hit;

    string _tag = "";

    public float vWeight = 0.05f;
    public float wWeight = 0.05f;

    /// <summary>
    /// Row-major 3x3 rotation filled by calc_rodrigues_rotation. calc_bounce_ext multiplies by it
    /// to enter the surface frame and by its transpose to leave it.
    /// </summary>
    private float[] _R = new float[9];

    #region ballspin_table
    // TA의 D3 가이드에서 나온 구력 보정 계수 Smash: 1.37 
    // Z3 TA: Tour 볼스핀 가감율(가로가 tour/수정전)
    private float[,] spin_tbl_5 = {
                                  {0.8396f, 0.90925f, 0.92595f, 0.811f, 0.8483f, 0.83965f, 0.8408f, 0.8718f, 0.8805f},
                                  {0.89f, 0.8642f, 0.8372f, 0.8493f, 0.847f, 0.8822f, 0.9206f, 0.9042f, 0.88115f},
                                  {0.93555f, 0.8336f, 0.84025f, 0.83255f, 0.86365f, 0.89695f, 0.8838f, 0.8848f, 0.8732f},
                                  {0.84345f, 0.8551f, 0.84045f, 0.8454f, 0.90125f, 0.89515f, 0.866f, 0.8636f, 0.8614f},
                                  {0.8661f, 0.87015f, 0.86035f, 0.9218f, 0.9008f, 0.86305f, 0.8598f, 0.8607f, 0.8612f},
                                  {0.8786f, 0.86635f, 0.90805f, 0.91765f, 0.8915f, 0.8708f, 0.87145f, 0.87225f, 0.8732f},
                                  {0.8673f, 0.867f, 0.8981f, 0.908f, 0.91135f, 0.8995f, 0.89495f, 0.89245f, 0.89075f},
                                  {0.88045f, 0.9146f, 0.918f, 0.9013f, 0.88225f, 0.8853f, 0.88645f, 0.8875f, 0.8885f},
                                  {0.91805f, 0.91195f, 0.90515f, 0.8778f, 0.8763f, 0.88065f, 0.8833f, 0.88535f, 0.88795f},
                                  {0.9129f, 0.90745f, 0.8919f, 0.8705f, 0.8755f, 0.88015f, 0.88335f, 0.88635f, 0.88925f},
                                  {0.90835f, 0.9044f, 0.87835f, 0.8717f, 0.8771f, 0.88165f, 0.8855f, 0.88885f, 0.8924f},
                                  {0.91215f, 0.903f, 0.8789f, 0.87735f, 0.88355f, 0.8882f, 0.89235f, 0.89625f, 0.9003f},
                                  {0.9178f, 0.9003f, 0.8784f, 0.88655f, 0.8927f, 0.8978f, 0.902f, 0.90635f, 0.91105f},
                                  {0.91495f, 0.89335f, 0.88055f, 0.88975f, 0.8969f, 0.90335f, 0.90895f, 0.91435f, 0.921f},
                                  {0.90875f, 0.887f, 0.87685f, 0.8859f, 0.89385f, 0.90065f, 0.9078f, 0.9149f, 0.9198f},
                                  {0.9016f, 0.88015f, 0.86775f, 0.8759f, 0.88295f, 0.8894f, 0.89585f, 0.90285f, 0.91055f},
                                  {0.8954f, 0.87425f, 0.86365f, 0.87075f, 0.8774f, 0.88345f, 0.88985f, 0.8965f, 0.90425f}
                                } ;

    /// <summary>
    /// One speed factor per speed row. get_speed_spin_by_balltype_simple maps a speed to row (speed
    /// - 10) / 5, so the 17 rows cover 10 to 90 m/s in 5 m/s steps. The spin table above has the
    /// same rows and 9 columns for launch angles of 5 to 45 degrees in 5 degree steps. Both are
    /// used when balltype is 1.
    /// </summary>
    private float[] speed_tbl_5 = { 		1.026f, 1.026f, 1.026f, 1.027f, 1.027f, 1.027f, 1.027f,	1.027f, 1.028f, 1.028f, 1.028f, 1.028f, 1.028f, 1.028f, 1.029f, 1.03f, 1.03f};

		/// <summary>
		/// Same shape and lookup as spin_tbl_5, used for every balltype other than 0 and 1.
		/// </summary>
		private float[,] spin_tbl_10 = {
											{  0.8606f, 0.84375f, 0.882f, 0.85265f, 0.82455f, 0.82435f, 0.9197f, 0.86995f, 0.87735f},
											{  0.8468f, 0.86705f, 0.8467f, 0.8537f, 0.85755f, 0.86915f, 0.9045f, 0.8925f, 0.85785f},
											{  0.8966f, 0.8307f, 0.83025f, 0.83665f, 0.86485f, 0.87985f, 0.87535f, 0.85705f, 0.8353f},
											{  0.83505f, 0.81445f, 0.8104f, 0.84165f, 0.8881f, 0.87925f, 0.84115f, 0.824f, 0.81805f},
											{  0.82265f, 0.8035f, 0.80805f, 0.88005f, 0.8738f, 0.82995f, 0.8205f, 0.8158f, 0.81325f},
											{  0.80655f, 0.8037f, 0.86035f, 0.88825f, 0.89175f, 0.86545f, 0.8366f, 0.82865f, 0.82395f},
											{  0.80445f, 0.8376f, 0.88245f, 0.90635f, 0.9204f, 0.89905f, 0.8716f, 0.8509f, 0.8413f},
											{  0.8054f, 0.86035f, 0.88275f, 0.90935f, 0.89755f, 0.87005f, 0.8514f, 0.8436f, 0.83875f},
											{  0.84555f, 0.86835f, 0.87525f, 0.88575f, 0.8582f, 0.846f, 0.84195f, 0.83925f, 0.8375f},
											{  0.86235f, 0.8681f, 0.8616f, 0.85815f, 0.84485f, 0.8426f, 0.84115f, 0.84035f, 0.83985f},
											{   0.87205f, 0.8645f, 0.85425f, 0.84855f, 0.8477f, 0.8467f, 0.84675f, 0.84715f, 0.84825f},
											{  0.8832f, 0.86755f, 0.85975f, 0.85865f, 0.85855f, 0.8592f, 0.8604f, 0.8622f, 0.86465f},
											{  0.89445f, 0.87775f, 0.8619f, 0.86445f, 0.8669f, 0.86945f, 0.8729f, 0.87685f, 0.88145f},
											{  0.89925f, 0.8736f, 0.859f, 0.86515f, 0.87055f, 0.87635f, 0.8827f, 0.89005f, 0.8983f},
											{  0.8884f, 0.86265f, 0.8482f, 0.85475f, 0.8608f, 0.86725f, 0.8745f, 0.8829f, 0.89275f},
											{  0.8758f, 0.8485f, 0.8342f, 0.8395f, 0.8445f, 0.84985f, 0.8561f, 0.8635f, 0.8723f},
											{  0.8812f, 0.8574f, 0.84625f, 0.8513f, 0.856f, 0.86105f, 0.86755f, 0.87485f, 0.88375f}
										};

		/// <summary>
		/// Speed factors paired with spin_tbl_10, one per speed row.
		/// </summary>
		private float[] speed_tbl_10 = { 1.051f, 1.051f, 1.052f, 1.053f, 1.054f, 1.055f, 1.056f, 1.058f, 1.061f,1.063f,1.064f,1.065f,1.066f,1.067f,1.068f,1.069f,1.069f};

		// Cl
		private static float[] _cl_tbl = {0.1f, 0.118f, 0.135f, 0.15f, 0.163f, 0.175f, 0.187f, 0.198f, 0.211f, 0.222f, 0.232f, 0.241f, 0.25f, 0.2603f, 0.2675f, 0.2743f, 0.2808f, 0.2871f, 0.293f, 0.2987f, 0.3041f, 0.3092f, 0.3141f, 0.3187f, 0.3232f, 0.3274f, 0.3314f, 0.3352f, 0.3388f, 0.3422f, 0.3455f, 0.3486f, 0.3515f, 0.3543f, 0.357f, 0.3595f, 0.3619f, 0.3642f, 0.3663f, 0.3684f, 0.3703f, 0.3721f, 0.3739f, 0.3756f, 0.3771f, 0.3786f, 0.3801f, 0.3814f, 0.3827f, 0.3839f, 0.3851f, 0.3862f, 0.3872f, 0.3882f, 0.3892f, 0.3901f, 0.3909f, 0.3917f, 0.3925f, 0.3932f, 0.3939f, 0.3945f, 0.3951f, 0.3957f, 0.3962f, 0.3966f, 0.3971f, 0.3974f, 0.3978f, 0.398f, 0.3982f, 0.3984f, 0.3985f, 0.3986f, 0.3986f, 0.3986f, 0.3986f, 0.3986f, 0.3986f, 0.3986f};

		// Csd
		private static float[] _scd_tbl = {0, 0.015f, 0.028f, 0.0404f, 0.0498f, 0.0589f, 0.0676f, 0.0761f, 0.0843f, 0.0921f, 0.0997f, 0.107f, 0.114f, 0.1207f, 0.1272f, 0.1334f, 0.1393f, 0.145f, 0.1504f, 0.1556f, 0.1606f, 0.1653f, 0.1698f, 0.1741f, 0.1782f, 0.1821f, 0.1857f, 0.1892f, 0.1925f, 0.1955f, 0.1984f, 0.2012f, 0.2037f, 0.2061f, 0.2083f, 0.2104f, 0.2123f, 0.2141f, 0.2157f, 0.2172f, 0.2186f, 0.2198f, 0.221f, 0.222f, 0.2229f, 0.2237f, 0.2244f, 0.2251f, 0.2256f, 0.2261f, 0.2264f, 0.2268f, 0.227f, 0.2272f, 0.2273f, 0.2274f, 0.2275f, 0.2275f, 0.2275f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f, 0.2274f};

    #endregion

    
    /// <summary>
    /// Only stores the shot reference; init must still be called before any force code runs.
    /// </summary>
    public IV_Ball_Physics(IVShot ivShot)
    {
        _ivShot = ivShot;
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Must run before any force or simulation call. Because ttick is read from Time.fixedDeltaTime
    /// here, a later change of the fixed step has no effect on the prediction integrator until init
    /// runs again.
    /// </summary>
    public void init()
    {
        _gfp.bmass = 0.047f;
        _gfp.ttick = Time.fixedDeltaTime;
        _gfp.b_rad = 0.02135f;
        
        // Reference height for the wind profile in wind_speed. The input wind speed applies at
        // this height, with less wind below it and more above.
        _gfp.w_hgt = 10.0f;
        
        _gfp.mu = 0.00001825f;
        _gfp.roe = 1.204f;
        
        _gfp.srdc = 0.00002f;
        
        _gfp.m_bh = 0.05f;
        
        _gfp.stimp = 2.0f;
        _gfp.b_mu = 0.5f;
    }

    /// <summary>
    /// Prepares a putt: stores the green divisor, lifts the speed with AdjustSpeed and derives the
    /// skid threshold. For ispeed 2 the start speed is 2 + 1 / 5.8 = 2.1724 and the threshold is
    /// 2.1724^2 * 0.6084 = 2.871.
    /// </summary>
    public float InitPuttPhysics(float ispeed, float ismeter)
    {
        _smeter = ismeter;
        _input_speed = ispeed;
        _start_speed = AdjustSpeed(ispeed);
        _skid_threshold = _start_speed * _start_speed * (1f - _SKID_DROP) * (1f - _SKID_DROP);
        return _start_speed;
    }

    /// <summary>
    /// Adds 1 / (spd^2 + 1.8), a boost that fades with speed: 0.556 at 0 m/s, 0.357 at 1 m/s and
    /// 0.037 at 5 m/s. The denominator is never below 1.8, so a zero input is handled.
    /// </summary>
    public float AdjustSpeed(float spd)
    {
        return (float)(spd + (1.0f / (spd * spd + 1.8f)));
    }

    public void set_ball(Rigidbody ball)
    {
        _rb = ball;
        _bound_cnt = 0;
    }

    public void set_Input(float speed,          // 골프볼 초속도 (m/s)
                          float ang,            // launch 각도 (0~90) 단위: 도
                          float dir,            // launch 방향 (0~259) 단위: 도
                          float srate,          // 백스핀 (rpm)
                          float saxis,          // 스핀 축 (+: 오른쪽으로 휨, -: 왼쪽으로 휨, 0: 흔들리지않음)
                           float wspd,           // 바람 속도(m/s
                           float wdir,            // 바람방향(-180~180), clock-wise 
                           bool putt_mode
                            )
    {
        // Turns the launch angle and direction into a velocity; dir 0 points along +z and 90 along
        // +x. For speed 60, ang 10 and dir 0: x = 0, z = 60 cos 10 = 59.09 and y = 60 sin 10 =
        // 10.42. The result is stored in _v3d and only applied by calc_Force at t == 0.
        float radAng = ang * Mathf.Deg2Rad;
        float radDir = dir * Mathf.Deg2Rad;
        _v3d.x = speed * Mathf.Cos(radAng) * Mathf.Sin(radDir);
        _v3d.z = speed * Mathf.Cos(radAng) * Mathf.Cos(radDir);
        _v3d.y = speed * Mathf.Sin(radAng);

        _spin = srate;

        _saxis = saxis;

        _wspd = wspd * 0.7f; // 입력되는 값을 가중치 0.7을 곱해서 조정함
        _wdir = wdir;

        _putt_mode = putt_mode;

        _shot_frame_cnt = 0;
        _shot_flight_cnt = 0;
    }

    /// <summary>
    /// Works like the angle-based overload, but takes the launch velocity as a ready vector. It
    /// first copies the Green_speed setting's stimp into the MT_GREEN slot. ball_speed is only
    /// stored in _ballspeed.
    /// </summary>
    public void set_Input(Vector3 v,            
                          float srate,         
                          float saxis,       
                          float wspd,           
                          float wdir, 
                          float ball_speed, 
                          bool putt_mode)
    {
        var idx = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed);
        _smeter_surface[2] = _smeter_surface_green[idx]; // m type으로 저장된 arr을 가져옴

        _v3d.x = v.x;
        _v3d.z = v.z;
        _v3d.y = v.y;

        _spin = srate;

        _saxis = saxis;

        _wspd = wspd * 0.7f;
        _wdir = wdir;
        _ballspeed = ball_speed;

        _putt_mode = putt_mode;

        _shot_frame_cnt = 0;
        _shot_flight_cnt = 0;
    }

    /// <summary>
    /// Sets up a putt along viewdir turned dir degrees about the up axis. The velocity is viewdir
    /// times the adjusted start speed, so the putt starts at _start_speed only for a unit-length
    /// viewdir. Spin and wind are zeroed.
    /// </summary>
    public void set_input_putt(float speed, float dir, Vector3 viewdir)
    {
        _masktype = MaskType.MT_GREEN;
        // _masktype is MT_GREEN (2) here, so this takes entry 2 of the green table, 10. On the
        // first putting step, calc_Force copies the Green_speed setting's entry into the same
        // slot.
        _smeter_surface[2] = _smeter_surface_green[(int)_masktype];

        InitPuttPhysics(speed, _smeter_surface[(int)_masktype]);

        Vector3 convertedPuttingDir = Quaternion.AngleAxis(dir, Vector3.up) * viewdir * _start_speed;
        _v3d.x = convertedPuttingDir.x;
        _v3d.y = convertedPuttingDir.y;
        _v3d.z = convertedPuttingDir.z;


        _spin = 0;
        _saxis = 0;
        _wspd = 0;
        _wdir = 0;
        // Stores the raw input speed; the velocity above uses the adjusted _start_speed.
        _ballspeed = speed;
        _putt_mode = true;

        _shot_frame_cnt = 0;
        _shot_flight_cnt = 0;
    }

    /// <summary>
    /// On its first putting step, calc_Force overwrites _smeter from _smeter_surface, so a value
    /// set here lasts only until then.
    /// </summary>
    public void set_greenspeed(float smeter)
    {
        _smeter = smeter;
    }

    /// <summary>
    /// One step of the live ball. At t == 0 it launches with the stored velocity and spin; after a
    /// hit (_shot_flight_cnt 0) it restarts from the bounce; otherwise it reads the body's
    /// velocity. It then computes a flight or roll force, applies the segment's starting velocity
    /// once, tests for a hit, adds the force from the second step on and records the position. It
    /// returns the force just computed.
    /// </summary>
    public Vector3 calc_Force(int t)
    {
        // rigidbody velocity
        Vector3 veloc = _rb.velocity;

        Vector3 force;
        Vector3 nforce; // 질량을 이미 곱해둔 값
        Vector3 nw;

        // The surface under the ball is looked up every step, before the phase branch, so the roll
        // force and the putt stimp follow the current surface.
        _masktype = (MaskType)GetFieldMask(_rb.transform.position);

        if (t == 0)
        {
            // rigidbody velocity
            veloc.x = _v3d.x;
            veloc.z = _v3d.z;
            veloc.y = _v3d.y;

            // Converts rpm to rad/s: 3000 rpm gives 2 * pi * 3000 / 60 = 314.16 rad/s.
            _w0 = 2f * Mathf.PI * _spin / 60f;

            _shot_flight_cnt = 1;

            if (_putt_mode)
            {
                var idx = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed);
                _smeter_surface[2] = _smeter_surface_green[idx];
                // A putt skips flight and goes straight to the roll force and the putting hit
                // test.
                _shot_roll_start = 1;
                _smeter = _smeter_surface[(int)_masktype];
            }
            else
            {
                _shot_roll_start = 0;
            }

        }
        else if (_shot_flight_cnt == 0)
        {
            veloc.x = _col.dv.x;
            veloc.z = _col.dv.z;
            veloc.y = _col.dv.y;
            _w0 = _col.bw;
            _saxis = _col.ba;

            // Zeroing the velocity before the move means the VelocityChange applied below leaves
            // the body moving at exactly dv.
            _rb.velocity = Vector3.zero;
            _rb.transform.position = _col.dp;

            // The hit step froze the body with FreezeAll. It must be released here, or the restart
            // velocity would not move it.
            _rb.constraints = RigidbodyConstraints.None;

            _shot_flight_cnt = 1;

            _shot_roll_start = 0;

            // A shallow upward rebound (0 < vy < 0.7 m/s) turns into rolling, with the full speed
            // laid into the horizontal direction. For dv (3, 0.5, 4), speed 5.025 and horizontal
            // speed 5 give (3.015, 0, 4.020).
            if (_col.dv.y < 0.7 && _col.dv.y > 0)
            {
                var spd = Mathf.Sqrt(veloc.x * veloc.x + veloc.y * veloc.y + veloc.z * veloc.z);
                var xz = Mathf.Sqrt(veloc.x * veloc.x + veloc.z * veloc.z);

                veloc.x = spd * veloc.x / xz;
                veloc.z = spd * veloc.z / xz;
                veloc.y = 0f;

                _shot_roll_start = 1;
            }



        }
        else
        {
            // Mid-segment, the force model works from whatever velocity the physics engine
            // produced.
            veloc.x = _rb.velocity.x;
            veloc.z = _rb.velocity.z;
            veloc.y = _rb.velocity.y;
            _shot_flight_cnt++;
        }

        // Keeps the spin off zero: a spin smaller than 0.001 rad/s, of either sign, becomes
        // +0.001. calc_bounce_ext divides by the spin's horizontal component.
        if (Mathf.Abs(_w0) < 0.001f)
        {
            _w0 = 0.001f;
        }

        float ng = 0;

        // _shot_roll_start is static, so this flight-or-roll choice is shared by every instance of
        // the class.
        if (_shot_roll_start == 0)
        {
            force = calc_force_flight
                ( _gfp.ttick
                , veloc
                , _prev_pos.y
                , _w0
                , _saxis
                , out ng
                );

            
        }
        else
        {
            // calc_force_roll is called with ismesh true, so it ignores the _smeter argument and
            // takes the divisor and slope from the surface under the ball.
            force = calc_force_roll
                (  _rb.transform.position // 현재좌표
                , veloc // 현재 velocity
                ,  _w0 // backspin
                , _saxis // saxis
                , _smeter // 그린스피드
                , _skid_threshold // skid와 roll이 나눠지는 경계점
                , _masktype // 필드 mask
                        , _putt_mode
                        , true // flight중 collision 시점 이후
                        );

            // While rolling, the spin is set to speed / radius, that is, rolling without slip: 1
            // m/s gives 1 / 0.02135 = 46.84 rad/s.
            ng = (Mathf.Sqrt(veloc.x * veloc.x + veloc.y * veloc.y + veloc.z * veloc.z)) / _gfp.b_rad;


        }

        // Flight stores the decayed spin from calc_force_flight; roll stores the value just
        // computed.
        _w0 = ng;
        // Dividing by the mass here and multiplying back below leaves nforce equal to force.
        nw = force / _gfp.bmass;

        // On a segment's first step, the starting velocity is applied as an instant velocity
        // change instead of a force.
        if (_shot_flight_cnt == 1)
        {
            nforce.x = veloc.x;
            nforce.z = veloc.z;
            nforce.y = veloc.y;

            _rb.AddForce(nforce, ForceMode.VelocityChange);
        }

        nforce = nw;
        nforce *= _gfp.bmass;

        // The ground distance below the ball, clamped to 0..100 m, becomes the wind height on the
        // next flight step.
        _prev_pos = _rb.transform.position;
        // get ground point
        _prev_pos.y = IVFieldChecker.GetDistanceToField(_prev_pos);

        if (_prev_pos.y < 0f)
        {
            _prev_pos.y = 0f;
        }
        else if (_prev_pos.y > 100f)
        {
            _prev_pos.y = 100f;
        }
        

        // Hit tests run only from a segment's second step; flight uses check_collision and roll
        // uses check_collision_putting. On a hit the body is frozen and _shot_flight_cnt goes to
        // 0, so the next call applies the stored bounce.
        if (_shot_flight_cnt > 1 && _shot_roll_start == 0)
        {
            if (check_collision
                (
                _rb.transform.position, 
                _rb.velocity, 
                ng, 
                Time.fixedDeltaTime, 
                false 
                ) == 1)
            {
                _shot_flight_cnt = 0;

                // rigidbody 사용하지 않도록 함
                _rb.constraints = RigidbodyConstraints.FreezeAll;
            }
        }
        else if(_shot_flight_cnt > 1 && _shot_roll_start == 1)
        {
            if (check_collision_putting
            (
            _rb.transform.position,
            _rb.velocity,
            ng,
            Time.fixedDeltaTime,
            false
            ) == 1)
            {
                _shot_flight_cnt = 0;

                // rigidbody 사용하지 않도록 함
                _rb.constraints = RigidbodyConstraints.FreezeAll;
            }
        }

        // Force is applied only mid-segment. It is skipped on the step that set the starting
        // velocity and on a step that just found a hit, since the counter is then 0.
        if (_shot_flight_cnt > 1)
        {
            _rb.AddForce(force);
        }

        // record
        if (t < 2048)
        {
            _ball_pos[t] = _rb.transform.position;
            _ball_pos_len = t;
            _ball_pos_time = (t) * Time.fixedDeltaTime;
        }

        return nforce;
    }

    /// <summary>
    /// Flight force as the sum of drag, lift and gravity. The air-relative velocity (ball minus
    /// wind) gives the speed, the spin decays for one tick, and the Reynolds number and spin ratio
    /// pick the coefficients. Drag points against the relative velocity and lift lies perpendicular
    /// to it, tilted by the spin axis. The decayed spin comes back through neww.
    /// </summary>
    Vector3 calc_force_flight(float tick, Vector3 v, float z, float w0, float saxis, out float neww)
    {
        Vector3 av;
        Vector3 vs;
        Vector3 vls;
        Vector3 twd;
        Vector3 fdrag, flift;
        Vector3 f;
        float ls, l, alpha, sr, beta, area;
        float g = 9.81f;

        av.x = 0.0f;
        av.y = 0.0f;
        av.z = 0.0f;
        // Wind comes from the _wspd and _wdir fields, with z as the height above ground.
        wind_speed(_wspd, _wdir, z, _gfp.w_hgt, out av);
        vs.x = v.x - av.x;
        vs.z = v.z - av.z;
        vs.y = v.y - av.y;
        vls = vs;
        ls = vls.magnitude;
        // A floor for the relative speed, which divides the spin ratio and the drag direction.
        if (ls < 0.001f)
        {
            ls = 0.001f;
        }
        // With a 0.02 s tick, 60 m/s and the init constants, the exponent is -0.00002 * 60 * 0.02
        // / 0.02135 = -0.00112, about 0.11 % spin loss per step.
        w0 = calc_srd(w0, ls, _gfp.srdc, _gfp.b_rad, tick);
	
        // Reynolds number from the init air constants: at 60 m/s, 1.204 * 60 * 0.0427 / 0.00001825
        // is about 169,000. The spin ratio below is radius * spin / speed, so 314 rad/s at 60 m/s
        // gives 0.112.
        l = _gfp.roe * ls * 2 * _gfp.b_rad / _gfp.mu;
        sr = _gfp.b_rad * w0 / ls;
        area = Mathf.PI * _gfp.b_rad * _gfp.b_rad;
        // Drag size is Cd * rho * A * v^2 / 2, along vs / |vs|. The sum below subtracts it, so it
        // opposes the relative motion.
        fdrag = calc_cd(l, sr, ls, w0) * _gfp.roe * area * ls * ls / 2.0f * vs / ls;
        float cl = calc_cl(l, sr);
        beta = cl * _gfp.roe * area * ls * ls / 2.0f;
        // twd is a horizontal vector perpendicular to v. It is turned about v by half the spin
        // axis angle, and vs crossed with the result gives the lift direction. For v along +z with
        // axis 0, twd is +x and the cross product points straight up; an axis of 20 tilts the lift
        // 10 degrees sideways.
        twd.x = v.z;
        twd.y = 0.0f;
        twd.z = -v.x;
        
        vls = axis_angle_rot(v, twd, saxis / 2.0f);
	
        twd = Vector3.Cross(vs, vls).normalized;
	
        flift = beta * twd;
        f.x = -fdrag.x + flift.x;
        f.z = -fdrag.z + flift.z;
        // Gravity acts only on y and uses _gfp.bmass.
        f.y = -fdrag.y + flift.y - _gfp.bmass * g;

        neww = w0;
        return f;
    }

    /// <summary>
    /// Estimates the ground slope at p from four downward rays starting at y = 1000, 0.1 m either
    /// side along x and along z. dx is (height at x+0.1 minus height at x-0.1) * 5, the rise over
    /// 0.2 m, so a 0.01 m rise gives 0.05. A ray that misses adds nothing, and the return is always
    /// 1.
    /// </summary>
    int GetGradient(Vector3 p, out float dx, out float dz)
    {
        dx = 0;
        dz = 0;

        _check.y = 1000f;

        for (int i = 0; i < 4; i++)
        {
            if (i == 0)
            {
                _check.x = p.x - 0.1f;
                _check.z = p.z;
            }
            else if (i == 1)
            {
                _check.x = p.x + 0.1f;
                _check.z = p.z;
            }
            else if (i == 2)
            {
                _check.x = p.x;
                _check.z = p.z - 0.1f;
            }
            else if (i == 3)
            {
                _check.x = p.x;
                _check.z = p.z + 0.1f;
            }

            _ray.origin = _check;
            _ray.direction = Vector3.down;

            if (Physics.Raycast(_ray, out _hit, Mathf.Infinity))
            {
                if (i == 0)
                {
                    dx -= _hit.point.y;
                }
                else if (i == 1)
                {
                    dx += _hit.point.y;
                }
                else if (i == 2)
                {
                    dz -= _hit.point.y;
                }
                else if (i == 3)
                {
                    dz += _hit.point.y;
                }
            }
        }

        dx *= 5;
        dz *= 5;
        return 1;
    }

    /// <summary>
    /// Slope at p from the ground normal on the Onemesh layer, cast down from 500 m above. Each
    /// tilt is 90 degrees minus the angle between the normal and an axis, and dx, dz are minus its
    /// tangent. Flat ground gives 0. A normal leaning 0.1 toward +x gives acos 0.1 = 84.26 degrees,
    /// a tilt of 5.74 and dx = -0.1005. A miss leaves both at 0, and the return is always 1.
    /// </summary>
    int GetGradient_Normal(Vector3 p, out float dx, out float dz)
    {
        dx = 0;
        dz = 0;

        p.y += 500f;

        float angle_x, angle_z;

        if (Physics.Raycast(p, Vector3.down, out _hit, 1000, IVUtil.FindLayerMask("Onemesh")))
        {
            angle_x = Mathf.Acos(Vector3.Dot(_hit.normal, Vector3.right)) * Mathf.Rad2Deg;
            // For a normal with negative y, the angle is negated before the subtraction.
            if (_hit.normal.y < 0)
            {
                angle_x = -angle_x;
            }
            angle_x = 90 - angle_x;

            angle_z = Mathf.Acos(Vector3.Dot(_hit.normal, Vector3.forward)) * Mathf.Rad2Deg;
            if (_hit.normal.y < 0)
            {
                angle_z = -angle_z;
            }
            angle_z = 90 - angle_z;

            dx = -Mathf.Tan(angle_x * Mathf.Deg2Rad);
            dz = -Mathf.Tan(angle_z * Mathf.Deg2Rad);
        }

        return 1;
    }

    /// <summary>
    /// Maps a surface tag string to a mask index. SemiRough shares MT_ROUGH, and any tag not listed
    /// gets 12, the same as Untagged.
    /// </summary>
    int MaskLayerToIndex(string tag)
    {
        int idx;

        if (tag == "Tee")
        {
            idx = (int)MaskType.MT_TEE;
        }
        else if (tag == "Fairway")
        {
            idx = (int)MaskType.MT_FAIRWAY;
        }
        else if (tag == "Green")
        {
            idx = (int)MaskType.MT_GREEN;
        }
        else if (tag == "Rough")
        {
            idx = (int)MaskType.MT_ROUGH;
        }
        else if (tag == "SemiRough")
        {
            idx = (int)MaskType.MT_ROUGH;
        }
        else if (tag == "RoughHeavy")
        {
            idx = (int)MaskType.MT_ROUGH_HEAVY;
        }
        else if (tag == "Apron")
        {
            idx = (int)MaskType.MT_APRON;
        }
        else if (tag == "Bunker")
        {
            idx = (int)MaskType.MT_BUNKER;
        }
        else if (tag == "Road")
        {
            idx = (int)MaskType.MT_ROAD;
        }
        else if (tag == "Tree")
        {
            idx = 8;
        }
        else if (tag == "Leaf")
        {
            idx = 9;
        }
        else if (tag == "Structure")
        {
            idx = 10;
        }
        else if (tag == "HoleCup")
        {
            idx = 11;
        }
        else if (tag == "Untagged")
        {
            idx = 12;
        }
        else if (tag == "Lake")
        {
            idx = 13;
        }
        else
        {
            idx = 12;
        }
        return idx;
    }

    /// <summary>
    /// Finds the surface mask at p. A ray from 10 m above p goes straight down through Onemesh,
    /// Collisionmesh and Hole. If it misses, a sphere cast of ball radius tries again over a wider
    /// footprint. Callers index _smeter_surface with the result.
    /// </summary>
    public int GetFieldMask(Vector3 p)
    {
        Vector3 check;
        check = new Vector3(p.x, p.y + 10f, p.z);
        
        Ray ray = new Ray();
        ray.origin = check;
        ray.direction = Vector3.down;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Collisionmesh") | IVUtil.FindLayerMask("Hole")))
        {

            return IVFieldChecker.GetMaskFromRaycastHit(hit);
        }
        else if(Physics.SphereCast(check, IVUtil.IV_BALL_RADIUS, Vector3.down, out hit, Mathf.Infinity, IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Collisionmesh") | IVUtil.FindLayerMask("Hole")))
        {
            return IVFieldChecker.GetMaskFromRaycastHit(hit);
        }
        else
        {
            // Nothing was found below the ball: 14 is MT_OTHER, the last entry of _smeter_surface.
            return 14;
        }
    }

    /// <summary>
    /// Rolling force: a resistance opposing the horizontal heading plus a slope push, with gravity
    /// on y. With ismesh false the given stimp applies on flat ground; with ismesh true the surface
    /// table and the normal-based slope apply. Flat ground, 2 m/s along +z, stimp 10: cr = 0.07028
    /// * 1.026 = 0.0721, az = -7.0071 * 0.0721 = -0.505 m/s^2, and times 0.047 kg that is -0.0238
    /// N.
    /// </summary>
    Vector3 calc_force_roll
        (
        Vector3 p // 현재좌표
        , Vector3 v // 현재 velocity
        , float w0 // backspin
        , float saxis // saxis
        , float smeter_green
        , float skid_threshold
        , MaskType masktype
        , bool putt_mode = false
        , bool ismesh = false
        )
    {
        float gx = 0f, gz = 0f;
        float smeter;
        if (!ismesh)
        {
            smeter = smeter_green;
            gx = 0f;
            gz = 0f;
        }
        else
        {
            smeter = _smeter_surface[(int)masktype];
            GetGradient_Normal(p, out gx, out gz);
        }

        float speed2 = v.sqrMagnitude;
        // Resistance grows with speed squared: at 2 m/s the factor is 1 + 0.0065 * 4 = 1.026.
        float cr = (0.7028f / smeter) * (1 + 0.0065f * speed2);
        

        // Only a putt above the skid threshold gets the larger coefficient. sim_flight passes
        // putt_mode false, so its roll never skids.
        if (putt_mode && speed2 > skid_threshold)
        {
            cr *= _SKID_ROE;
        }
        // The slopes become angles, and thetav is the heading in the xz plane measured from +z.
        // The resistance is split into x and z by the sine and cosine of that heading.
        var thetax = Mathf.Atan(gx);
        var thetaz = Mathf.Atan(gz);
        var thetav = Mathf.Atan2(v.x, v.z);

        float cosx = Mathf.Cos(thetax);
        float sinx = Mathf.Sin(thetax);
        float cosz = Mathf.Cos(thetaz);
        float sinz = Mathf.Sin(thetaz);
        float agx;


        // The first term is the resistance along the heading, scaled by the slope cosines. The
        // second is the slope push, which is zero on flat ground (gx = gz = 0). These are
        // accelerations, turned into forces by the mass below.
        agx = _ROE_COEFF * cr * cosx * cosz * Mathf.Sin(thetav) + (_ROE_COEFF * sinx);
        float agz = _ROE_COEFF * cr * cosx * cosz * Mathf.Cos(thetav) + (_ROE_COEFF * cosx * sinz);
        float agy = -9.81f;

        Vector3 nf;
        agx *= _gfp.bmass;
        agz *= _gfp.bmass;
        agy *= _gfp.bmass;
        nf.x = agx;
        nf.y = agy;
        nf.z = agz;
        return nf;
    }

    /// <summary>
    /// Wind at a given height from a power-law profile: speed * (height / w_hgt)^P, with P = 0.37 -
    /// 0.0881 ln(speed). For 7 m/s at 5 m with w_hgt 10, P = 0.199 and 0.5^0.199 = 0.871, about 6.1
    /// m/s. The wind is 0 at height 0, and the result is always horizontal.
    /// </summary>
    void wind_speed(float wspd, float wdir, float height, float w_hgt, out Vector3 wind)
    {
        if (wspd == 0)
        {
            wind.x = 0;
            wind.y = 0;
            wind.z = 0;
            return;
        }
        float zero_speed, wspeed;
        float wz0 = w_hgt;
        float z = height;
        float spd = wspd;
        float Pi = 0.37f - 0.0881f * Mathf.Log(spd);

        // P reaches zero near 66.7 m/s (ln = 4.2), and from that speed on no wind is applied.
        if (Pi <= 0)
        {
            wind.x = 0;
            wind.y = 0;
            wind.z = 0;
            return;
        }

        if (wz0 == 0)
        {
            zero_speed = 0;
        }
        else
        {
            zero_speed = spd * Mathf.Pow(z / wz0, Pi);

        }

        wspeed = zero_speed;
        // The direction follows velocity3d: wdir 0 blows along +z and 90 along +x.
        velocity3d(out wind, wspeed, wdir, 0);
    }

    // 방향에 따른 velocity vector 계산
    public void velocity3d(out Vector3 v3d, float spd, float dir, float ang)
    {
        // The same spherical conversion as the angle-based set_Input: dir is measured from +z
        // toward +x, and ang upward from the horizontal.
        float radAng = ang * Mathf.Deg2Rad;
        float radDir = dir * Mathf.Deg2Rad;
        v3d.x = spd * Mathf.Cos(radAng) * Mathf.Sin(radDir);
        v3d.z = spd * Mathf.Cos(radAng) * Mathf.Cos(radDir);
        v3d.y = spd * Mathf.Sin(radAng);
    }

    /// <summary>
    /// Lift coefficient. The size of the spin ratio picks an entry of _cl_tbl in steps of 0.025,
    /// with linear interpolation. A Reynolds-number band then scales it, and the sign of S is
    /// restored at the end, so a negative S gives negative lift.
    /// </summary>
    float calc_cl(float Re, float S)
    {
        int idx1, idx2;
        float aS = Mathf.Abs(S);
        float S_cord;

        // From 1.975 up, the lookup is pinned to entry 79, and in the interpolating branch idx2 is
        // at most 79, so the highest index read is 79.
        if (aS >= 1.975f)
        {
            S_cord = 79f;
            idx1 = 79;
            idx2 = 79;
            aS = 2.0f;
        }
        else if (aS == 0)
        {
            S_cord = 0;
            idx1 = 0;
            idx2 = 0;
        }
        else
        {
            // For S = 0.1118, S_cord is 4.472, and entries 4 and 5 give 0.163 + (0.175 - 0.163) *
            // 0.472 = 0.1687.
            S_cord = aS / 0.025f;
            idx1 = (int)S_cord;
            idx2 = idx1 + 1;
        }
        float Cl1 = _cl_tbl[idx1];
        float Cl2 = _cl_tbl[idx2];
        float Cl = Cl1 + (Cl2 - Cl1)*(S_cord - idx1);

        float Cla;
        float Clb;

        // The band factors fall with the Reynolds number and are blended linearly inside each
        // band. Below 40,000 the factor is 1.45. At 169,020 it is 1.0 - 0.2 * 20 / 29,000, almost
        // exactly 1.0. From 260,000 on it is 0.55.
        if (Re < 40000)
        {
            Clb = Cl * 1.45f;
            Cl = Clb;
        }
        else if (Re < 56400)
        {
            Cla = Cl * 1.45f;
            Clb = Cl * 1.4f;
            Cl = Cla + (Clb - Cla) * (Re - 40000) / 16400;
        }
        else if (Re < 84600)
        {
            Cla = Cl * 1.4f;
            Clb = Cl * 1.3f;
            Cl = Cla + (Clb - Cla) * (Re - 56400) / 28200;
        }
        else if (Re < 113000)
        {
            Cla = Cl * 1.3f;
            Clb = Cl * 1.2f;
            Cl = Cla + (Clb - Cla) * (Re - 84600) / 28400;
        }
        else if (Re < 141000)
        {
            Cla = Cl * 1.2f;
            Clb = Cl * 1.1f;
            Cl = Cla + (Clb - Cla) * (Re - 113000) / 28000;
        }
        else if (Re < 169000)
        {
            Cla = Cl * 1.1f;
            Clb = Cl * 1.0f;
            Cl = Cla + (Clb - Cla) * (Re - 141000) / 28000;
        }
        else if (Re < 198000)
        {
            Cla = Cl * 1.0f;
            Clb = Cl * 0.8f;
            Cl = Cla + (Clb - Cla) * (Re - 169000) / 29000;
        }
        else if (Re < 226000)
        {
            Cla = Cl * 0.8f;
            Clb = Cl * 0.7f;
            Cl = Cla + (Clb - Cla) * (Re - 198000) / 28000;
        }
        else if (Re < 260000)
        {
            Cla = Cl * 0.7f;
            Clb = Cl * 0.7f;
            Cl = Cla + (Clb - Cla) * (Re - 226000) / 34000;
        }
        else
        {
            Cla = Cl * 0.55f;
            Clb = Cl * 0.55f;
            Cl = Cla;
        }

        if (S >= 0) return Cl;
        else return -Cl;
    }

    /// <summary>
    /// Drag coefficient: a base Cd0 from the Reynolds number plus a spin term from _scd_tbl, each
    /// scaled by band factors and blended linearly across the band. For Re 169,020 and S 0.1118:
    /// Cd0 is 0.22 and the spin term 0.0541. The band ends are 0.22 * 0.8 + 0.0541 * 1.1 = 0.2355
    /// and 0.22 * 0.75 + 0.0541 * 0.8 = 0.2083; with a blend of 20 / 29,000 the result is about
    /// 0.2355.
    /// </summary>
    float calc_cd(float Re, float S, float v, float w)
    {
        float Cd0;
        float Cd;

        if (Re < 50000)
        {
            Cd0 = 0.20f;
        }
        else if (Re < 65000)
        {
            Cd0 = 0.20f;
        }
        else if (Re < 100000)
        {
            // A linear ramp from 0.200 at 65,000 to 0.220 at 100,000, so it joins the flat values
            // on either side.
            Cd0 = 5.7143f * Re * 0.0000001f + 0.16286f;
        }
        else
        {
            Cd0 = 0.22f;
        }

        float Csd0;
        float Csd;

        float ss = Mathf.Abs(S);
        if (ss > 2.0f)
        {
            ss = 2.0f;
        }
        float Cds;

        float s_cord;
        int idx1, idx2;
        if (ss >= 1.975f)
        {
            s_cord = 79;
            idx1 = 79;
            idx2 = 79;
        }
        else if (ss == 0f)
        {
            s_cord = 0;
            idx1 = 0;
            idx2 = 0;
        }
        else
        {
            s_cord = ss / 0.025f;
            idx1 = (int)s_cord;
            idx2 = idx1 + 1;
        }

        if (idx1 < 0 || idx2 > 80)
        {
            return 0;
        }

        // The same 0.025-step interpolation as calc_cl: S 0.1118 gives 0.0498 + (0.0589 - 0.0498)
        // * 0.472 = 0.0541.
        float Csd1 = _scd_tbl[idx1];
        float Csd2 = _scd_tbl[idx2];
        Cds = Csd1 + (Csd2 - Csd1)*(s_cord - idx1);


        float Cda;
        float Cdb;
        float cds1, cds2;

        if (Re < 40000)
        {
            Cdb = Cd0 * 1.15f;
            Csd = Cds * 1.4f;
            Cdb += Csd;
        }
        else if (Re < 56400)
        {
            Cda = Cd0 * 1.15f;
            cds1 = Cds * 1.4f;
            Cda += cds1;

            Cdb = Cd0 * 1.15f;
            Csd = Cds * 1.4f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 40000) / 16400;
        }
        else if (Re < 84600)
        {
            Cda = Cd0 * 1.15f;
            cds1 = Cds * 1.4f;
            Cda += cds1;

            Cdb = Cd0 * 1.1f;
            Csd = Cds * 1.3f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 56400) / 28200;
        }
        else if (Re < 113000)
        {
            Cda = Cd0 * 1.10f;
            cds1 = Cds * 1.30f;
            Cda += cds1;

            Cdb = Cd0 * 0.82f;
            Csd = Cds * 1.15f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 84600) / 28400;
        }
        else if (Re < 141000)
        {
            Cda = Cd0 * 0.82f;
            cds1 = Cds * 1.15f;
            Cda += cds1;

            Cdb = Cd0 * 0.82f;
            Csd = Cds * 1.15f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 113000) / 28000;
        }
        else if (Re < 169000)
        {
            Cda = Cd0 * 0.82f;
            cds1 = Cds * 1.15f;
            Cda += cds1;

            Cdb = Cd0 * 0.8f;
            Csd = Cds * 1.1f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 141000) / 28000;
        }
        else if (Re < 198000)
        {
            Cda = Cd0 * 0.8f;
            cds1 = Cds * 1.1f;
            Cda += cds1;

            Cdb = Cd0 * 0.75f;
            Csd = Cds * 0.8f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 169000) / 29000;
        }
        else if (Re < 226000)
        {
            Cda = Cd0 * 0.75f;
            cds1 = Cds * 0.8f;
            Cda += cds1;

            Cdb = Cd0 * 0.8f;
            Csd = Cds * 0.55f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 198000) / 28000;
        }
        else if (Re < 260000)
        {
            Cda = Cd0 * 0.8f;
            cds1 = Cds * 0.55f;
            Cda += cds1;

            Cdb = Cd0 * 0.95f;
            Csd = Cds * 0.25f;
            Cdb += Csd;

            Cdb = Cda + (Cdb - Cda) * (Re - 226000) / 34000;
        }
        else
        {
            Cda = Cd0 * 0.70f;
            cds1 = Cds * 0.40f;
            Cda += cds1;

            Cdb = Cd0 * 0.70f;
            Csd = Cds * 0.4f;
            Cdb += Csd;

            Cdb = Cda;
        }

        return Cdb * 1f;
    }

    /// <summary>
    /// Exponential spin decay over one tick; a zero spin stays zero, and the sign is kept.
    /// </summary>
    float calc_srd(float w0, float v, float srdc, float b_rad, float t)
    {
        return w0 * Mathf.Exp((-srdc * v * t / b_rad));
    }


    /// <summary>
    /// Rotates u about the direction of v by saxis degrees, right-handed, using the Rodrigues
    /// matrix. For v = +z, u = +x and 90 degrees, the result is +y. A zero-length v returns u
    /// unchanged.
    /// </summary>
    Vector3 axis_angle_rot(Vector3 v, Vector3 u, float saxis)
    {
        float lv;
        float l, m, n;
        float[,] R = new float[3, 3];

        lv = Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        if (lv == 0.0) return u;

        l = v.x / lv;
        m = v.y / lv;
        n = v.z / lv;

        float c = Mathf.Cos(saxis * Mathf.Deg2Rad);
        float s = Mathf.Sin(saxis * Mathf.Deg2Rad);
        float C = (1 - c);

        R[0, 0] = l * l * C + c;
        R[0, 1] = l * m * C - n * s;
        R[0, 2] = l * n * C + m * s;

        R[1, 0] = l * m * C + n * s;
        R[1, 1] = m * m * C + c;
        R[1, 2] = m * n * C - l * s;

        R[2, 0] = l * n * C - m * s;
        R[2, 1] = m * n * C + l * s;
        R[2, 2] = n * n * C + c;

        float nx = R[0, 0] * u.x + R[0, 1] * u.y + R[0, 2] * u.z;
        float ny = R[1, 0] * u.x + R[1, 1] * u.y + R[1, 2] * u.z;
        float nz = R[2, 0] * u.x + R[2, 1] * u.y + R[2, 2] * u.z;

        return new Vector3(nx, ny, nz);
    }

    /// <summary>
    /// Hit test for live flight. On a cast hit it raises the landed event (unless simulation),
    /// finds how far into the step the contact is, and stores the incoming state plus the bounce.
    /// Masks 0 to 7 go through calc_bounce_ext; mask 10 returns 0, so the caller treats it as no
    /// hit; other masks reflect at a quarter of the speed with half the spin. dp carries the bounce
    /// on for the rest of the step.
    /// </summary>
    int check_collision(Vector3 p, Vector3 v, float w, float dt, bool simulation = false)
    {
        // check between ball and field (flight mode)
        if (check_ray(p, v, dt, out _hit) == 1)
        {
            if (!simulation)
            {
                IVUtil._ballLandedOnTargetEvent.Invoke(_rb.gameObject, _hit);
            }
            int mask;
            Vector3 diff = _hit.point - p;
            // Fraction of the step reached at contact, capped at 1. A hit 0.5 m away at 30 m/s
            // with dt 0.02 gives 0.5 / (0.6 + 0.02135) = 0.805, leaving 0.195 of the step for the
            // rebound.
            float tt = Mathf.Abs(diff.magnitude / (v.magnitude * dt + _gfp.b_rad));

            if (tt > 1)
            {
                tt = 1;
            }
            // 운동량을 공이 지면과 부딪힌시점까지의 시간 정보로 출력
            _col.ip.x = p.x + v.x * dt * tt;
            _col.ip.y = p.y + v.y * dt * tt;
            _col.ip.z = p.z + v.z * dt * tt;
            _col.iv.x = v.x;
            _col.iv.y = v.y;
            _col.iv.z = v.z;
            _col.iw = w; // backspin speed
            _col.cp.x = _hit.point.x;
            _col.cp.y = _hit.point.y;
            _col.cp.z = _hit.point.z;

            mask = IVFieldChecker.GetMaskFromRaycastHit(_hit);

            if (mask >= 0 && mask <= 7)
            {
                // 충돌이 일어나면 calc_bounce_ext에서 반사위치, 비율 수치, 회전 수치가 정의됨
                calc_bounce_ext(_col.iv, _col.iw, _saxis, _hit.normal, mask, ref _col.bv, ref _col.bw, ref _col.ba);
                _bound_cnt++;
            }
            else if (mask == 10)
            {
                // STRUCTURE : 오브젝트와 충돌일어날 시 운동 멈춤
                return 0;
            }
            else
            {
                // Only calc_bounce_ext writes _col.ba. This branch leaves the previous axis in
                // place, and calc_Force copies it into _saxis.
                Vector3 dir = _col.iv;
                dir = dir.normalized;
                var normal = _hit.normal;
                
                var reflect = Vector3.Reflect(dir, normal);
                
                _col.bv = reflect.normalized * (_col.iv.magnitude * 0.25f);
                
                _col.bw = _col.iw / 2f;
            }

            // The rebound point: the contact point plus the bounce velocity over the time left in
            // the step.
            _col.dp.x = _col.ip.x + _col.bv.x * dt * (1f - tt);
            _col.dp.y = _col.ip.y + _col.bv.y * dt * (1f - tt);
            _col.dp.z = _col.ip.z + _col.bv.z * dt * (1f - tt);
            _col.dv.x = _col.bv.x;
            _col.dv.y = _col.bv.y;
            _col.dv.z = _col.bv.z;

            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Putting variant: a ground mask goes through the full bounce; any other mask reflects at 15 %
    /// speed with half the spin.
    /// </summary>
    int check_collision_putting(Vector3 p, Vector3 v, float w, float dt, bool simulation = false)
    {
        // Same flow as check_collision, but through check_ray_putting. There is no special case
        // for mask 10, so any mask outside 0 to 7 takes the weak reflection.
        if(check_ray_putting(p,v,dt,out RaycastHit hitted) == 1)
        {
            if (!simulation)
            {
                IVUtil._ballLandedOnTargetEvent.Invoke(_rb.gameObject, hitted);
            }
            int mask;
            Vector3 diff = hitted.point - p;
            float tt = Mathf.Abs(diff.magnitude / (v.magnitude * dt + _gfp.b_rad));

            if (tt > 1)
            {
                tt = 1;
            }
            // 운동량을 공이 지면과 부딪힌시점까지의 시간 정보로 출력
            _col.ip.x = p.x + v.x * dt * tt;
            _col.ip.y = p.y + v.y * dt * tt;
            _col.ip.z = p.z + v.z * dt * tt;
            _col.iv.x = v.x;
            _col.iv.y = v.y;
            _col.iv.z = v.z;
            _col.iw = w; // backspin speed
            _col.cp.x = hitted.point.x;
            _col.cp.y = hitted.point.y;
            _col.cp.z = hitted.point.z;

            mask = IVFieldChecker.GetMaskFromRaycastHit(hitted);

            if (mask >= 0 && mask <= 7)
            {
                // 충돌이 일어나면 calc_bounce_ext에서 반사위치, 비율 수치, 회전 수치가 정의됨
                calc_bounce_ext(_col.iv, _col.iw, _saxis, hitted.normal, mask, ref _col.bv, ref _col.bw, ref _col.ba);
                _bound_cnt++;
            }
            else
            {
                var dir = _col.iv;
                dir = dir.normalized;
                var normal = hitted.normal;

                var reflect = Vector3.Reflect(dir, normal);
                _col.bv = reflect.normalized * (_col.iv.magnitude * 0.15f);

                _col.bw = _col.iw * 0.5f;
            }

            _col.dp.x = _col.ip.x + _col.bv.x * dt * (1f - tt);
            _col.dp.y = _col.ip.y + _col.bv.y * dt * (1f - tt);
            _col.dp.z = _col.ip.z + _col.bv.z * dt * (1f - tt);
            _col.dv.x = _col.bv.x;
            _col.dv.y = _col.bv.y;
            _col.dv.z = _col.bv.z;

            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Contact test for flight: a sphere of radius r + 0.005 (0.02635 m) is swept along the
    /// velocity for one step plus a radius. On a hit, RepairHitSurfaceNormal replaces the hit data.
    /// Otherwise a downward ray of 0.02635 m from the centre still reports contact when the ball
    /// sits on the ground; that path does not set _line_flg.
    /// </summary>
    int check_ray(Vector3 p, Vector3 v, float dt, out RaycastHit hit)
    {
        _ray.origin = p;
        _ray.direction = v.normalized;
        float mag = (v * dt).magnitude + _gfp.b_rad;
        float rad = _gfp.b_rad + 0.005f;
        
        if (Physics.SphereCast(_ray, rad, out hit, mag, _layerMask))
        {
            
            RepairHitSurfaceNormal(_ray, hit.point, ref hit);

            if (_bound_cnt == 1)
            {
                _line_flg = true;
            }

            return 1;
        }
        
        _ray.direction = Vector3.down;

        if (Physics.Raycast(_ray, out hit, _gfp.b_rad + 0.005f, _layerMask))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Contact test for putting: a narrower sphere of r - 0.005 = 0.01635 m, swept exactly one
    /// step, only against Collisionmesh, and with no downward fallback ray.
    /// </summary>
    int check_ray_putting(Vector3 p, Vector3 v, float dt, out RaycastHit hit, bool simulation = false)
    {
        _ray.origin = p;
        _ray.direction = v.normalized;
        float mag = (v * dt).magnitude; ;
        float rad = _gfp.b_rad - 0.005f;
        if (Physics.SphereCast(_ray, rad, out hit, mag, _puttingLayerMask))
        {
            RepairHitSurfaceNormal(_ray, hit.point, ref hit);

            if (_bound_cnt == 1)
            {
                _line_flg = true;
            }

            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Bounce model. The velocity is rotated into a frame where the surface normal points up, then
    /// split into a tangential U1 and a normal V1 after tilting by delta_theta. A friction test
    /// picks sliding or gripping contact. The outgoing velocity is tilted back and rotated back to
    /// world axes, and a bunker then cuts speed and spin. neww and newaxis receive the new spin and
    /// axis.
    /// </summary>
    void calc_bounce_ext
        (
              Vector3 v
            , float w
            , float waxis
            , Vector3 np
            , int mask

            , ref Vector3 newv
            , ref float neww
            , ref float newaxis
        )
    {
        // R rotates the normal onto +y; on flat ground it is the identity, and the frame change
        // does nothing.
        calc_rodrigues_rotation(np, ref _R);
        // np와 Vector3.up의 품선각 

        Vector3 _v;
        _v.x = _R[0] * v.x + _R[1] * v.y + _R[2] * v.z;
        _v.y = _R[3] * v.x + _R[4] * v.y + _R[5] * v.z;
        _v.z = _R[6] * v.x + _R[7] * v.y + _R[8] * v.z;

        v.x = _v.x;
        v.y = _v.y;
        v.z = _v.z;
        // spin 각 방향별 precision 해주는 부분
        if (waxis < -80)
        {
            // Clamping to +/-80 degrees keeps the cosine above 0.17, so x_spin stays nonzero for
            // any nonzero spin; tempa below divides by it.
            waxis = -80;
        }
        else if (waxis > 80)
        {
            waxis = 80;
        }

        // 공의 spin rate를 방향별로 분리함
        float x_spin = w * Mathf.Cos(waxis * Mathf.Deg2Rad); // x축 (수평)
        float y_spin = w * Mathf.Sin(waxis * Mathf.Deg2Rad); // y축 (lateral)

        // This speed is taken after the rotation into the surface frame, so on a slope it is
        // measured against the local ground.
        float speed = Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        float xz_speed = Mathf.Sqrt(v.x * v.x + v.z * v.z);

        // Both guards keep the atan and the direction ratios below from dividing by zero.
        if (xz_speed == 0) xz_speed = 0.0001f;
        float y_speed = v.y;

        if (y_speed == 0f) y_speed = 0.0001f;

        // theta is the incoming angle from the vertical. On flat ground with xz speed 16 and vy
        // -12: theta = atan(16/12) = 53.13 degrees, and delta_theta = 15.4 * (20 * 0.6) / 13.3 *
        // (53.13 / 44.4) = 16.63 degrees.
        float theta = Mathf.Atan(Mathf.Abs(xz_speed / y_speed)) * Mathf.Rad2Deg;

        float delta_theta = 15.4f * (speed * Mathf.Cos(theta * Mathf.Deg2Rad)) / 13.3f * (theta / 44.4f);

        // The velocity tilted by delta_theta into tangential and normal parts: U1 = 16 cos 16.63 -
        // 12 sin 16.63 = 11.90, and V1 = 16 sin 16.63 + 12 cos 16.63 = 16.08.
        float U1 = xz_speed * Mathf.Cos(delta_theta * Mathf.Deg2Rad) - Mathf.Abs(y_speed) * Mathf.Sin(delta_theta * Mathf.Deg2Rad);
        float V1 = xz_speed * Mathf.Sin(delta_theta * Mathf.Deg2Rad) + Mathf.Abs(y_speed) * Mathf.Cos(delta_theta * Mathf.Deg2Rad);

        V1 = Mathf.Abs(V1);

        float mu_k;

        // The rebound coefficient falls with impact speed up to 20 m/s, then stays at 0.1212. For
        // V1 16.08 it is 0.51 - 0.603 + 0.233 = 0.140. On fairway (mu_s 0.45) the factor 0.65
        // below makes it 0.0913, so the normal rebound is 0.0913 * 16.08 = 1.47 m/s before tilting
        // back.
        if (V1 <= 20f)
        {
            mu_k = 0.51f - 0.0375f * V1 + 0.000903f * V1 * V1;
        }
        else
        {
            mu_k = 0.1212f;
        }

        float mu_s = _mu_surface[mask];
        mu_k *= (1f - mu_s + 0.1f);
        
        // Sliding test: if the friction mu_s is below tempf, the ball slides through the whole
        // impact; otherwise it grips and leaves rolling. With 300 rad/s of spin, tempf = 2 *
        // (11.90 + 6.405) / (7 * 1.0913 * 16.08) = 0.298, below 0.45, so it grips.
        float tempf = 2f * (U1 + _gfp.b_rad * x_spin) / (7f * (1f + mu_k) * V1);
        float final_x, final_y, final_a;
        float Vx, Vy, Vs;

        if (mu_s < tempf)
        {
            final_x = U1 - mu_s * V1 * (1 + mu_k);
            final_y = mu_k * V1;
            final_a = x_spin - 5.0f * mu_s * V1 * (1 + mu_k) / (2.0f * _gfp.b_rad);
        }
        else
        {
            // The gripping case: tangential speed 5/7 * 11.90 - 2/7 * 0.02135 * 300 = 8.50 - 1.83
            // = 6.67 m/s, and spin -6.67 / 0.02135 = -312 rad/s.
            final_x = 5.0f * U1 / 7.0f - 2.0f * _gfp.b_rad * x_spin / 7.0f;
            final_y = mu_k * V1;
            final_a = -final_x / _gfp.b_rad;
        }

        // Keeps 85 % of the tangential speed when it still points the way it came in, so 6.67
        // becomes 5.67.
        if (final_x * U1 > 0f)
            final_x *= 0.85f;

        // Tilts back by delta_theta. The horizontal part is then spread over x and z in the same
        // proportions as the incoming heading.
        float temph = final_x * Mathf.Cos(delta_theta * Mathf.Deg2Rad) - final_y  * Mathf.Sin(delta_theta * Mathf.Deg2Rad);
        Vy = final_x * Mathf.Sin(delta_theta * Mathf.Deg2Rad) + final_y * Mathf.Cos(delta_theta * Mathf.Deg2Rad);

        Vx = temph * (v.x) / xz_speed;
        Vs = temph * (v.z) / xz_speed;
        float tempa = 0f;
        float lat_x = tempa * (v.z) / xz_speed;
        float lat_z = tempa * (-v.x) / xz_speed;

        // The side spin scales by how much the main spin changed in size.
        tempa = y_spin * Mathf.Abs(final_a / x_spin);

        newv.x = Vx + lat_x;
        newv.z = Vs + lat_z;
        newv.y = Vy;

        // neww takes final_a's sign, with the size of both spin parts combined. newaxis is the
        // angle between them, or 0 when final_a is 0.
        if (final_a < 0)
        {
            neww = -Mathf.Sqrt(final_a * final_a + tempa * tempa);
        }
        else
        {
            neww = Mathf.Sqrt(final_a * final_a + tempa * tempa);
        }

        if (final_a == 0)
        {
            newaxis = 0.0f;
        }
        else
        {
            newaxis = Mathf.Atan(tempa / final_a) * Mathf.Rad2Deg;
        }

        float Cia;
        float Cib;

        // Multiplying by the transpose undoes R, since a rotation's transpose is its inverse. This
        // brings the velocity back to world axes.
        Cia = _R[0] * newv.x + _R[3] * newv.y + _R[6] * newv.z;
        Cib = _R[1] * newv.x + _R[4] * newv.y + _R[7] * newv.z;
        _v.z = _R[2] * newv.x + _R[5] * newv.y + _R[8] * newv.z;

        _v.x = Cia;
        _v.y = Cib;

        newv.x = _v.x;
        newv.y = _v.y;
        newv.z = _v.z;

        // A bunker keeps 40 % of the rebound speed and 4 % of the spin.
        if(mask == (int)MaskType.MT_BUNKER)
        {
            newv.x *= 0.4f;
            newv.y *= 0.4f;
            newv.z *= 0.4f;
            neww *= 0.04f;
        }
    }

    // 회전행렬 계산 (np <-> vector3.up)
    public void calc_rodrigues_rotation(Vector3 n, ref float[] r)
    {
        // Builds the rotation that takes n onto +y. The axis is n crossed with up, normalised; the
        // angle is the arccos of n.y / |n|; the result is written row-major into r. A zero or
        // already vertical n gives the identity.
        float l;
        Vector3 a, b, c, d;

        l = Mathf.Sqrt(n.x * n.x + n.y * n.y + n.z * n.z);
        if (l == 0)
        {
            r[0] = 1.0f;
            r[1] = 0f;
            r[2] = 0f;
            r[3] = 0f;
            r[4] = 1.0f;
            r[5] = 0f;
            r[6] = 0f;
            r[7] = 0f;
            r[8] = 1.0f;
            return;
        }

        a.x = n.x / l;
        a.y = n.y / l;
        a.z = n.z / l;

        b.x = 0f;
        b.y = 1.0f;
        b.z = 0f;

        float theta = Mathf.Acos(a.x * b.x + a.y * b.y + a.z * b.z);

        if(Mathf.Abs(theta) < 0.00001)
        {
            r[0] = 1.0f;
            r[1] = 0f;
            r[2] = 0f;
            r[3] = 0f;
            r[4] = 1.0f;
            r[5] = 0f;
            r[6] = 0f;
            r[7] = 0f;
            r[8] = 1.0f;
            return ;
        }

        c.x = a.y * b.z - a.z * b.y;
        c.y = a.z * b.x - a.x * b.z;
        c.z = a.x * b.y - a.y * b.x;

        d.x = c.x / Mathf.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z);
        d.y = c.y / Mathf.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z);
        d.z = c.z / Mathf.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z);

        float cos, sin, vers;
        float vx, vy, vz;

        cos = Mathf.Cos(theta);
        sin = Mathf.Sin(theta);
        vers = 1f - cos;
        vx = d.x;
        vy = d.y;
        vz = d.z;

        r[0] = cos + vx * vx * vers;
        r[1] = vx * vy * vers - vz * sin;
        r[2] = vx * vz * vers + vy * sin;

        r[3] = vx * vy * vers + vz * sin;
        r[4] = cos + vy * vy * vers;
        r[5] = vy * vz * vers - vx * sin;

        r[6] = vz * vx * vers - vy * sin;
        r[7] = vz * vy * vers + vx * sin;
        r[8] = cos + vz * vz * vers;
    }

    /// <summary>
    /// Predicts a full shot without touching the live ball. Speed and spin are scaled by ball type,
    /// and the launch vector comes from calc_dir. Each of up to 1000 steps repeats calc_Force's
    /// phase logic on _simRb: flight or roll force, the starting velocity once per segment, a hit
    /// test through sim_check_collision, the force, a record, then integration. The run ends early
    /// after more than 15 slow steps or more than 5 direction flips.
    /// </summary>
    public void sim_flight(Vector3 bpos, Vector3 tpos, float dt, float speed, float angle, float dir, float srate, float saxis, float wspd, float wdir, float deg, float smeter, bool ismesh)
    {
        int balltype = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.BallType);
        // For balltype 0 both factors are 1, and the inputs pass through unchanged.
        get_speed_spin_by_balltype_simple(balltype, speed, angle, srate, out float f1, out float f2);
        speed *= f1;
        srate *= f2;

        int i;
        bool flg;
        Vector3 nf;
        Vector3 af;
        Vector3 curpos = Vector3.zero;
        float w = 0f, nw = 0;
        int flg_call = 0;
        int mask = 0;

        // Local ball constants: sim_rb_Update divides forces by 0.04593 kg, while the force code
        // builds them with _gfp.bmass (0.047).
        float ballize = 0.02135f;
        float ballweight = 0.04593f;
        int stopped_cnt = 0;
        bool _save_carry = false;
        int field_mask = 0;
        Vector3 new_dir = Vector3.zero;
        Vector3 old_dir = Vector3.zero;
        int move_cnt = 0;

        // init
        _sim_apex_index = 0;
        _sim_carry_index = 0;
        _sim_stop_index = 0;
        _sim_time = 0f;
        _sim_apex = Vector3.zero;
        _sim_carry = Vector3.zero;
        _sim_total = Vector3.zero;


        // Returns with the outputs already zeroed. GetSimDistance then measures from _sim_pos[0]
        // to itself and gives 0.
        if (speed <= 0)
        {
            return;
        }

        sim_rb_reset();

        _simRb.position = bpos;
        Vector3 _dir_v3 = calc_dir(bpos, tpos, dir, angle, speed, deg);
        flg = true; // loop break flag

        stopped_cnt = 0; //멈췄는지 확인용

        // Here mask is a flight (0) or roll (1) flag, not a surface, and flg_call plays the part
        // of _shot_flight_cnt.
        for (i = 0; i < 1000; i++)
        {
            if (flg)
            {
                if (i == 0) // flight 중
                {
                    nf = _dir_v3;
                    
                    w = 2f * Mathf.PI * srate / 60f;

                    flg_call = 1;
                    mask = 0;
                }
                else if (flg_call == 0) // collision 일어난 시점 이후
                {
                    // Restarts from the stored bounce. The body moves to the rebound point with
                    // its velocity cleared, so the mode-2 add below sets it to exactly dv.
                    nf = _simCol.dv;
                    w = _simCol.bw;
                    saxis = _simCol.ba;

                    _simRb.velocity = Vector3.zero;
                    _simRb.position = _simCol.dp;
                    
                    flg_call = 1;
                    mask = 0;
                    
                    // The same shallow-rebound switch to rolling as in calc_Force. Here a rebound
                    // with no horizontal part gets a zero velocity instead of being divided by
                    // zero.
                    if (_simCol.dv.y < 0.7 && _simCol.dv.y > 0)
                    {
                        var spd = nf.magnitude;
                        var xz = Mathf.Sqrt(nf.x * nf.x + nf.z * nf.z);

                        // 나누기 0 방지
                        if(xz == 0)
                        {
                            nf.x = 0f;
                            nf.y = 0f;
                            nf.z = 0f;
                        }
                        else
                        {
                            nf.x = spd * nf.x / xz;
                            nf.z = spd * nf.z / xz;
                            nf.y = 0f;
                        }
                        mask = 1;
                    }
                }
                else
                {
                    nf = _simRb.velocity;
                    flg_call++;
                }

                if (Mathf.Abs(w) < 0.001f)
                {
                    w = 0.001f;
                }

                // With a mesh, the surface under the ball sets the roll divisor each step; without
                // one, the ball is always on fairway (divisor 3).
                if (ismesh)
                {
                    field_mask = GetFieldMask(_simRb.position);
                    smeter = _smeter_surface[field_mask];
                }
                else
                {
                    field_mask = (int)MaskType.MT_FAIRWAY;
                    smeter = _smeter_surface[field_mask];
                }

                if (mask == 0) // flight 중이라면
                {
                    af = calc_force_flight
                    (
                        dt
                        , nf
                        , curpos.y
                        , w
                        , saxis
                        , out nw
                    );
                }
                else
                {
                    // A skid threshold of 0 and putt_mode false mean no skid factor applies in a
                    // full-shot roll.
                    af = calc_force_roll
                    (
                        _simRb.position // 현재좌표
                        , nf // 현재 velocity
                        , w // backspin
                        , saxis // saxis
                        , smeter // 그린스피드
                        , 0f // skid와 roll이 나눠지는 경계점
                        , (MaskType)field_mask // 필드 mask
                        , false
                        , ismesh
                    );

                    // Rolling spin is speed / radius, as in calc_Force.
                    nw = (nf.magnitude) / ballize;
                }
                w = nw;
                Vector3 ff = af / ballweight; // check friction direction

                // The starting velocity is added straight to the velocity, once per segment.
                if (flg_call == 1)
                {
                    sim_rb_AddForce(nf, 2);
                }

                
                curpos = _simRb.position;
                // The ground distance is used only with a mesh. On flat ground curpos.y stays the
                // body's height, which becomes the wind height on the next step.
                if (ismesh)
                {
                    curpos.y = IVFieldChecker.GetDistanceToField(curpos);

                    if (curpos.y < 0f)
                    {
                        curpos.y = 0f;
                    }
                    else if (curpos.y > 100f)
                    {
                        curpos.y = 100f;
                    }
                }

                // 땅과 공사이의 충돌 체크
                if (flg_call > 1 && mask == 0)
                {
                    // Only the first hit records carry; later bounces leave _sim_carry as it is.
                    if (sim_check_collision
                        (
                        _simRb.position,
                        _simRb.velocity,
                        nw,
                        saxis,
                        dt,
                        ismesh
                        ) == 1)
                    {
                        flg_call = 0;

                        if (!_save_carry)
                        {
                            _sim_carry_index = i;
                            _sim_carry = _simRb.position;
                            _save_carry = true;
                        }

                    }
                }

                if (flg_call > 1)
                {
                    sim_rb_AddForce(af);
                }

                // 공의 힘에 따라 궤적을 저장해둠
                _sim_pos[i] = _simRb.position;
                // _sim_apex starts at zero, so a trajectory that never rises above y = 0 leaves
                // the apex index at 0.
                if (_simRb.position.y > _sim_apex.y)
                {
                    _sim_apex_index = i;
                    _sim_apex = _simRb.position;
                }

                // 0.04 is a squared speed, so the test means below 0.2 m/s. stopped_cnt is never
                // reset, so it counts slow steps in total, not in a row.
                if (_simRb.velocity.sqrMagnitude < 0.04f)
                {
                    stopped_cnt++;

                    if (stopped_cnt > 15)
                    {
                        break;
                    }
                }


                // The angle between this step's velocity and the last one. A turn of more than 150
                // degrees counts as a flip, and the sixth flip ends the run.
                new_dir = _simRb.velocity;

                var dots = new_dir.magnitude * old_dir.magnitude;
                float ang = 0f;
                if (dots == 0) ang = 0f;
                else
                {
                    ang = Mathf.Acos(Vector3.Dot(new_dir, old_dir) / dots) * Mathf.Rad2Deg; // degree단위
                }

                ang = Mathf.Abs(ang);

                if (ang > 150)
                {
                    move_cnt++;
                }

                if (move_cnt > 5)
                {
                    break;
                }

                old_dir = new_dir;

                // Integrates with _gfp.ttick, while the hit test and _sim_time use dt; the two
                // agree only when dt equals _gfp.ttick.
                sim_rb_Update(mask == 1 ? true : false, ismesh);
            }
            else
            {
                break;
            }
        }

        // i is the step where the loop broke, or 1000 if it ran out. For example, 250 steps with
        // dt 0.02 gives _sim_time = 5 s.
        _sim_stop_index = i;
        _sim_total = _simRb.position;
        _sim_time = i * dt;
    }

    /// <summary>
    /// Predicts a putt. It works like sim_flight but with a flat launch (angle 0), up to 1500
    /// steps, and a start in roll mode with the AdjustSpeed boost and the skid threshold. It ends
    /// after more than 5 slow steps, and it records neither carry nor apex.
    /// </summary>
    public void sim_putt(Vector3 bpos, Vector3 tpos, float dt, float speed, float angle, float dir, float srate, float saxis, float wspd, float wdir, float deg, float smeter, bool ismesh)
    {
        int balltype = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.BallType);
        get_speed_spin_by_balltype_simple(balltype, speed, angle, srate, out float f1, out float f2);
        speed *= f1;
        srate *= f2;

        int i;
        bool flg;
        Vector3 nf;
        Vector3 af;
        Vector3 curpos = Vector3.zero;
        float w = 0f, nw = 0;
        int flg_call = 0;
        int m = 0;


        float ballize = 0.02135f;
        float ballweight = 0.04593f;
        int stopped = 0;
        int old_mask = 0;
        Vector3 new_dir = Vector3.zero;
        Vector3 old_dir = Vector3.zero;
        int move_cnt = 0;


        float start_speed = 0;
        float input_speed = 0;
        float skid_threshold = 0;

        // init
        _sim_apex_index = 0;
        _sim_carry_index = 0;
        _sim_stop_index = 0;
        _sim_time = 0f;
        _sim_apex = Vector3.zero;
        _sim_carry = Vector3.zero;
        _sim_total = Vector3.zero;


        if (speed <= 0)
        {
            return;
        }

        // A stimp of zero means it is taken from the surface table at the body's position instead.
        if (smeter == 0)
        {
            old_mask = GetFieldMask(_simRb.position);
            smeter = _smeter_surface[old_mask];
        }

        sim_rb_reset();
        _simRb.position = bpos;

        flg = true;
        stopped = 0;

        bpos.y = 0;
        tpos.y = 0;
        
        Vector3 _dir_v3 = calc_dir(bpos, tpos, dir, 0, speed, deg);
        for (i = 0; i < 1500; i++)
        {
            if (flg)
            {
                if (i == 0)
                {
                    nf = _dir_v3;
                    w = 2f * Mathf.PI * srate / 60f;

                    flg_call = 1;

                    // m = 1 puts the first step straight into roll mode.
                    m = 1;
                    if (ismesh)
                    {
                        var idx = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed);
                        _smeter_surface[2] = _smeter_surface_green[idx];
                        old_mask = GetFieldMask(_simRb.position);
                        smeter = _smeter_surface[old_mask];
                    }



                    // For speed 2 the boosted speed is 2.1724, so the launch vector is scaled by
                    // 1.0862 and the skid threshold is 2.871.
                    start_speed = speed;
                    input_speed = AdjustSpeed(speed);
                    skid_threshold = input_speed * input_speed * (1 - _SKID_DROP) * (1 - _SKID_DROP);


                    nf *= input_speed / start_speed;
                }
                else if (flg_call == 0)
                {
                    nf = _simCol.dv;
                    w = _simCol.bw;
                    saxis = _simCol.ba;

                    _simRb.velocity = Vector3.zero;
                    _simRb.position = _simCol.dp;

                    flg_call = 1;
                    m = 0;

                    // The same switch to rolling after a bounce as in sim_flight; m was set back
                    // to flight just above.
                    if (_simCol.dv.y < 0.7 && _simCol.dv.y > 0)
                    {
                        var spd = nf.magnitude;
                        var xz = Mathf.Sqrt(nf.x * nf.x + nf.z * nf.z);

                        if(xz == 0)
                        {
                            nf.x = 0f;
                            nf.y = 0f;
                            nf.z = 0f;
                        }
                        else
                        {
                            nf.x = spd * nf.x / xz;
                            nf.z = spd * nf.z / xz;
                            nf.y = 0f;
                        }
                        m = 1;
                    }
                }
                else
                {
                    nf = _simRb.velocity;
                    flg_call++;
                }

                if (Mathf.Abs(w) < 0.001f)
                {
                    w = 0.001f;
                }


                if (ismesh)
                {
                    old_mask = GetFieldMask(_simRb.position);
                    smeter = _smeter_surface[old_mask];
                }

                if (m == 0)
                {
                    af = calc_force_flight
                    (
                        dt
                        , nf
                        , curpos.y
                        , w
                        , saxis
                        , out nw
                    );
                }
                else
                {


                    // Putting roll: putt_mode is true, so the skid factor applies above the
                    // threshold.
                    af = calc_force_roll
                        (
                        _simRb.position // 현재좌표
                        , nf // 현재 velocity
                        , w // backspin
                        , saxis // saxis
                        , smeter // 그린스피드
                        , skid_threshold // skid와 roll이 나눠지는 경계점
                        , (MaskType)old_mask // 필드 mask
                        , true
                        , ismesh
                         );

                    // Rolling spin is speed / radius.
                    nw = (nf.magnitude) / ballize;

                }

                w = nw;
                Vector3 ff = af / ballweight; // check friction direction

                if (flg_call == 1)
                {
                    sim_rb_AddForce(nf, 2);
                }

                curpos = _simRb.position;
                if (ismesh)
                {
                    curpos.y = IVFieldChecker.GetDistanceToField(curpos);

                    if (curpos.y < 0f)
                    {
                        curpos.y = 0f;
                    }
                    else if (curpos.y > 100f)
                    {
                        curpos.y = 100f;
                    }
                }

                if (flg_call > 1 && m == 0)
                {
                    // ismesh is passed as true whatever the caller chose, so this hit test always
                    // uses the physics casts and the mask from the hit.
                    if (sim_check_collision
                        (
                        _simRb.position,
                        _simRb.velocity,
                        nw,
                        saxis,
                        dt,
                        true
                        ) == 1)
                    {
                        flg_call = 0;
                    }
                }

                if (flg_call > 1)
                {
                    // 마찰력 추가하려면 AddForce로 넣어줘야함
                    sim_rb_AddForce(af);
                }

                _sim_pos[i] = _simRb.position;

                // The same 0.2 m/s test, ending the run after 6 slow steps in total.
                if (_simRb.velocity.sqrMagnitude < 0.04f)
                {
                    stopped++;
                    if (stopped > 5)
                    {
                        break;
                    }
                }


                

                new_dir = _simRb.velocity;


                var dots = new_dir.magnitude * old_dir.magnitude;
                float ang = 0f;
                if (dots == 0) ang = 0f;
                else
                {
                    ang = Mathf.Acos(Vector3.Dot(new_dir, old_dir) / dots) * Mathf.Rad2Deg; // degree단위
                }
                ang = Mathf.Abs(ang);

                if (ang > 150)
                {
                    move_cnt++;
                }

                if (move_cnt > 5)
                {
                    break;
                }
                old_dir = new_dir;

                sim_rb_Update(m == 1 ? true : false, ismesh);
            }
            else
            {
                break;
            }
        }
        _sim_stop_index = i;
        _sim_total = _simRb.position;
        _sim_time = (i) * dt;
    }

    /// <summary>
    /// Hit test for predictions: the same flow as check_collision, but it writes _simCol, takes the
    /// spin axis as an argument and raises no event. Without a mesh, the hit is on flat ground and
    /// always treated as fairway (mask 1).
    /// </summary>
    int sim_check_collision(Vector3 p, Vector3 v, float w, float saxis, float dt, bool ismesh)
    {
        if (sim_check_ray(p, v, dt, ref _hit, ismesh) == 1)
        {
            int mask;
            Vector3 diff = _hit.point - p;
            // The same contact fraction as in check_collision, capped at 1.
            float tt = Mathf.Abs(diff.magnitude / (v.magnitude * dt + _gfp.b_rad));
            if (tt > 1)
            {
                tt = 1;
            }

            // check_collision함수와 코드가 다른 이유는, 지금은 계산값을 sim Collision 인스턴스에 저장하기만 하므로 동일하게 처리해줄게 필요가 없음

            _simCol.ip.x = p.x + v.x * dt * tt;
            _simCol.ip.y = p.y + v.y * dt * tt;
            _simCol.ip.z = p.z + v.z * dt * tt;
            _simCol.iv.x = v.x;
            _simCol.iv.y = v.y;
            _simCol.iv.z = v.z;
            _simCol.iw = w;
            _simCol.cp.x = _hit.point.x;
            _simCol.cp.y = _hit.point.y;
            _simCol.cp.z = _hit.point.z;

            if (!ismesh)
            {
                mask = 1;
            }
            else
            {
                mask = IVFieldChecker.GetMaskFromRaycastHit(_hit);
            }

            if (mask >= 0 && mask <= 7)
            {
                calc_bounce_ext(_simCol.iv, _simCol.iw, saxis, _hit.normal, mask, ref _simCol.bv, ref _simCol.bw, ref _simCol.ba);
                _bound_cnt++;
            }
            else if (mask == 10) // STRUCTURE : 오브젝트와 충돌일어날 시 운동 멈춤
            {
                return 0;
            }
            else
            {
                Vector3 dir = _simCol.iv;

                dir = dir.normalized;
                var normal = _hit.normal;

                var reflect = Vector3.Reflect(dir, normal);

                _simCol.bv = reflect.normalized * (_simCol.iv.magnitude * 0.25f);

                _simCol.bw = _simCol.iw / 2f;
            }

            // The rebound point over the rest of the step, as in check_collision.
            _simCol.dp.x = _simCol.ip.x + _simCol.bv.x * dt * (1f - tt);
            _simCol.dp.y = _simCol.ip.y + _simCol.bv.y * dt * (1f - tt);
            _simCol.dp.z = _simCol.ip.z + _simCol.bv.z * dt * (1f - tt);

            _simCol.dv.x = _simCol.bv.x;
            _simCol.dv.y = _simCol.bv.y;
            _simCol.dv.z = _simCol.bv.z;



            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Contact test for predictions. Without a mesh, the ground is the plane y = 0: contact occurs
    /// when the next position is within r + 0.01 (0.03135 m) of it, at the fraction of the step
    /// where y reaches 0. With a mesh, it sweeps a sphere of r - 0.005 for one step and falls back
    /// to a downward ray of r + 0.01.
    /// </summary>
    int sim_check_ray(Vector3 p, Vector3 v, float dt, ref RaycastHit hit, bool ismesh)
    {
        _ray.origin = p;
        _ray.direction = v.normalized;
        float mag = (v * dt).magnitude;
        float rad = _gfp.b_rad - 0.005f;

        if (!ismesh)
        {
            float d = 0f;
            Vector3 cp;
            Vector3 np=Vector3.zero;

            // 볼의 위치 이동이 지면보다 낮으면 체크를 하는 부분
            Vector3 curpos, nextpos;
            nextpos.x = p.x + v.x * dt;
            nextpos.y = p.y + v.y * dt;
            nextpos.z = p.z + v.z * dt;

            np.x = 0;
            np.y = 1f;
            np.z = 0;

            curpos.y = d;

            if (nextpos.y <= _gfp.b_rad + 0.01 + curpos.y)
            {
                float f;

                // A near-level step would divide by almost zero, so the midpoint of the step is
                // used instead.
                if (Mathf.Abs(nextpos.y - p.y) < 0.001f)
                {
                    f = 0.5f;
                }
                else
                    f = Mathf.Abs((curpos.y - p.y) / (nextpos.y - p.y));

                // For p.y 0.1 and a next y of -0.1, f = 0.1 / 0.2 = 0.5, so contact is halfway
                // through the step; f is kept within 0..1.
                if (f < 0f)
                {
                    f = 0f;
                }
                else if (f > 1f)
                {
                    f = 1;
                }

                cp = Vector3.zero;

                cp.x = p.x + v.x * dt * f;
                cp.y = p.y + v.y * dt * f;
                cp.z = p.z + v.z * dt * f;

                hit.point = cp;
                hit.normal = np;

                return 1;
            }
            hit.point = Vector3.zero;
            hit.normal = Vector3.zero;

            return 0;
        }


        if (Physics.SphereCast(_ray, rad, out hit, mag, _layerMask))
        {
            RepairHitSurfaceNormal(_ray, hit.point, ref hit);
            if (_bound_cnt == 1)
            {
                _line_flg = true;
            }
            return 1;
        }
        _ray.direction = Vector3.down;
        if (Physics.Raycast(_ray, out hit, _gfp.b_rad + 0.01f, _layerMask, QueryTriggerInteraction.UseGlobal))
        {
            return 1;
        }
        return 0;
    }

    // greenview에서 direction 계산하는 부분 copy함
    public Vector3 calc_dir(Vector3 bpos, Vector3 tpos, float dir, float angle, float speed, float deg)
    {
        // Builds the launch vector toward the target. It takes the horizontal direction from ball
        // to target, turns it by deg and then dir about the up axis, raises it by angle about a
        // horizontal axis perpendicular to it, and multiplies by speed.
        Vector3 axis;
        Vector3 b_pos = bpos;
        Vector3 h_pos = tpos;
        b_pos.y = 0;
        h_pos.y = 0;
        // If ball and target share x and z, the direction normalises to zero and so does the
        // returned vector.
        Vector3 d_dir = Vector3.Normalize(h_pos - b_pos);

        d_dir = Quaternion.AngleAxis(deg, Vector3.up) * d_dir;

        Vector3 de_dir = Quaternion.AngleAxis(dir, Vector3.up) * d_dir;

        axis.x = -de_dir.z;
        axis.y = de_dir.y;
        axis.z = de_dir.x;

        // A positive angle lifts the shot: for a target along +z, angle 12 and speed 50, y = 10.40
        // and z = 48.91.
        return Quaternion.AngleAxis(angle, axis) * de_dir * speed;

    }

    /// <summary>
    /// Runs at the start of each prediction, before the start position is set.
    /// </summary>
    void sim_rb_reset()
    {
        _simRb.position = Vector3.zero;
        _simRb.velocity = Vector3.zero;
        _simRb.force = Vector3.zero;
        _simRb.acc = Vector3.zero;
    }

    /// <summary>
    /// Mode 2 adds to the velocity at once, and mode 0 queues a force for the next sim_rb_Update;
    /// any other mode is ignored.
    /// </summary>
    void sim_rb_AddForce(Vector3 f, int mode = 0)
    {
        if (mode == 2)
        {
            _simRb.velocity.x += f.x;
            _simRb.velocity.z += f.z;
            _simRb.velocity.y += f.y;
        }
        else if (mode == 0)
        {
            _simRb.force.x += f.x;
            _simRb.force.z += f.z;
            _simRb.force.y += f.y;
        }
    }

    /// <summary>
    /// A semi-implicit Euler step: velocity is updated first, and the new velocity moves the
    /// position. A y force of -0.4506 N on 0.04593 kg gives -9.81 m/s^2, or -0.196 m/s per 0.02 s
    /// step. Forces are then cleared, and the ball is kept on the ground.
    /// </summary>
    void sim_rb_Update(bool isroll, bool ismesh)
    {
        float ballsize = 0.02135f;
        float ballweight = 0.04593f;

        _simRb.acc.x = _simRb.force.x / ballweight;
        _simRb.acc.z = _simRb.force.z / ballweight;
        _simRb.acc.y = _simRb.force.y / ballweight;

        _simRb.velocity.x = _simRb.velocity.x + (_simRb.acc.x * _gfp.ttick);
        _simRb.velocity.z = _simRb.velocity.z + (_simRb.acc.z * _gfp.ttick);
        _simRb.velocity.y = _simRb.velocity.y + (_simRb.acc.y * _gfp.ttick);

        _simRb.position.x = _simRb.position.x + (_simRb.velocity.x * _gfp.ttick);
        _simRb.position.z = _simRb.position.z + (_simRb.velocity.z * _gfp.ttick);
        _simRb.position.y = _simRb.position.y + (_simRb.velocity.y * _gfp.ttick);

        _simRb.force.x = 0;
        _simRb.force.z = 0;
        _simRb.force.y = 0;

        // Flat ground: the ball's centre is kept at least one radius above y = 0, and its vertical
        // speed is dropped on contact.
        if (!ismesh)
        {
            float _groundY = 0.0f;
            if (_simRb.position.y <= ballsize + _groundY)
            {
                _simRb.position.y = _groundY + ballsize;
                _simRb.velocity.y = 0.0f;
            }
        }
        else
        {
            // With a mesh, only a rolling ball is snapped to the ground. A ray from 2 m above
            // looks 10 m down on Onemesh, and a centre below surface plus radius is lifted there
            // with its vertical speed cleared. A flying ball relies on the hit test instead.
            if (isroll)
            {
                // 체크하는 위치
                var tv = _simRb.position;
                tv.y += 2f;
                if (Physics.Raycast(tv, Vector3.down, out _hit, 10, IVUtil.FindLayerMask("Onemesh")))
                {

                    if (_simRb.position.y < _hit.point.y + ballsize)
                    {
                        _simRb.position.y = _hit.point.y + ballsize;

                        if (isroll)
                        {
                            _simRb.velocity.y = 0.0f;
                        }
                    }
                }
            }
        }

    }

    public float GetSimDistance()
    {
        if (_sim_stop_index >= 0)
        {
            return Vector3.Distance(_sim_pos[0], _sim_pos[_sim_stop_index]);
        }
        return 0.0f;
    }

    /// <summary>
    /// Position of the live ball at time tsec, interpolated linearly between the two recorded
    /// samples around it. With 0.02 s steps and tsec 0.05: sidx = 2, t1 = 0.01 and nt = 0.01, so
    /// the result is the average of samples 2 and 3.
    /// </summary>
    public Vector3 get_ball_pos(float tsec)
    {
        if (tsec >= _ball_pos_time)
        {
            return Vector3.zero;
        }
        float tt = 1 / Time.fixedDeltaTime;
        int sidx = (int)((float)tsec * tt);
        if (sidx < 0 || sidx > _ball_pos_len)
        {
            return Vector3.zero;
        }
        Vector3 p;
        float t1 = tsec - sidx * Time.fixedDeltaTime;
        float nt = (Time.fixedDeltaTime - t1);

        p = (_ball_pos[sidx] * nt + _ball_pos[sidx + 1] * t1) * tt;
        return p;
    }

    public float get_ball_pos_time()
    {
        return _ball_pos_time;
    }

    public int get_ball_pos_length()
    {
        return _ball_pos_len;
    }


    /// <summary>
    /// Speed and spin scale factors by ball type, read from the tables by bilinear interpolation.
    /// Speed picks a row, (speed - 10) / 5 clamped to 0..16, and angle a column, (angle - 5) / 5
    /// clamped to 0..8. For balltype 1, speed 42.5 and angle 12: row 6.5 and column 1.4 give bspeed
    /// 1.027, spin rows of 0.8794 and 0.9160, and bspin = 0.8977.
    /// </summary>
    public void get_speed_spin_by_balltype_simple(int balltype, float speed, float angle, float spin, out float bspeed, out float bspin)
    {
        bspeed = 1.0f;
        bspin = 1.0f;

        if (balltype == 0)
        {
            return;
        }
        int speed_cnt = 17;
        int angle_cnt = 9;
        int spin_cnt = 20;

        float speed_index;
        float angle_index;
        float spin_index;



        speed_index = (speed - 10f) / 5f;

        if (speed_index < 0)
        {
            speed_index = 0;
        }
        else if (speed_index > speed_cnt - 1)
        {
            speed_index = speed_cnt - 1;
        }

        int v_s_idx = (int)speed_index;

        float v_ss = speed_index - (float)(v_s_idx);

        angle_index = (angle - 5f) / 5f;
        if (angle_index < 0)
        {
            angle_index = 0;
        }
        else if (angle_index > angle_cnt - 1)
        {
            angle_index = angle_cnt - 1;
        }

        int a_s_idx = (int)angle_index;

        float a_ss = angle_index - (float)(a_s_idx);


        spin_index = (spin - 500f) / 500f;

        if (spin_index < 0)
        {
            spin_index = 0;
        }
        else if (spin_index > spin_cnt - 1)
        {
            spin_index = spin_cnt - 1;
        }


        if (spin < 500)
        {
            spin = 500;
        }
        else if (spin > 10000)
        {
            spin = 10000;
        }

        if (balltype == 1)
        {
            var s1 = speed_tbl_5[v_s_idx];
            var s2 = 0f;
            if (v_s_idx < (speed_cnt - 1))
            {
                s2 = speed_tbl_5[v_s_idx + 1];
            }
            else
            {
                s2 = speed_tbl_5[v_s_idx];
            }
            bspeed = s1 * (1.0f - v_ss) + s2 * v_ss;

            // f1 is the next speed row, or the same row at the top of the table, so the lookup
            // never reads past row 16.
            var f1 = v_s_idx;
            if (v_s_idx < (speed_cnt - 1))
            {
                f1 = v_s_idx + 1;
            }

            var i1 = a_s_idx;
            var i2 = a_s_idx;
            // Likewise, the second column stays at 8 when the angle is at the top of the table.
            if (a_s_idx < (angle_cnt - 1))
            {
                i2 = a_s_idx + 1;
            }

            var s3 = spin_tbl_5[f1, i1];
            var s4 = spin_tbl_5[f1, i2];

            float d1 = (spin_tbl_5[v_s_idx, i1]) * (1.0f - a_ss) + (spin_tbl_5[v_s_idx, i2]) * a_ss; // corresponding spin ratio 1
            float d2 = s3 * (1.0f - a_ss) + s4 * a_ss;

            bspin = d1 * (1.0f - v_ss) + d2 * v_ss;
        }
        else
        {
            var s1 = speed_tbl_10[v_s_idx];
            var s2 = 0f;

            if (v_s_idx < (speed_cnt - 1))
            {
                s2 = speed_tbl_10[v_s_idx + 1];
            }
            else
            {
                s2 = speed_tbl_10[v_s_idx];
            }

            bspeed = s1 * (1.0f - v_ss) + s2 * v_ss;
            var f1 = v_s_idx;
            if (v_s_idx < (speed_cnt - 1))
            {
                f1 = v_s_idx + 1;
            }

            var i1 = a_s_idx;
            var i2 = a_s_idx;

            if (a_s_idx < (angle_cnt - 1))
            {
                i2 = a_s_idx + 1;
            }

            var s3 = spin_tbl_10[f1, i1];
            var s4 = spin_tbl_10[f1, i2];

            float d1 = (spin_tbl_10[v_s_idx, i1]) * (1.0f - a_ss) + (spin_tbl_10[v_s_idx, i2]) * a_ss; // corresponding spin ratio 1
            float d2 = s3 * (1.0f - a_ss) + s4 * a_ss;

            bspin = d1 * (1.0f - v_ss) + d2 * v_ss;
        }

    }

    /// <summary>
    /// Replaces a sphere-cast hit with the result of a thin ray from the cast origin toward the hit
    /// point, up to 10 m against _layerMask, so point, normal and collider all come from that ray.
    /// If the ray finds nothing, the sphere-cast hit is kept and an error is logged.
    /// </summary>
    public void RepairHitSurfaceNormal(Ray ray, Vector3 hitPoint, ref RaycastHit hit)
    {
        if(Physics.Raycast(new Ray(ray.origin, hitPoint - ray.origin), out RaycastHit repair, 10f, _layerMask))
        {
            hit = repair;
        }
        else
        {
            Debug.LogError("Repair Hit Surface Noraml Error!!! ");
        }
    }
    /// <summary>
    /// A value of 1 makes calc_Force use the roll force and the putting hit test; 0 selects the
    /// flight force and check_collision. Because it is static, one value is shared by every
    /// instance.
    /// </summary>
    public static int _shot_roll_start = 0;
}

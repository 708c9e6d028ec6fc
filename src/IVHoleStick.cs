/*
 * Animates the flagstick swaying in the wind and lifts it out of the hole when a putted ball
 * enters its trigger. Update rotates each bone by a sine of elapsed time scaled by wind speed,
 * weighted more heavily toward later bones. Game data events set the putting flag after a shot and
 * enable the trigger, reset the stick when the shot is done, change render queues on green or
 * apron, and reload wind settings on a hole change. Replay UI events either enable the trigger or
 * reset the stick.
 */
using System.Collections;
using UnityEngine;

public class IVHoleStick : MonoBehaviour
{
    [SerializeField] private Transform[] _bones;
    [SerializeField] private float _speed;
        private Vector3 _windDirection;
        private float _windSpeed;
        private float _time;

        private bool _isPutt;

    [Space, SerializeField] private MeshRenderer _stick_hole;
    [SerializeField] private SkinnedMeshRenderer _stick;
    [SerializeField] private SphereCollider _collider;

        /// <summary>
        /// One weight per bone. Update indexes this array by bone, so _bones can hold at most four
        /// entries.
        /// </summary>
        private readonly float[] _weights = new float[] {  0.1f,  0.25f,  0.5f,  1.0f   };

    [SerializeField] private float _upTime = 0.75f;
    [SerializeField] private float _upHeight = 0.5f;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameUI._gameUIDelegate += GameUIEvent;

        if (_collider == null)
            _collider = GetComponent<SphereCollider>();
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameUI._gameUIDelegate -= GameUIEvent;
    }

    #region IVGameUI
    void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        if (key == IVGameUI.GameUIEnum.Replay)
        {
            // A positive replay value only re-arms the trigger. Zero puts the stick back in the
            // hole, visible and at local origin, with the trigger off; negative values do nothing.
            if ((int)value > 0)
            {
                _collider.enabled = true;
                return;
            }
            else if ((int)value == 0)
            {
                _stick_hole.enabled = true;
                _collider.enabled = false;
                transform.localPosition = Vector3.zero;
                return;
            }
        }
    }
    #endregion

    #region IVGameData
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot: 
                // A putt means the shot's landing position is Green.
                _isPutt = (int)value == (int)IVShot.LandingPosition.Green;
                
                // The near-pin landing page treats every shot as a putt, wherever it landed.
                if (IVConfig._landingPage == IVConfig.LANDINGPAGE.NEARPIN_SCENE)
                    _isPutt = true;
                
                // The trigger is only switched on here; a non-putt leaves it as it was.
                if (_isPutt)
                    _collider.enabled = true;
                break;

            case IVGameData.GameDataEnum.Shot_Done:
                _stick_hole.enabled = true;
                _collider.enabled = false;
                transform.localPosition = Vector3.zero;
                break;

            case IVGameData.GameDataEnum.Field_Layer:
                var maskType = (IVFieldChecker.MaskType)value;
                if (maskType == IVFieldChecker.MaskType.MT_GREEN || maskType == IVFieldChecker.MaskType.MT_APRON)
                {
                    // 2998 draws the stick after default geometry (2000) but before the
                    // transparent queue (3000) while the ball is on green or apron.
                    _stick.material.renderQueue = 2998;
                    _stick_hole.material.renderQueue = 2998;
                }
                else
                {
                    _stick.material.renderQueue = 2000;
                    _stick_hole.material.renderQueue = 2000;
                }
                break;

            case IVGameData.GameDataEnum.ChangeHole:
                _windDirection = new Vector3(0, (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction), 0);
                _windSpeed = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);
                break;
        }
    }
    #endregion

    void Start()
    {
        // Reads wind once at start, and ChangeHole rereads it; the direction value goes into the y
        // component.
        _windDirection = new Vector3(0, (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_direction), 0);
        _windSpeed = (float)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Wind_speed);
    }

    void Update()
    {
        // Amplitude is a quarter of the wind speed in degrees, and frequency grows with both
        // _speed and wind speed. Wind 8 gives up to ±2 degrees for the bone weighted 1.0, and 0.1
        // of that for the first bone.
        var angle = Mathf.Sin(_time * _speed * _windSpeed * 0.5f) * (_windSpeed * 0.25f);

        for (int i = 0; i < _bones.Length; i++)
        {
            _bones[i].localRotation = Quaternion.AngleAxis(angle * _weights[i], Quaternion.LookRotation(_windDirection).eulerAngles);
        }

        _time += Time.deltaTime;
    }

    void OnTriggerEnter(Collider other)
    {
        // Reacts only to objects tagged Ball, after a putt, while the stick is in the hole.
        // Disabling the trigger first keeps a second entry from restarting the lift.
        if (other.transform.CompareTag("Ball") && _isPutt && _stick_hole.enabled)
        {
            _collider.enabled = false;
            StartCoroutine(StickUpCoroutine());
        }
    }

    IEnumerator StickUpCoroutine()
    {
        // A zero lift time leaves the stick in place and still visible in the hole.
        if (_upTime == 0)
            yield break;

        _stick_hole.enabled = false;
        float time = 0;
        var targetPos = Vector3.zero + Vector3.up * _upHeight;
        // Lerps from local origin up to _upHeight over _upTime. The loop exits before a frame with
        // a fraction of 1 is applied, so the stick ends just under full height.
        while (time < _upTime)
        {
            transform.localPosition = Vector3.Lerp(Vector3.zero, targetPos, time / _upTime);
            time += Time.deltaTime;
            yield return null;
        }
    }
}

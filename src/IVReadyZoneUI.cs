/*
 * Tracks the ready-zone state sent in MQTT events (club choice, ball detection and readiness
 * status), showing a clamped ball icon, a blinking arrow and, for putters, a swinging stick. The
 * shared IVUtil._mqtt_ReadyFlag keeps the last status handled (0, 1 or 2), so sounds and
 * coroutines start once per change instead of on every repeated message. _club_sel from Mqtt_Club
 * picks the status-1 behaviour, and until that event arrives it is 0, inside the putter range. In
 * the game scene with the cube texture loaded, a 3D ready ball on the course takes over from the
 * 2D panel.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

[RequireComponent(typeof(CanvasGroup))]
public class IVReadyZoneUI : MonoBehaviour {
    public TMP_Text _title;
    public RectTransform _ballIconRect;
    public GameObject _parent;
    public Image _arrowImage;
    public RectTransform _stick;
    public TMP_Text _debug_text;

    private CanvasGroup _canvasGroup;

    private bool _inDrivingRangeDataModeScene;
    private readonly float _blinkDuration = 1.5f;
    /// <summary>
    /// The blink bounds swap each cycle; _minAlpha starts at 0, so the arrow first fades in from 0
    /// to 1.
    /// </summary>
    private float _maxAlpah = 1f;

    [SerializeField] int _readyStatus;

    [SerializeField] int _club_sel;
    [SerializeField] int _club_num;

    [SerializeField] int status;
    /// <summary>
    /// 1 means the ball was detected and its bx/by/bz coordinates are used.
    /// </summary>
    int bfind;

    private Coroutine animStickCoroutine;
    IVGameSystem _ivGameSystem;
    bool _isDatamode;
    Color _arrowColor;
    float _time;
    float _minAlpha;

    // Use this for initialization
    void Awake() {
        IVGameData._gameDataDelegate += GameDataDelegateEvent;
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    void OnDestroy() {
        IVGameData._gameDataDelegate -= GameDataDelegateEvent;
    }

    void Start() {
        // This flag needs the exact scene name, while _isDatamode below is set for any scene whose
        // name contains "DataMode".
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "DrivingRangeDataMode") {
            _inDrivingRangeDataModeScene = true;
        }
        // _ivGameSystem is looked up only in the game scene; elsewhere it stays null and the 3D
        // ready ball logic is skipped.
        if(IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE) {
            _ivGameSystem = FindObjectOfType<IVGameSystem>();
            _parent.SetActive(false);
        }
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("DataMode")) {
            _isDatamode = true;
        }

        _arrowColor = _arrowImage.color;
    }

    private void GameDataDelegateEvent(IVGameData.GameDataEnum key, object value) {
        switch(key) {
            case IVGameData.GameDataEnum.Mqtt_Club:
                // The value must be a (club_sel, club_num) tuple, and the cast fails for any other
                // type.
                System.ValueTuple<int, int> clubInfo = (System.ValueTuple<int, int>)value;

                _club_sel = clubInfo.Item1;
                _club_num = clubInfo.Item2;
                _readyStatus = 0;
                break;
            case IVGameData.GameDataEnum.Mqtt_Detect:
                // Shows the 2D panel unless the game system is in its cube texture view.
                if (_ivGameSystem == null || (_ivGameSystem != null && !_ivGameSystem._loadCubeTexture))
                    _parent.SetActive(true);

                _canvasGroup.alpha = 1f;
                _readyStatus = 0;
                break;
            case IVGameData.GameDataEnum.Mqtt_ReadyZone:

                // Updates are ignored while this object is inactive, so neither the flag nor any
                // sound changes then.
                if(!gameObject.activeInHierarchy)
                    return;

                //{"bfind":0,"status":0}

                ReadyZoneData readyZoneData = (ReadyZoneData)value;

                 status = readyZoneData.status;
                 bfind = readyZoneData.bfind;

                _ballIconRect.gameObject.SetActive(bfind == 1);
                if(_ivGameSystem != null && _ivGameSystem._loadCubeTexture)
                    _ivGameSystem._readyUIBall.SetActive(bfind == 1);

                if(bfind == 1) {
                    UpdateZoneUI(readyZoneData.bx, readyZoneData.by, readyZoneData.bz);
                }

                if(status == 0) // 준비중
                {
                    if(_ivGameSystem != null && _ivGameSystem._loadCubeTexture)
                        _parent.gameObject.SetActive(false);
                    else
                        _parent.gameObject.SetActive(true);

                    IVUtil._mqtt_ReadyFlag = 0;

                    // Dropping back to status 0 with a putter stops and hides the stick animation.
                    if((0 <= _club_sel && _club_sel <= 3) && animStickCoroutine != null) {
                        StopCoroutine(animStickCoroutine);
                        animStickCoroutine = null;
                        _stick.gameObject.SetActive(false);
                    }

                } else if(status == 1) // 준비완료(레디존)
                {
                    // Runs only on the first status 1 after a different status. Clubs 4-7 play the
                    // shot-ready sound and hide the panel after 2 seconds; clubs 0-3 show the
                    // panel and start a single stick animation. Other club values only set the
                    // flag.
                    if(IVUtil._mqtt_ReadyFlag != 1) {
                        IVUtil._mqtt_ReadyFlag = 1;

                        if(4 <= _club_sel && _club_sel <= 7) {
                            IVSoundHelper.PlayShotReady();
                            StartCoroutine(ActiveFalseReadyzoneUI());
                        } else if(0 <= _club_sel && _club_sel <= 3) // Putter
						{
                            IVSoundHelper.PlayBallReady();
                            _parent.gameObject.SetActive(true);

                            if(animStickCoroutine == null) {
                                animStickCoroutine = StartCoroutine(AnimStickCouroutine());
                            }

                        }
                    }

                } else if(status == 2) // 준비완료(샷중)
                {
                  // Status 2 acts once: it plays the sound, stops the stick and hides the panel.
                  if(IVUtil._mqtt_ReadyFlag != 2) {  
                   IVSoundHelper.PlayShotReady();

                    if(animStickCoroutine != null) {
                        StopCoroutine(animStickCoroutine);
                        animStickCoroutine = null;

                        _stick.gameObject.SetActive(false);
                    }

                    _parent.gameObject.SetActive(false);
                    IVUtil._mqtt_ReadyFlag = 2;
                  }
                }

                _readyStatus = readyZoneData.status;

                break;
            case IVGameData.GameDataEnum.After_Shot:
                break;
            case IVGameData.GameDataEnum.Mqtt_Setup: {
                gameObject.SetActive((int)value == 1);
                // Resets the shared flag so the next ready-zone status is handled as new.
                IVUtil._mqtt_ReadyFlag = 0;
            }
            
            break;
            case IVGameData.GameDataEnum.Game_End:
                _parent.gameObject.SetActive(false);
                break;
        }
    }

    void Update() {
        // Alpha runs from _minAlpha to _maxAlpah over 1.5 s, then the bounds swap and it runs
        // back, so one full blink takes 3 s.
        _arrowColor.a = Mathf.Lerp(_minAlpha, _maxAlpah, _time / _blinkDuration);
        _arrowImage.color = _arrowColor;
        _time += Time.deltaTime;
        if(_time > _blinkDuration) {
            _time = 0f;
            float tempAlpha = _maxAlpah;
            _maxAlpah = _minAlpha;
            _minAlpha = tempAlpha;
        }

        // In test mode only, Z sends club (3,3), X a detect, D status 1 and F status 2, the last
        // two with no ball found.
        if(!IVConfig.TEST_MODE)
            return;

        if(Input.GetKeyDown(KeyCode.Z)) {
            int club_sel = 3;
            int club_num = 3;
            //(0~3 길이, ~10 여러볼) : TopView

            System.ValueTuple<int, int> clubInfo = (club_sel, club_num);
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Club, clubInfo);
        }
        else if(Input.GetKeyDown(KeyCode.X)) {
            // 연습모드 Detect
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_Detect, 0);
        }
        else if(Input.GetKeyDown(KeyCode.D)) {
            // 레디존 잡힘(conf 검출율 좋음)
            ReadyZoneData readyZoneData = new ReadyZoneData() {
                status = 1, // 레디존
            };
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_ReadyZone, readyZoneData);
        } else if(Input.GetKeyDown(KeyCode.F)) {
            // 샷준비
            ReadyZoneData readyZoneData = new ReadyZoneData() {
                status = 2, // 샷준비
            };
            IVUtil.SetGameData(IVGameData.GameDataEnum.Mqtt_ReadyZone, readyZoneData);
        }
    }

    private void UpdateZoneUI(float bx, float by, float bz) {
        // Scales sensor coordinates by 2/3 into icon pixels, with sensor y as screen x and -x as
        // screen y, then clamps each to ±150: bx = -300 and by = 90 give (60, 200), which clamps
        // to (60, 150).
        float imageX = by * 0.666666667f;
        float imageY = (-bx) * 0.666666667f;

        if(imageX < -150)
            imageX = -150;
        else if(imageX > 150)
            imageX = 150;
        if(imageY < -150)
            imageY = -150;
        else if(imageY > 150)
            imageY = 150;

        _ballIconRect.anchoredPosition = new Vector3(imageX, imageY, 0);
        if(IVConfig._landingPage == IVConfig.LANDINGPAGE.GAME_SCENE) {
            // Starts the 3D ready ball at the player's ball facing _dir, then offsets it forward
            // by imageY/400 and right by imageX/400, so a clamped 150 moves it 0.375 units.
            if(_ivGameSystem._loadCubeTexture && !_ivGameSystem._isReadyToCamera) {
                _ivGameSystem._readyUIBall.transform.position = _ivGameSystem._currentPlayer.ball.transform.position;
                _ivGameSystem._readyUIBall.transform.eulerAngles = new Vector3(0, _ivGameSystem._dir, 0);
                Vector3 movePos = _ivGameSystem._readyUIBall.transform.position;
                movePos += _ivGameSystem._readyUIBall.transform.forward * (imageY / 400);
                movePos += _ivGameSystem._readyUIBall.transform.right * (imageX / 400);
                movePos.y = _ivGameSystem._readyUIBall.transform.position.y;

                RaycastHit hitInfo;

                // Casts down from 100 units above onto the Onemesh layer and rests the ball one
                // radius above the hit; if nothing is hit, the unsnapped position stays.
                if(Physics.Raycast(movePos + Vector3.up * 100, Vector3.down, out hitInfo, 1000, IVUtil.FindLayerMask("Onemesh"))) {
                    _ivGameSystem._readyUIBall.transform.position = hitInfo.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
                } else {
                    _ivGameSystem._readyUIBall.transform.position = movePos;
                }
                _ivGameSystem._readyUIBall.SetActive(true);
            }
        }
    }

    IEnumerator CanvasGroupAlpha(float value) {
        // Adds value to alpha each frame while alpha stays strictly between 0 and 1; at exactly 0
        // or 1 the loop does not run at all.
        while(_canvasGroup.alpha > 0 && _canvasGroup.alpha < 1f) {
            _canvasGroup.alpha += value;
            yield return null;
        }
    }

    IEnumerator ActiveFalseReadyzoneUI() {
        Debug.Log("ActiveFalseReadyzoneUI_Coroutine");
        yield return IVUtil.YieldInstructionCache.WaitForSeconds(2f);
        _parent.SetActive(false);
    }

    IEnumerator AnimStickCouroutine() {
        _stick.gameObject.SetActive(true);
        _stick.localEulerAngles = new Vector3(0, 0, -40);

        while(true) {
            _stick.localEulerAngles = new Vector3(0, 0, _stick.localEulerAngles.z + Time.deltaTime * 30f);
            // Unity reports -40 as 320, and the angle climbs 30° per second toward 360; once it
            // wraps into 0..320 the stick pauses 1 s and resets, so each sweep takes about 1.3 s.
            if(_stick.localEulerAngles.z < 320f && _stick.localEulerAngles.z >= 0f) {
                yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                _stick.localEulerAngles = new Vector3(0, 0, -40);
            }

            yield return null;
        }
    }
}

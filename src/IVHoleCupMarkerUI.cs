/*
 * Fills the hole marker's labels with the distance and height to the hole, their unit names and an
 * up/down arrow, and bobs the marker vertically. Game data events deliver values in meters,
 * converted through the current unit setting and a putting flag. A field-layer event sets that
 * flag according to whether the ball is on green or apron. UpdateUnit picks the unit labels once
 * the loading scene is gone; it runs on Start, on every enable, and when the putting flag changes
 * while the object is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class IVHoleCupMarkerUI : MonoBehaviour
{
    public TMP_Text _markerDistanceValue;
    public TMP_Text _markerDistanceUnit;
    public TMP_Text _markerHeightValue;
    public TMP_Text _markerHeightUnit;
    public Image _updownDirector;
    RectTransform _updownRect;
    /// <summary>
    /// Arrow colour used when the height value is zero or positive; negative values use blue.
    /// </summary>
    Color32 _red = new Color32(255, 55, 55, 255);
    const int up = 20;
    const int down = 20;
    const float speed = 20f; //움직이는 속도
    /// <summary>
    /// Local position captured in Start; Update bounds its bobbing relative to this value.
    /// </summary>
    Vector3 _initPosition;

    /// <summary>
    /// Starts false, so the marker moves down first.
    /// </summary>
    bool _dirUp;
    /// <summary>
    /// True when the ball lies on green or apron. It selects finer number formats and, in the Game
    /// scene, the putting unit label.
    /// </summary>
    bool _isPutt;

    private void Start()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        StartCoroutine(UpdateUnit());
        _initPosition = transform.localPosition;
        _updownRect = _updownDirector.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        // On first activation this runs before Start, which then launches UpdateUnit again with
        // the default false.
        StartCoroutine(UpdateUnit(_isPutt));
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    #region IVGameData
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        int unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
        bool getIsPutt;
        switch (key)
        {
            case IVGameData.GameDataEnum.Distance_To_Hole:
                var dist = (float)value;
                dist = IVUtil.ConvertMeterToCurrentUnitSetting(dist, _isPutt);
                // Under unit setting 1, putting distances show no decimals (3.46 shows as 3) and
                // others one. Under any other setting, putting distances show two decimals (3.46)
                // and others one.
                if (unit == 1)
                {
                    if (_isPutt)
                        _markerDistanceValue.text = string.Format("{0:N0}", dist);
                    else
                        _markerDistanceValue.text = string.Format("{0:N1}", dist);
                }
                else
                {
                    if (_isPutt)
                        _markerDistanceValue.text = string.Format("{0:N2}", dist);
                    else
                        _markerDistanceValue.text = string.Format("{0:N1}", dist);
                }
                break;
                
            // The putting-only distance is shown as received, without unit conversion, always with
            // one decimal.
            case IVGameData.GameDataEnum.Distance_To_Hole_PtOnly:
                var dist2 = (float)value;
                _markerDistanceValue.text =   string.Format("{0:N1}", dist2);
                break;

            case IVGameData.GameDataEnum.Holecup_height:
                var height = (float)value;
                height = IVUtil.ConvertMeterToCurrentUnitSetting(height, _isPutt);
                var currentPos = (Vector3)_updownRect.anchoredPosition;
                // The sign test uses the raw meter value. Zero or above flips the arrow vertically
                // (scale y -1), sets its y to 1 and paints it red; below zero uses scale 1, y -1
                // and blue.
                if ((float)value >= 0)
                {
                    _updownDirector.transform.localScale = new Vector3(_updownDirector.transform.localScale.x,
                                                                           -1.0f,
                                                                           _updownDirector.transform.localScale.z);
                    _updownRect.anchoredPosition = new Vector3(currentPos.x, 1, currentPos.z);
                    _updownDirector.color = _red;
                }
                else
                {
                    _updownDirector.transform.localScale = new Vector3(_updownDirector.transform.localScale.x,
                                                                           1.0f,
                                                                           _updownDirector.transform.localScale.z);
                    _updownRect.anchoredPosition = new Vector3(currentPos.x, -1, currentPos.z);
                    _updownDirector.color = Color.blue;
                }

                // Only the magnitude is printed; the arrow carries the direction.
                if (_isPutt)
                    _markerHeightValue.text = Mathf.Abs(height).ToString("N2");
                else
                    _markerHeightValue.text = Mathf.Abs(height).ToString("N1");
                break;
                
            case IVGameData.GameDataEnum.Field_Layer:
                // Green and apron both count as putting.
                getIsPutt = ((IVFieldChecker.MaskType)value == IVFieldChecker.MaskType.MT_APRON || (IVFieldChecker.MaskType)value == IVFieldChecker.MaskType.MT_GREEN);
                if (getIsPutt != _isPutt)
                {
                    // StartCoroutine fails on an inactive object, so while hidden only the flag is
                    // stored and the labels refresh when the object is enabled again.
                    if (gameObject.activeInHierarchy)
                        StartCoroutine(UpdateUnit(getIsPutt));
                    else
                        _isPutt = getIsPutt;
                }
                        
                break;   
        }
    }
    #endregion

    IEnumerator UpdateUnit(bool isPutt = false)
    {   
        // Sets the flag before any wait, so events that arrive during the loading scene already
        // format with it.
        _isPutt = isPutt;
        // Loops only to wait out the loading scene; after one pass of label assignment it ends
        // with yield break.
        while (true)
        {
            if (SceneManager.GetActiveScene().name == "LoadingScene")
            {
                yield return null;
                continue;
            }
            
            var unitList = IVUtil.GetGameSettingUnitList(IVGameSetting.GameSettingEnum.Distance_unit);
            int unit = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit);
            // Setting 1 uses list entry 2 in putting contexts (the putting scenes, or the Game
            // scene with the flag set) and entry 1 otherwise. Setting 2 always uses entry 1, and
            // any other value uses entry 0.
            if (unit == 1)
            {
                if (SceneManager.GetActiveScene().name == "Mode_Putting" || 
                    SceneManager.GetActiveScene().name == "PuttingDataMode" ||
                    (SceneManager.GetActiveScene().name == "Game" && _isPutt))
                {
                    _markerDistanceUnit.text = unitList[2];
                    _markerHeightUnit.text = unitList[2];
                }
                else
                {
                    _markerDistanceUnit.text = unitList[1];
                    _markerHeightUnit.text = unitList[1];
                }
            }
            else if (unit == 2)
            {
                _markerDistanceUnit.text = unitList[1];
                _markerHeightUnit.text = unitList[1];
            }
            else
            {
                _markerDistanceUnit.text = unitList[0];
                _markerHeightUnit.text = unitList[0];
            }     

            yield break;
        }
    }

    /// <summary>
    /// Moves at 20 units per second and reverses after passing 20 above or below the start y,
    /// because speed doubles as the bound. Each 40-unit leg takes about 2 seconds.
    /// </summary>
    void Update()
    {
        if (_dirUp)
        {
            transform.localPosition += Vector3.up * speed * Time.deltaTime;

            if (_initPosition.y + speed < transform.localPosition.y) _dirUp = false;
        }
        else
        {
            transform.localPosition += Vector3.down * speed * Time.deltaTime;

            if (_initPosition.y - speed > transform.localPosition.y) _dirUp = true;
        }
    }
}

/*
 * Shows BLE devices reported by the DRANOFENConnector scan and lets the user connect to one or
 * skip. Start registers the scan and connection-state handlers and restarts scanning. OnScanResult
 * adds one row for each new base name, placed 75 units below the previous row, and records it in
 * _btDic, _devices and _btItems. Refresh clears the rows and these records, then restarts the scan
 * after two seconds. Skip stops the scan, and connection state 2 does not; each of them invokes
 * _onFinish with true and closes. OnDisable removes both handlers that Start registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using VELSALIO;
using TMPro;

public class IVBluetoothPopup : IVBasePopup
{
    public RectTransform _btItem;
    public Transform _container;
    public Button _refreshBtn = null;
    public Button _skipBtn = null;
    public TMP_Text _title;
    public TMP_Text _searchingDevices;
    public TMP_Text _refreshText;
    public TMP_Text _skipText;

    public GameObject _serachingTab;
    public GameObject _notFoundTab;
    public GameObject _btList;
    public GameObject _btScrollbar;
    public System.Action<bool> _onFinish;

    /// <summary>
    /// Icons that SetRssi picks, from the strongest band (3) down to X for the weakest.
    /// </summary>
    public Sprite _btIconSprite3, _btIconSprite2, _btIconSprite1, _btIconSpriteX;

    /// <summary>
    /// Number of rows placed so far. Each new row goes at _yValue * -75, and the container height
    /// is _yValue * 75.
    /// </summary>
    private int _yValue;
    /// <summary>
    /// Keyed by base name, which is the text before any '-'. Holds each row's signal, progress and
    /// icon references so later scan results can update an existing row.
    /// </summary>
    private Dictionary<string, BTProperty> _btDic = new Dictionary<string, BTProperty>();
    /// <summary>
    /// Names that already have a row. OnScanResult builds a row only for a name that is not in this
    /// set.
    /// </summary>
    public HashSet<string> _devices = new HashSet<string>();
    /// <summary>
    /// Rows that are greyed out when a different row is clicked.
    /// </summary>
    private List<IVBluetoothItem> _btItems = new List<IVBluetoothItem>();

    public TabState _state;

    public enum TabState
    {
        Searching, NotFound, List
    }

    /// <summary>
    /// Stores the completion callback. With no argument _onFinish stays null, and both finishing
    /// paths check for null before calling it.
    /// </summary>
    public void Set(Action<bool> callback = null)
    {
        _onFinish = callback;
    }

    private void Start()
    {
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.SetScanResultHandler(OnScanResult);
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.SetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
        // Stop is issued before Start so the scan begins afresh after the handlers above are set.
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.StopScan();
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.StartScan(true);

        // Gives input a default focus on the skip button.
        EventSystem.current.SetSelectedGameObject(_skipBtn.gameObject);

        _refreshBtn.onClick.AddListener(
            delegate ()
            {
                IVSoundHelper.PlayMenuClick();

                // Destroying the rows is not enough on its own. _btDic and _devices are cleared
                // below so the same names can be added again as new rows.
                foreach (Transform gameObj in _container)
                {
                    Destroy(gameObj.gameObject);
                }

                ChangeState(TabState.Searching);

                _btDic.Clear();
                _devices.Clear();
                _yValue = 0;

                StartCoroutine(RefreshBT());
            }
        );

        _skipBtn.onClick.AddListener(
            delegate ()
            {
                IVSoundHelper.PlayMenuClick();

                SingletonMonoBehaviour<DRANOFENConnector>.Instance.StopScan();

                _devices.Clear();

                _btDic.Clear();

                _yValue = 0;

                if (_onFinish != null)
                {
                    _onFinish(true);
                }

                Close();
            }
        );
    }
    private void OnDisable()
    { 
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.UnsetScanResultHandler(OnScanResult);
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.UnsetBLEConnectionStateChangedHandler(OnConnectionStateChanged);
    }

    /// <summary>
    /// Stops scanning, waits two seconds of scaled time, then starts again. As a coroutine of this
    /// object, it halts if the object is deactivated.
    /// </summary>
    private IEnumerator RefreshBT()
    {
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.StopScan();
        yield return new WaitForSeconds(2f);
        SingletonMonoBehaviour<DRANOFENConnector>.Instance?.StartScan(true);
    }

    /// <summary>
    /// Hides all three tabs first so only the tab for the new state is left visible. The
    /// null-conditional calls allow any tab to be unassigned.
    /// </summary>
    public void ChangeState(TabState state)
    {
        _state = state;

        _serachingTab?.SetActive(false);
        _notFoundTab?.SetActive(false);
        _btList?.SetActive(false);

        switch (_state)
        {
            case TabState.Searching:
                _serachingTab?.SetActive(true);
                break;

            case TabState.NotFound:
                _notFoundTab?.SetActive(true);
                break;

            case TabState.List:
                _btList?.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A name containing '-' is cut at the first '-', so "ABC-1" becomes "ABC", and the signal
    /// animator of that name's row is switched on. A name without '-' that already has a row gets
    /// its animator off and its first child hidden. In both cases the row's icon is refreshed from
    /// rssi.
    /// </summary>
    public void OnScanResult(string address, string name, int rssi)
    {
        if (name.Contains("-"))
        {
            string[] str = name.Split('-');
            name = str[0];

            BTProperty bt = null;
            if (_btDic.TryGetValue(name, out bt) && bt != null)
            {
                bt.signal.GetComponent<Animator>().enabled = true;
                SetRssi(rssi, bt.rssi);

                bt = null;
            }
            Debug.Log($@" ------------Name : {name}");
        }
        else
        {
            BTProperty bt;
            if (_btDic.ContainsKey(name))
            {
                if (_btDic.TryGetValue(name, out bt) && bt != null)
                {
                    bt.signal.GetComponent<Animator>().enabled = false;
                    bt.signal.transform.GetChild(0).gameObject.SetActive(false);
                    SetRssi(rssi, bt.rssi);

                    bt = null;
                }
            }
        }

        // Only the first sighting of a name builds a row. For example, the third row is placed at
        // y = -150.
        if (_devices.Contains(name).Equals(false))
        {
            ChangeState(TabState.List);

            var obj = Instantiate(_btItem, _container);
            obj.anchoredPosition = new Vector2(0, _yValue * -75);

            var item = obj.GetComponent<IVBluetoothItem>();
            item.UpdateItem(name);
            
			// A name already in _btDic is not appended to _btItems a second time.
			if (_btDic.ContainsKey(name).Equals(false))
			{
            _btItems.Add(item);
			}
            _btDic.Add(name, new BTProperty(name, item._signal, item._progress, item._rssiicon));
            SetRssi(rssi, item._rssiicon);

            // A click shows this row's progress indicator and greys every other row's name and
            // icon to 153/255 (0.6) in all four channels. It then asks the connector to connect
            // using the row's name.
            obj.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                item._progress.SetActive(true);
                if (_btItems.Count != 0)
                {
                    for (int i = 0; i < _btItems.Count; i++)
                    {
                        if ((_btItems[i] != null) && (_btItems[i] != item))
                        {
                            _btItems[i]._nameText.color = new Color(153f/255f, 153f/255f, 153f/255f, 153f/255f);
                            _btItems[i]._rssiicon.color = new Color(153f/255f, 153f/255f, 153f/255f, 153f/255f);
                        }
                    }
                }
                SingletonMonoBehaviour<DRANOFENConnector>.Instance.ConnectBLE(name);
            });

            _devices.Add(name);
            
            _yValue++;
            // The container height tracks the row count. With three rows it is 225 units tall and
            // as wide as the row template.
            _container.GetComponent<RectTransform>().sizeDelta = new Vector2(_btItem.sizeDelta.x, _yValue * 75);
            obj.GetComponentInChildren<IVLayoutRebuild>().enabled = true;
        }
    }

    /// <summary>
    /// Only the value 2 acts here: it resets the row count and lists, reports true and closes. Any
    /// other state is ignored.
    /// </summary>
    public void OnConnectionStateChanged(int state)
    {
        if (state == 2)
        {
            _yValue = 0;
            _devices.Clear();
            _btItems.Clear();
            _onFinish?.Invoke(true);
            Close();
        }
    }

    /// <summary>
    /// Uses strict thresholds: above -66 gives sprite 3, above -77 sprite 2, above -88 sprite 1,
    /// and anything else X. For example, -70 fails the first test and passes the second, giving
    /// sprite 2; exactly -66 also gives sprite 2.
    /// </summary>
    public void SetRssi(int rssi, Image bticon)
    {
        if (rssi > -66)
        {
            bticon.sprite = _btIconSprite3;
        }
        else if (rssi > -77)
        {
            bticon.sprite = _btIconSprite2;
        }
        else if (rssi > -88)
        {
            bticon.sprite = _btIconSprite1;
        }
        else
        {
            bticon.sprite = _btIconSpriteX;
        }
    }
}

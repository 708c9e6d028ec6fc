/*
 * A firmware update dialog for up to two images, the MMI image first and then the cam image. Set
 * records which images need updating and their URLs. The update button runs UpdateFirmware, which
 * downloads each image over HTTP and hands the bytes to the connector on a background task. The
 * connector reports progress through OnDownload, which marks the current image finished. Once both
 * flags are set, the next button press reports the result through _onFinish and closes. A BLE
 * reconnect marks success, and any failure sets both flags and turns the slider red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VELSALIO;

using System.Threading.Tasks;
using BestHTTP;
using BestHTTP.Forms;

using System.IO;
using System.Text;

using UnityEngine.UI;
using TMPro;
using System;

public class IVFirmwarePopup : IVBasePopup
{
    public TMP_Text _title;
    public TMP_Text _descriptions;
    public Button _updateBtn;
    public Button _skipBtn;

    public TMP_Text _updateBtnText;
    public Slider _progress;
    public TMP_Text _progressText;
    public GameObject _progressUI;

    /// <summary>
    /// Flags start as true for images whose update value is 0. OnDownload and OnDownloadFail set
    /// them later. UpdateFirmware waits on these fields.
    /// </summary>
    private bool _mmiDownloadFinished;
    private bool _camDownloadFinished;

    /// <summary>
    /// The finish callback receives _success || !_failed, so the result is true unless a failure
    /// happened with no later success.
    /// </summary>
    private bool _success;
    private bool _failed;
    public Action<bool> _onFinish;

    private string _mmi_DownloadURL;
    private string _cam_DownloadURL;

    int _update_mmi;
    int _update_cam;

    /// <summary>
    /// Set adds 2 for each image to fetch, matching the two increments each image gets: one when
    /// the HTTP request finishes and one when the connector reports completion.
    /// </summary>
    private int _total_downloadlength;
    private int _current_download_length;

    public Image _sliderFill;

    /// <summary>
    /// downloadurl must hold at least [mmi, cam], and ver must hold at least [from, to].
    /// </summary>
    public void Set(int update_mmi, int update_cam, string[] downloadurl, string[] ver, Action<bool> callback = null)
    {
        _update_mmi = update_mmi;
        _update_cam = update_cam;
        _mmi_DownloadURL = downloadurl[0];
        _cam_DownloadURL = downloadurl[1];

        // With update_mmi 1 and update_cam 0, MMI is pending, cam counts as done, and the total
        // becomes 2.
        _mmiDownloadFinished = _update_mmi == 0 ? true : false;
        _camDownloadFinished = _update_cam == 0 ? true : false;

        if (!_mmiDownloadFinished) _total_downloadlength += 2;
        if (!_camDownloadFinished) _total_downloadlength += 2;

        _onFinish = callback;

        // Strips the "(Clone)" suffix Unity adds to instantiated objects.
        if (transform.name.Contains("Clone"))
            transform.name = transform.name.Replace("(Clone)", "");

        // With title "Update", update_mmi 1 and ver ["1.0","1.1"], the result is "Update (MMI 1.0
        // >>  1.1)". Any update_mmi other than 1 gives the label "FW". Each call appends to the
        // title again.
        _title.text = _title.text + " (" + ((_update_mmi == 1) ? "MMI" : "FW") + " " +ver[0] + "  >>  " + ver[1] + ")";
    }

    void Start()
    {

        _updateBtn.onClick.AddListener(() =>
        {
            // While any image is pending, the press starts the update and dims the button. Once
            // nothing is pending, it reports the result and closes.
            if (!_mmiDownloadFinished || !_camDownloadFinished)
            {
                _progress.gameObject.SetActive(true);
                _updateBtn.GetComponent<CanvasGroup>().alpha = 0.3f;
                _updateBtn.GetComponent<CanvasGroup>().interactable = false;
                
                StartCoroutine(UpdateFirmware());
                return;
            }
            else
            {
                if (_onFinish != null)
                    _onFinish(_success || !_failed);
                Close();
            }
        });
        // Registered here and removed in OnDestroy, so connection events only reach a live popup.
        SingletonMonoBehaviour<DRANOFENConnector>.Instance.SetBLEConnectionStateChangedHandler(onConnectionStateChanged);
    }
    private void OnDestroy()
    {
        SingletonMonoBehaviour<DRANOFENConnector>.Instance.UnsetBLEConnectionStateChangedHandler(onConnectionStateChanged);
    }
    
    private void onConnectionStateChanged(int state)
    {
        if(state == (int)DRANOFENConnector.ConnectionStatus.CONNECTED)
        {
            OnSuccess();
        }
    }
    private IEnumerator UpdateFirmware()
    {
        // MMI goes first. The loop watches the field, because the coroutine receives only a copy
        // of the flag and returns at once when that copy is true.
        StartCoroutine(CoUpdateFirmware(_mmi_DownloadURL, _mmiDownloadFinished));

        while (!_mmiDownloadFinished)
        {
            yield return null;
        }



        // The cam download starts only after the MMI flag has been set.
        StartCoroutine(CoUpdateFirmware(_cam_DownloadURL, _camDownloadFinished));

        while (!_camDownloadFinished)
        {
            yield return null;
        }
    }

    private IEnumerator CoUpdateFirmware(string path, bool flag)
    {
        if (flag)
            yield break;

        // The last path segment becomes the file name given to the connector, so ".../fw/cam.bin"
        // gives "cam.bin".
        string[] name = path.Split('/');
        byte[] chunk = null;

        var httpRequestFinished = false;

        HTTPRequest request = new HTTPRequest(new Uri(path), (req, resp) =>
        {
            if (req.State == HTTPRequestStates.Finished)
            {
                // Counts the HTTP half of this image's progress.
                _current_download_length++;

                httpRequestFinished = true;

                if (resp.Data.Length > 0)
                {
                    _progress.value = 0;

                    using (MemoryStream stream = new MemoryStream(resp.Data))
                    using (BinaryReader reader = new BinaryReader(stream, new ASCIIEncoding()))
                    {
                        chunk = reader.ReadBytes(Convert.ToInt32(stream.Length));
                    }

                    if (chunk != null && chunk.Length > 0)
                    {
                        SingletonMonoBehaviour<DRANOFENConnector>.Instance.DisableNotification("86602102-6b7e-439a-bdd1-489a3213e9bb");

                        // Runs the connector's Download call on a thread-pool task instead of
                        // inside the HTTP callback.
                        Task.Factory.StartNew(() =>
                        {
                            SingletonMonoBehaviour<DRANOFENConnector>.Instance.Download(chunk, name[name.Length - 1], OnDownload);
                        });
                    }
                }
            }
            else
            {
                // Any state other than Finished ends the wait and marks failure.
                httpRequestFinished = true;
                OnDownloadFail();
            }
        });
        request.OnDownloadProgress = OnDownloadProgress;
        request.Send();

        // Waits only for the HTTP part. UpdateFirmware tracks the device transfer through the
        // flags.
        while (!httpRequestFinished)
            yield return null;
    }

    private void OnDownload(int state, int total, int current)
    {
        Debug.Log(string.Format("OnDownload({0},{1},{2},{3})", state, total, current, (current * 100 / total)));

        // Integer percent: current 512 of total 2048 gives 25.
        int progress = (current * 100) / total;

        if (state == (int)DRANOFENConnector.UpdateBegin.UPDATE_BEGIN_ERROR)
        {
            OnDownloadFail();
        }
        else if (state == (int)DRANOFENConnector.UpdateBegin.UPDATE_BEGIN_NONE_UPDATEABLE && current == -1 && progress == 0)
        {
            _progress.value = 100;
            _current_download_length++;

            // Marks MMI first, matching the order in UpdateFirmware. If MMI was already done, or
            // skipped from the start, it marks cam.
            if (!_mmiDownloadFinished)
                _mmiDownloadFinished = true;
            else
                _camDownloadFinished = true;

            if (_mmiDownloadFinished && _camDownloadFinished)
            {
                _progress.gameObject.SetActive(false);
                _progressUI.SetActive(true);
            }
        }
        else if (state == (int)DRANOFENConnector.UpdateBegin.UPDATE_BEGIN_PROCESS)
        {
            _progressText.text = string.Format("{0}%", progress);
            _progress.value = progress;
        }
    }

    /// <summary>
    /// Setting both flags ends the waits in UpdateFirmware, so the next button press, now labelled
    /// Cancel, reports and closes.
    /// </summary>
    public void OnDownloadFail()
    {
        _progressUI.SetActive(false);
        _progress.gameObject.SetActive(true);

        _progressText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Popup.FirmwareUpdate.Fail");
        _updateBtn.GetComponent<CanvasGroup>().alpha = 1f;
        _updateBtn.GetComponent<CanvasGroup>().interactable = true;
        _updateBtnText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Common.Cancel");
        _mmiDownloadFinished = true;
        _camDownloadFinished = true;
        _failed = true;
        _sliderFill.color = IVUtil.IV_COLOR_ACCENT_RED;
    }

    private void OnDownloadProgress(BestHTTP.HTTPRequest request, long downloaded, long length)
    {
        // 300 of 1200 bytes gives 25.0, which is shown and set as 25.
        var progress = ((float)downloaded / length) * 100;

        _progressText.text = string.Format("{0}%", (int)progress);
        _progress.value = (int)progress;
    }

    /// <summary>
    /// Re-enables the button as OK. The finished flags are not touched here.
    /// </summary>
    public void OnSuccess()
    {
        _progressUI.SetActive(false);
        _updateBtn.GetComponent<CanvasGroup>().alpha = 1f;
        _updateBtn.GetComponent<CanvasGroup>().interactable = true;
        _updateBtnText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Common.OK");

        _success = true;
    }

    IEnumerator AndroidFailCehckCoroutine()
    {
        // After 30 seconds, failure is marked if the object still exists and success never came.
        yield return new WaitForSeconds(30.0f);

        if (this.gameObject && !_success)
        {
            OnDownloadFail();
        }
    }
    public Button test;
}

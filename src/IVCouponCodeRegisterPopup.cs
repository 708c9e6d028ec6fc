/*
 * Collects a coupon code, adding hyphens while the user types, and registers it with the server
 * together with the connected device's serial number. OnEdit formats the text, OnEndEdit commits
 * it to _couponNumber, and OkButtonClick sends it. Without a BLE connection the first OK press
 * shows an error and relabels the button as close. On success the wallet is requested, the stored
 * credit balance and UI are updated, and the popup closes. Failure codes 409/406, 408 and 403 each
 * show their own message, any other code a server-not-connected message, and the OK button comes
 * back.
 */
using System;
using VELSALIO;
using VELSALIO.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IVCouponCodeRegisterPopup : IVBasePopup
{
    public IVInputfieldTemplate _input = null;
    public Button _ok;
    public TMP_Text _okText;
    public Button _close = null;
    public GameObject _progress = null;
    
    /// <summary>
    /// Records whether a hyphen has been appended at length 4, 9 and 14 respectively. Selecting the
    /// field resets all three.
    /// </summary>
    private bool _hyphen1;
    private bool _hyphen2;
    private bool _hyphen3;
    private bool _isVaild;
    /// <summary>
    /// Set once the not-connected error has been shown; the next OK press only closes.
    /// </summary>
    private bool _notConnectedDevice;
    /// <summary>
    /// Set after a hyphen is appended so that the value-changed call caused by that append is
    /// skipped once.
    /// </summary>
    private bool _repeat;
    
    /// <summary>
    /// The code that is sent. It is set only in OnEndEdit, so it stays empty until an edit has
    /// ended.
    /// </summary>
    private string _couponNumber = "";

    private void Start()
    {
        // Selecting the field clears it and the hyphen flags, so the code is typed again from the
        // start.
        _input._inputField.onSelect.AddListener(delegate(string value)
        {
            _hyphen1 = false;
            _hyphen2 = false;
            _hyphen3 = false;
            _input._inputField.text = "";
        });
        _input._inputField.onEndEdit.AddListener(OnEndEdit);
        _input._inputField.onValueChanged.AddListener(OnEdit);
        _close.onClick.AddListener(Close);
        _ok.onClick.AddListener(delegate
        {
            OkButtonClick();
        });
    }

    /// <summary>
    /// A trailing lowercase letter is replaced by its uppercase form. That assignment runs this
    /// method again, where the uppercase character goes through the hyphen path.
    /// </summary>
    private void OnEdit(string value)
    {
        Debug.Log($"onEdit -----> {value}, {value.Length}");

        // Empty text, for example after selection clears the field, needs no processing.
        if (value.Length < 1)
        {
            return;
        }

        //문자
        if ((_input._inputField.text[value.Length-1] >= 'a' && _input._inputField.text[value.Length-1] <='z'))
        {
            if (_input._inputField.text[value.Length - 1] == '-')
            {
                return;
            }

            _input._inputField.text =
                _input._inputField.text.Substring(0, value.Length - 1) +
                value[value.Length - 1].ToString().ToUpper();
        }
        else
        {
            // Swallows the call raised by this method's own hyphen append, such as "1234-".
            if (_repeat)
            {
                _repeat = false;
                return;
            }

            if (_input._inputField.text[value.Length-1] == '-')
            {
                return;
            }
        
            //숫자 반자동 하이폰
            if (value.Length == 4)
            {
                if (_hyphen1 == false)
                {
                    _input._inputField.text = _input._inputField.text + "-";
                    _input._inputField.MoveTextEnd(false);

                    _hyphen1 = true;
                    _repeat = true;
                }
                else
                {
                    _input._inputField.text = value.Substring(0,3);
                    _hyphen1 = false;
                }
            }
            else if (value.Length == 9)
            {
                if (_hyphen2 == false)
                {
                    _input._inputField.text = _input._inputField.text + "-";
                    _input._inputField.MoveTextEnd(false);

                    _hyphen2 = true;
                    _repeat = true;
                }
                else
                {
                    _input._inputField.text = value.Substring(0,8);
                    _hyphen2 = false;
                }
            }
            else if (value.Length == 14)
            {
                if (_hyphen3 == false)
                {
                    _input._inputField.text = _input._inputField.text + "-";
                    _input._inputField.MoveTextEnd(false);

                    _hyphen3 = true;
                    _repeat = true;
                    
                }
                else
                {
                    _input._inputField.text = value.Substring(0,13);
                    _hyphen3 = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Only the end of editing commits the text that OK sends.
    /// </summary>
    private void OnEndEdit(string value)
    {
        _couponNumber = value;
    }

    private void OkButtonClick()
    {
        if (_notConnectedDevice)
        {
            Close();
            return;
        }
        // Relabels OK as close so that the next press takes the branch above.
        if (!SingletonMonoBehaviour<DRANOFENConnector>.Instance.IsBLEConnected)
        {
            _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
            _input._description.GetComponent<IVLocalizedText>()
                .UpdateLocalizeKey("Credit.Coupon.Error.NotDevice");
            _okText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Credit.Coupon.Error.Close");
            _notConnectedDevice = true;
            return;

        }
        
        // Swaps OK for the progress indicator. Failure paths swap them back, and success closes.
        _progress.SetActive(true);
        _ok.gameObject.SetActive(false);
        
        VELSALIO.Web.Api.CouponRegister(Me.Instance.Uuid, IVConfig.CONNECTED_DEVICE_SERIALNUMBER,
            _couponNumber, delegate(VELSALIO.Web.Api.Response res)
            {
                // Any status code whose text contains "20", such as 200 or 201, counts as success.
                if (res.statuscode.ToString().Contains("20"))
                {
                    // Close below runs without waiting for this wallet reply.
                    VELSALIO.Web.Api.GetWallet(Me.Instance.Uuid,
                        IVConfig.CONNECTED_DEVICE_SERIALNUMBER,
                        delegate(VELSALIO.Web.Api.Response a)
                        {
                            // Codes containing "20" or "30" are treated as a wallet reply.
                            // int.Parse throws if the balance text is not an integer. The change
                            // from the old balance is logged before the new balance is stored and
                            // shown.
                            if (a.statuscode.ToString().Contains("20") ||
                                a.statuscode.ToString().Contains("30"))
                            {
                                var credit = int.Parse(a.data["deviceCreditWallet"]["balance"]
                                    .ToString());

                                SingletonMonoBehaviour<IVUserActivityManager>.Instance
                                    .LogCreditChanged(
                                        Me.Instance.Device_CreditBalance,
                                        credit,
                                        $"Register coupon : {credit}", false);

                                Me.Instance.Device_CreditBalance = credit;
                                IVUtil.SetUserCreditUI();
                            }
                            else
                            {
                                Debug.Log(" @[GetWallet] Error code : " +
                                          a.statuscode.ToString());
                            }
                        });
                    
                    Close();
                }
                else
                {
                    // Each failure branch colours the field red, sets a message key, logs the code
                    // and records the failure. 409 and 406 share one key, 408 and 403 have their
                    // own, and any other code gets the server-not-connected key.
                    if (res.statuscode.ToString() == "409" ||
                        res.statuscode.ToString() == "406")
                    {
                        _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                        _input._description.GetComponent<IVLocalizedText>()
                            .UpdateLocalizeKey(
                                "Credit.Coupon.Error.Registered.Number");
                        Debug.Log(" @[Coupon Register] Error code : " +
                                  res.statuscode.ToString());
                        SingletonMonoBehaviour<IVUserActivityManager>.Instance
                            .LogCouponResisterFail(res.statuscode.ToString());
                    }
                    else if (res.statuscode.ToString() == "408")
                    {
                        _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                        _input._description.GetComponent<IVLocalizedText>()
                            .UpdateLocalizeKey(
                                "Credit.Coupon.Error.Registered.Device");
                        Debug.Log(" @[Coupon Register] Error code : " +
                                  res.statuscode.ToString());
                        SingletonMonoBehaviour<IVUserActivityManager>.Instance
                            .LogCouponResisterFail(res.statuscode.ToString());
                    }
                    else if (res.statuscode.ToString() == "403")
                    {
                        _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                        _input._description.GetComponent<IVLocalizedText>()
                            .UpdateLocalizeKey("Credit.Coupon.Error.Invaild.Number");
                        Debug.Log(" @[Coupon Register] Error code : " +
                                  res.statuscode.ToString());
                        SingletonMonoBehaviour<IVUserActivityManager>.Instance
                            .LogCouponResisterFail(res.statuscode.ToString());
                    }
                    else
                    {
                        _input._filed.color = IVUtil.IV_COLOR_ACCENT_RED;
                        _input._description.GetComponent<IVLocalizedText>()
                            .UpdateLocalizeKey(
                                "Network.Server.Error.NotConnected");
                        Debug.Log(" @[Coupon Register] Error code : " +
                                  res.statuscode.ToString());
                        SingletonMonoBehaviour<IVUserActivityManager>.Instance
                            .LogCouponResisterFail(res.statuscode.ToString());
                    }

                    // Brings back OK so the user can change the code and try again.
                    _progress.SetActive(false);
                    _ok.gameObject.SetActive(true);
                    
                }
            });
        
    }
}

/*
 * A small alert with up to two buttons. The first Set overload localizes four keys and keeps both
 * buttons. The second hides the left button and records an alert type that decides what the right
 * button does. Notice and Graphic report true and close, Update opens the store on Android or iOS
 * and reports true while staying open, and any other type does nothing.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using VELSALIO;

public class IVMiniAlertPopup : IVBasePopup
{
    public TMP_Text _title;
    public TMP_Text _description;
    public TMP_Text _leftButtonText;
    public TMP_Text _rightButtonText;
    public Button _leftButton;
    public Button _rightButton;

    public Action<bool> _onFinish;

    /// <summary>
    /// Set only by the second overload. After the first overload alone, it keeps its default value,
    /// and the right button acts on whichever branch that value matches.
    /// </summary>
    IVConfig.AlertType _type;
    public void Set(string title, string description, string leftbuttontext, string rightbuttontext, System.Action<bool> callback)
    {
        _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey(title);
        _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey(description);
        _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(leftbuttontext);
        _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(rightbuttontext);

        _onFinish = callback;
    }

    public void Set(string title, string description, string rightButtonText, IVConfig.AlertType type, System.Action<bool> callback)
    {
        _type = type;

        _leftButton.gameObject.SetActive(false);

        _onFinish = callback;

        if (type == IVConfig.AlertType.Notice)
        {
            _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Alert.Notice.Title");
            // For Notice, title and description are used as literal text joined by two TextMeshPro
            // line breaks, and the heading uses a fixed key.
            _description.text = title + "<br><br>" + description;
            _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(rightButtonText);
        }
        else
        {
            _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey(title);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey(description);
            _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(rightButtonText);
        }
    }

    private void Start()
    {
        _rightButton.onClick.AddListener(() =>
        {
            if (_type == IVConfig.AlertType.Notice)
            {
                _onFinish(true);
                Close();
            }
            else if (_type == IVConfig.AlertType.Graphic)
            {
                _onFinish(true);
                Close();
            }
            else if (_type == IVConfig.AlertType.Update)
            {
                // On other platforms no store is opened, but the callback still runs.
                if (Application.platform == RuntimePlatform.Android)
                {
                    try
                    {
                        // Exceptions from OpenURL are swallowed so the callback below is still
                        // reached.
                        Application.OpenURL(IVConfig.IV_APP_UPDATE_STORE_PATH);
                    }
                    catch (Exception)
                    {}
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    try
                    {
                        Application.OpenURL(IVConfig.IV_APP_UPDATE_STORE_PATH);
                    }
                    catch (Exception)
                    { }
                }
                // The popup is not closed in the Update case.
                _onFinish(true);
            }
        });
        // The left button is visible only after the first overload. It reports false.
        _leftButton.onClick.AddListener(() =>
        {
            _onFinish(false);
            Close();
        });
    }
}

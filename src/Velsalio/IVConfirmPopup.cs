/*
 * A confirmation dialog with two or three buttons. One of the Set overloads fills the title and
 * button labels through IVLocalizedText keys, hides the buttons that overload does not use and
 * stores one callback. Each button click closes the popup and then calls the callback with the
 * popup's GameObject and the button index: 0 for left, 1 for right and 2 for the extra button. The
 * timed overload starts a coroutine that later acts as a left click.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VELSALIO
{
  public class IVConfirmPopup : IVBasePopup
  {
    public TMP_Text _titleText;
    public Button _leftButton;
    public TMP_Text _leftButtonText;
    public Button _rightButton;
    public TMP_Text _rightButtonText;
    public Button _buttonEtc;
    public TMP_Text _etcText;
    /// <summary>
    /// Receives the popup GameObject and the chosen index. It may be null, in which case a click
    /// only closes the popup.
    /// </summary>
    public Action<GameObject, int> _onFinish;
    void Start()
    {
      // The handlers read _onFinish at click time, so Set can run before or after Start.
      _leftButton.onClick.AddListener(() => OnClickLeftButton());
      _rightButton.onClick.AddListener(() => OnClickRightButton());
      // The extra button is optional in the prefab, hence the null-conditional here and in the Set
      // overloads.
      _buttonEtc?.onClick.AddListener(() => OnClickEtc());

    }

    public void OnClickLeftButton()
    {
      Close();
      if (_onFinish != null)
      {
        _onFinish(base.gameObject, 0);
      }
    }

    public void OnClickRightButton()
    {
      Close();
      if (_onFinish != null)
      {
        _onFinish(base.gameObject, 1);
      }
    }

    public void OnClickEtc()
    {
      Close();
      if (_onFinish != null)
      {
        _onFinish(base.gameObject, 2);
      }
    }

    /// <summary>
    /// One-button form: only the left button stays visible, so the callback can only ever see index
    /// 0 from a click.
    /// </summary>
    public void Set(string titleLocalizationKey, string okloclalizationKey, Action<GameObject, int> callback = null)
    {
      _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
      _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okloclalizationKey);

      _rightButton.gameObject.SetActive(false);
      _buttonEtc?.gameObject.SetActive(false);
      _onFinish = callback;
    }

    public void Set(string titleLocalizationKey, string okloclalizationKey, string cancelLocalizationKey, Action<GameObject, int> callback = null)
    {
      _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
      _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okloclalizationKey);
      _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(cancelLocalizationKey);

      _buttonEtc?.gameObject.SetActive(false);
      _onFinish = callback;
    }

    /// <summary>
    /// For example, a timeout of 5 makes the popup act as if the left button were pressed 5 seconds
    /// after Set, reporting index 0.
    /// </summary>
    public void Set(string titleLocalizationKey, string okloclalizationKey, string cancelLocalizationKey, float timeout, Action<GameObject, int> callback = null)
    {
      _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
      _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okloclalizationKey);
      _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(cancelLocalizationKey);

      _buttonEtc?.gameObject.SetActive(false);
      // Starting the coroutine before assigning the callback is harmless, because the coroutine
      // yields on WaitForSeconds before it reads _onFinish.
      StartCoroutine(TimeOut(timeout));
      _onFinish = callback;
    }

    public IEnumerator TimeOut(float time)
    {
      // WaitForSeconds counts scaled time, so a time scale of 0 holds the timeout indefinitely.
      yield return new WaitForSeconds(time);
      OnClickLeftButton();
    }

    /// <summary>
    /// Three-button form. Unlike the other labels, the extra label is set as literal text, not as a
    /// localization key.
    /// </summary>
    public void Set(string titleLocalizationKey, string okloclalizationKey, string cancelLocalizationKey, string etcText, Action<GameObject, int> callback = null)
    {
      _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
      _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okloclalizationKey);
      _rightButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(cancelLocalizationKey);

      _etcText.text = etcText;
      _onFinish = callback;
    }
  }
}

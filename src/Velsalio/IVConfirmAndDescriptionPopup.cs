/*
 * Shows a popup with a title, a description and up to three buttons, and reports which button
 * closed it. Each button handler calls _onFinish with the popup's GameObject and an index (left 0,
 * right 1, extra 2), then closes. Both Set overloads configure a single-button layout with the
 * left button focused.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELSALIO
{
    public class IVConfirmAndDescriptionPopup : IVBasePopup
    {
        public TMP_Text _titleText;
        public Button _leftButton;
        public TMP_Text _leftButtonText;
        public Button _rightButton;
        public TMP_Text _rightButtonText;
        public TMP_Text _description;
        public Button _buttonEtc;
        public TMP_Text _etcText;
        public Action<GameObject, int> _onFinish;

        void Start()
        {
            _leftButton.onClick.AddListener(()=>OnClickLeftButton());
            _rightButton.onClick.AddListener(() => OnClickRightButton());
            // The extra button may be unassigned, so it is reached through the null-conditional
            // operator here and in Set.
            _buttonEtc?.onClick.AddListener(() => OnClickEtc());
        }


        public void OnClickLeftButton()
        {
            // The callback runs before Close; with no callback set, the button just closes the
            // popup.
            if (_onFinish != null)
                _onFinish(gameObject, 0);
            Close();
        }
        public void OnClickRightButton()
        {
            if (_onFinish != null)
                _onFinish(gameObject, 1);
            Close();
        }
        public void OnClickEtc()
        {
            if (_onFinish != null)
                _onFinish(gameObject, 2);
            Close();
        }


        public void Set(string titleLocalizationKey, string descriptionLocalizationkey, string okLocalizationKey, Action<GameObject, int> callback = null)
        {
            _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey(descriptionLocalizationkey);

            _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okLocalizationKey);
            // Hides the right and extra buttons and makes the left one the current EventSystem
            // selection.
            _rightButton.gameObject.SetActive(false);
            _buttonEtc?.gameObject.SetActive(false);

            EventSystem.current.SetSelectedGameObject(_leftButton.gameObject);
            _onFinish = callback;
        }

        public void Set(string titleLocalizationKey, string descriptionLocalizationkey, string okLocalizationKey, string descriptionvalue, Action<GameObject, int> callback = null)
        {
            _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(titleLocalizationKey);
            _description.GetComponent<IVLocalizedText>().UpdateLocalizeKey(descriptionLocalizationkey);
            // Same as the other overload, but also passes descriptionvalue to the localized
            // description text.
            _description.GetComponent<IVLocalizedText>().UpdateValue(descriptionvalue);

            _leftButtonText.GetComponent<IVLocalizedText>().UpdateLocalizeKey(okLocalizationKey);
            _rightButton.gameObject.SetActive(false);
            _buttonEtc?.gameObject.SetActive(false);

            EventSystem.current.SetSelectedGameObject(_leftButton.gameObject);
            _onFinish = callback;
        }

        /// <summary>
        /// Must be started as a coroutine. After time seconds it acts as a left-button click,
        /// reporting index 0 and closing.
        /// </summary>
        public IEnumerator TimeOut(float time)
        {
            yield return new WaitForSeconds(time);
            OnClickLeftButton();
        }
    }
}

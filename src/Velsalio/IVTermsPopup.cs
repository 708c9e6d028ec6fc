/*
 * Shows either the privacy policy or the terms of use. Set activates one panel, selects its
 * content, sets the title key, stores the callback and starts a coroutine. That coroutine resizes
 * the content's parent to the content height at the end of the frame. Close calls the base close
 * and then invokes the stored callback with true.
 */
using VELSALIO.Model;
using UnityEngine;

namespace VELSALIO
{

    public class IVTermsPopup : IVBasePopup
    {
        public UnityEngine.UI.Button _backButton;
        public TMPro.TMP_Text _title;
        public GameObject _privacy;
        public GameObject _privacys_contents;
        public GameObject _terms;
        public GameObject _terms_contents;
        /// <summary>
        /// Set assigns this. Close invokes it, and it stays null if Set was never called.
        /// </summary>
        private System.Action<bool> _onFinish;

        public void Set(bool Privacy, System.Action<bool> callback)
        {
            if (Privacy)
            {
                _privacy.SetActive(true);
                _terms.SetActive(false);
                IVUtil.SetSelectedGameObject(_privacys_contents);
                _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Account.Privacy.Policy");
            }
            else
            {
                _terms.SetActive(true);
                _privacy.SetActive(false);
                IVUtil.SetSelectedGameObject(_terms_contents);
                _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey("Account.TermsOfUse");
            }
            // The resize waits for the coroutine, because the content height is read only after
            // layout for this frame.
            StartCoroutine(InvokeUIset(Privacy));
            _onFinish = callback;
        }

        private void Start()
        {
            _backButton.onClick.AddListener(() => Close());
        }
        /// <summary>
        /// Waits for the end of the frame so the content's size reflects its layout. It then copies
        /// that height to the parent and keeps the parent's width.
        /// </summary>
        System.Collections.IEnumerator InvokeUIset(bool Privacy)
        {

            yield return new WaitForEndOfFrame();
            if (Privacy)
            {
                float _privacys_height = _privacys_contents.GetComponent<RectTransform>().sizeDelta.y;
                _privacys_contents.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(_privacys_contents.transform.parent.GetComponent<RectTransform>().sizeDelta.x, _privacys_height);
            }
            else
            {
                float _terms_height = _terms_contents.GetComponent<RectTransform>().sizeDelta.y;
                _terms_contents.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(_terms_contents.transform.parent.GetComponent<RectTransform>().sizeDelta.x, _terms_height);
            }
        }

        /// <summary>
        /// The base close runs first, then the callback always receives true.
        /// </summary>
        public override void Close()
        {
            base.Close();
            _onFinish?.Invoke(true);
        }


    }
}

/*
 * Links a labelled input field to localisation keys built from its title text, and removes spaces
 * from whatever the user types.
 */
using VELSALIO.Web;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VELSALIO.Model {
    public class IVInputfieldTemplate : MonoBehaviour {
        public TMP_Text _title;
        public TMP_InputField _inputField;
        public Image _filed;
        public TMP_Text _description;
        public string _localizeKey;

        private void Awake() {
            // A title text of "Email" gives Inputfield.email, so the keys become
            // Inputfield.email.Title and Inputfield.email.Placeholder. Both the title and the
            // placeholder need an IVLocalizedText component.
            _localizeKey = "Inputfield." + _title.text.ToLower(); ;
            _title.GetComponent<IVLocalizedText>().UpdateLocalizeKey(_localizeKey + ".Title");
            _inputField.placeholder.GetComponent<IVLocalizedText>().UpdateLocalizeKey(_localizeKey + ".Placeholder");

            InputFieldSetting();

        }

        private void InputFieldSetting() {
            // Removes only the space character; tabs and other whitespace pass through unchanged.
            _inputField.onValueChanged.AddListener((word) => _inputField.text = Regex.Replace(word, " ", string.Empty));
        }
    }
}

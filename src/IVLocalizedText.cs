/*
 * Keeps a TextMeshPro label filled with the localized string for its key, replacing the
 * placeholder [x] with a variable when one is set. It relocalizes whenever the localization
 * manager signals a change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class IVLocalizedText : MonoBehaviour
{
    public string LocalizationKey;
    private TMP_Text _textComp;
    public string variable = string.Empty;
    public string text
    {
        get
        {
            return _textComp.text;
        }
        set
        {
            // Localizes first and then overwrites with the given value. The assigned text stays
            // until the next localization event or key or variable update.
            Localize();
            _textComp.text = value;
        }
    }
    public TMP_FontAsset font
    {
        get
        {
            if (_textComp == null)
            {
                _textComp = GetComponent<TMP_Text>();
            }
            return _textComp.font;
        }
    }
    
    public void Awake()
    {
        // Subscribes in Awake, so only a manager instance that exists by then delivers change
        // events to this label.
        IVLocalizationManager.Instance?.OnLocalizationChanged.
            AddListener(Localize);
        Localize();
    }

    public void OnDestroy()
    {
        IVLocalizationManager.Instance?.OnLocalizationChanged.
            RemoveListener(Localize);
    }

    public void UpdateLocalizeKey(string kstr)
    {
        LocalizationKey = kstr;
        Localize();
    }

    public void UpdateValue(string value)
    {
        variable = value;
        Localize();
    }

    private void Localize()
    {
        if (_textComp == null)
        {
            _textComp = GetComponent<TMP_Text>();
        }

        // Needs the manager instance; like Awake this call skips it when none exists.
        IVLocalizationManager.Instance?.Localize(LocalizationKey, _textComp);
        if (!string.IsNullOrEmpty(variable))
        {
            // Substitutes every [x] in the localized string; "Hole [x]" with variable "3" becomes
            // "Hole 3".
            _textComp.text = _textComp.text.Replace("[x]", variable);
        }
    }
}

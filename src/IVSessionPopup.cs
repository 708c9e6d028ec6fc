/*
 * Shows the result of a session save or load. Set picks the logo and localized title key for the
 * case and puts the given message in the body. Closing plays the menu click sound before the base
 * close.
 */
using UnityEngine;
using UnityEngine.UI;
using VELSALIO;
using UnityEngine.Networking;
using LightBuzz;
using TMPro;

public class IVSessionPopup : IVBasePopup
{
    [SerializeField]
    private Sprite[] _logos;
    [SerializeField]
    private Image _logoImage;
    [SerializeField]
    private TMP_Text _titleText;
    [SerializeField]
    private TMP_Text _contentText;
    [SerializeField]
    private Button _OKButton;


    // Start is called before the first frame update
    void Start()
    {
        _OKButton?.onClick.AddListener(Close);
    }

    public void Set(bool isSave, string message)
    {
        if (isSave)
        {
            // Logo index 0 is used for save and index 1 for load, so _logos needs at least two
            // sprites.
            _logoImage.sprite = _logos[0];
            _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("GameSetting.Save_Session");
        }
        else
        {
            _logoImage.sprite = _logos[1];
            _titleText.GetComponent<IVLocalizedText>().UpdateLocalizeKey("GameSetting.Load_Session");
        }


        _contentText.text = message;
    }

    public override void Close()
    {
        IVSoundHelper.PlayMenuClick();
        base.Close();
    }
}

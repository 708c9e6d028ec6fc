/*
 * Shows one notice's title and content, and OK closes it. Close plays a click before the base
 * close.
 */
using UnityEngine;
using VELSALIO;
using TMPro;
using UnityEngine.UI;

using UnityEngine;
using BestHTTP;
using VELSALIO;
using UnityEngine.UI;
using UnityEngine.Networking;

public class IVNoticePopup : IVBasePopup
{
    [SerializeField]
    private TMP_Text _title;
    [SerializeField]
    private TMP_Text _content;

    [SerializeField]
    private Button _OKButton;

    void Start()
    {
        _OKButton.onClick.AddListener(Close);
    }

    public void Setup(IVNoticeManager.NoticeData data)
    {
        _title.text = data.title;
        _content.text = data.content;
    }

    /// <summary>
    /// Every close through this override, including the OK button, plays the click sound first.
    /// </summary>
    public override void Close()
    {
        IVSoundHelper.PlayMenuClick();
        base.Close();
    }

}

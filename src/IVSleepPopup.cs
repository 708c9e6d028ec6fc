/*
 * Shows the current short time in the title every frame and closes when its own Button is clicked.
 * After the base close it runs the action passed to Set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IVSleepPopup : VELSALIO.IVBasePopup
{
    public TMP_Text _titleText;
    public TMP_Text _subText;
    Action _onFinish;

    public void Set(Action callback)
    {
        _onFinish = callback;
    }

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(Close);
    }

    public override void Update()
    {
        base.Update();
        _titleText.text = DateTime.Now.ToShortTimeString();

    }

    public override void Close()
    {
        base.Close();
        _onFinish();
    }
}

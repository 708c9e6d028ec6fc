/*
 * Asks a yes/no question, reports the answer through the callback given to Set, then closes; Set
 * must run before either button is clicked, since the callback is invoked directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using VELSALIO;

public class IVBluetoothDisconnectPopup : IVBasePopup
{
    public Button _yes;
    public Button _no;

    public Action<bool> _onFinish;

    public void Set(Action<bool> callback)
    {

        this._onFinish = callback;
    }

    private void Start()
    {

        _yes.onClick.AddListener(() =>
        {
            _onFinish(true);
            Close();
        });

        _no.onClick.AddListener(() =>
        {

            _onFinish(false);
            Close();
        });
    }
}

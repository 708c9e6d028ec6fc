/*
 * An informational popup whose only control is Back. Close is overridden to invoke the callback
 * from Set with true after the base close, so closing by any route reports true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VELSALIO.Model;
using System.Runtime.CompilerServices;

namespace VELSALIO
{
  public class IVEmailVerificationPopup : IVBasePopup
  {
    private Action<bool> _onFinish;
    public Button _backButton;

    public void Set(Action<bool> callback)
    {
      _onFinish = callback;
    }

    void Start()
    {
      _backButton.onClick.AddListener(() => { Close(); });
    }

    public override void Close()
    {
      base.Close();
      if (_onFinish != null)
      {
        _onFinish(true);
      }
    }
  }
}

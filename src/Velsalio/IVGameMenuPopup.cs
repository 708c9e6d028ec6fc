/*
 * An in-game menu. Its buttons close it, open the in-game settings popup with an empty callback,
 * return to the home scene, toggle the test-mode UI, and save or load shot sessions through the
 * scene's IVShotLogger. Save and load show their result message in a session popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VELSALIO
{
  public class IVGameMenuPopup : IVBasePopup
  {
    #region Editor

    public Button _closeButton;
    public Button _switchModeButton;
    public Button _editDataButton;
    public Button _exportDataButton;
    public Button _editSettingButton;
    public Button _backToHomeButton;

    #endregion

    void Start()
    {
      _closeButton.onClick.AddListener(Close);

      _editSettingButton.onClick.AddListener(() =>
      {
        IVUtil.ShowSettingInGamePopup(() =>
        {

        });

      });

      _backToHomeButton.onClick.AddListener(() =>
      {
        // Set first, so that the landing page is HOME_SCENE when the move delegate is invoked.
        IVConfig._landingPage = IVConfig.LANDINGPAGE.HOME_SCENE;
        IVUtil.IVMoveToLandingPageDelegate();
      });

      //mode button
      _switchModeButton.onClick.AddListener(() =>
      {
        // Does nothing if no object named "Test Mode UI" exists or that object lacks IVTestMode.
        GameObject.Find("Test Mode UI")?.GetComponent<IVTestMode>()?.ActiveButton();
      });

      _exportDataButton.onClick.AddListener(() =>
      {
        // The flag passed to ShowSessionPopup is true for a save result and false for the load
        // result below.
        FindObjectOfType<IVShotLogger>().SaveSession("Session.csv", message => IVUtil.ShowSessionPopup(true, message));
      });

      _editDataButton.onClick.AddListener(() =>
      {
        FindObjectOfType<IVShotLogger>().LoadSession("", message => IVUtil.ShowSessionPopup(false, message));
      });

    }
  }
}

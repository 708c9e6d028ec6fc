/*
 * Lets the host choose multiplayer room settings and create a network channel from them. Start
 * binds each IVSettingOption to one game setting and wires the buttons. OnCreateRoom then reads
 * the current values back through IVUtil.GetGameSetting, packs them into the channel name and asks
 * TNManager to create the channel. The callback from Set reports true after a create request and
 * false after Back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VELSALIO
{
  public class IVCreateAGamePopup : IVBasePopup
  {
    public TMP_Text _title_text;
    public IVSettingOption _numOfPlayers_setting;
    public IVSettingOption _numOfHoles_setting;
    public IVSettingOption _course_setting;
    public IVSettingOption _greenSpeed_setting;
    public IVSettingOption _password_setting;
    public IVSettingOption _strokePoint_setting;

    public Button _continue_button;
    public Button _back_button;

    /// <summary>
    /// Assigned only by Set, and both buttons invoke it without a null check, so Set must be called
    /// before either button is used.
    /// </summary>
    private Action<bool> _onFinish;

    public void Set(Action<bool> callback)
    {
      _onFinish = callback;
    }

    private void Start()
    {
      _back_button.onClick.AddListener(() =>
      {
        _onFinish(false);
        Close();
      });

      _numOfPlayers_setting.Set(IVGameSetting.GameSettingEnum.Number_of_players__mt);
      _numOfHoles_setting.Set(IVGameSetting.GameSettingEnum.Number_of_holes);
      _course_setting.Set(IVGameSetting.GameSettingEnum.Course);
      _greenSpeed_setting.Set(IVGameSetting.GameSettingEnum.Green_speed);
      _password_setting.Set(IVGameSetting.GameSettingEnum.Password);
      _strokePoint_setting.Set(IVGameSetting.GameSettingEnum.Stroke_point);

      _continue_button.onClick.AddListener(OnCreateRoom);

    }

    public void OnCreateRoom()
    {
      Debug.Log("Multiplay: OnMapSelectedMessage-------------: ");
      int numOfPlayer = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_players__mt);
      string message = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Password)?.ToString();
      // Fewer than two players aborts quietly: no channel request, no callback, and the popup
      // stays open.
      if (numOfPlayer < 2)
      {
        Debug.Log("Cancell creating game....");
        return;
      }

      string holes = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Number_of_holes).ToString();
      // The name uses the Area and Place settings here, not the Course setting bound in Start.
      string course = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Area).ToString();
      string place = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Place).ToString();
      string greenspeed = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Green_speed).ToString();
      string strokepoint = IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Stroke_point).ToString();
      // For example, 18 holes, area A, place P, green speed 3 and stroke point 1 give
      // "holes=18;area=A;place=P;greenspeed=3;strokePoint=1".
      string channelName = string.Format("holes={0};area={1};place={2};greenspeed={3};strokePoint={4}", holes, course, place, greenspeed, strokepoint);

      Debug.LogWarning("Trying to create channel:" + channelName);
      // The player count and the password setting's text go with the channel name in this request.
      TNet.TNManager.CreateChannel(channelName, false, numOfPlayer, message, true);

      // The callback fires as soon as the request is sent, not once the channel exists.
      _onFinish(true);
      Close();
    }
  }
}

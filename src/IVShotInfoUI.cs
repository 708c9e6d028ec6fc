/*
 * Shows six shot values from the IVGameData delegate, which is subscribed in Start and removed in
 * OnDestroy. It also animates the panel: After_Shot plays Highlighted and Shot_Done plays
 * Highlighted_reverse. Events are ignored while the object is inactive in the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// IVShotInfoUI
/// </summary>
public class IVShotInfoUI : MonoBehaviour
{
    public TMP_Text _gameData1_text;
    public TMP_Text _gameData2_text;
    public TMP_Text _gameData3_text;
    public TMP_Text _gameData4_text;
    public TMP_Text _gameData5_text;
    public TMP_Text _gameData6_text;

    /// <summary>
    /// Must hold at least six texts in the order of _gameDataList, from ball speed at index 0 to
    /// spin axis at index 5. Values are shown with N1 and must arrive as boxed floats.
    /// </summary>
    public List<TMP_Text> _gameData_value;

    List<IVGameData.GameDataEnum> _gameDataList;

    private Animator _animator;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _gameDataList = new List<IVGameData.GameDataEnum>()
        {
            IVGameData.GameDataEnum.Ball_speed,
            IVGameData.GameDataEnum.Club_speed,
            IVGameData.GameDataEnum.Impact_angle,
            IVGameData.GameDataEnum.Launch_angle,
            IVGameData.GameDataEnum.Spin_rate,
            IVGameData.GameDataEnum.Spin_axis,
        };

        IVGameData._gameDataDelegate += this.GameDataEvent;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= this.GameDataEvent;
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        if (key == IVGameData.GameDataEnum.After_Shot)
        {
            _animator.Play("Highlighted");

        }
        else if (key == IVGameData.GameDataEnum.Shot_Done)
        {
            _animator.Play("Highlighted_reverse");
        }


        var index = _gameDataList.FindIndex(x => x == key);

        if (index != -1)
        {
            _gameData_value[index].text = ((float)value).ToString("N1");
        }
    }
}

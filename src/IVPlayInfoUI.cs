/*
 * Listens for game data: clears the apex, carry and run displays after each shot, records that a
 * shot finished, and hides itself when the game ends.
 */
using UnityEngine;
using TMPro; //only inspector
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IVPlayInfoUI : MonoBehaviour
{
    public IVGameDataUI _apexData;
    public IVGameDataUI _CarryData;
    public IVGameDataUI _RunData;

    bool _invisible;

    private void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    // Start is called before the first frame update
    void Start()
    {
        _invisible = true;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        try
        {
            switch (key)
            {
                case IVGameData.GameDataEnum.After_Shot:
                    _apexData.ClearData();
                    _CarryData.ClearData();
                    _RunData.ClearData();
                    break;

                case IVGameData.GameDataEnum.Shot_Done:
                    _invisible = false;
                    break;

                case IVGameData.GameDataEnum.Mqtt_ReadyZone:
                    // The value is cast to ReadyZoneData; another type throws an invalid cast that
                    // the catch below does not handle.
                    ReadyZoneData _rd = (ReadyZoneData)value;
                    break;

                case IVGameData.GameDataEnum.Game_End:
                    // The subscription lives until OnDestroy, so events after deactivation still
                    // reach this handler.
                    gameObject.SetActive(false);
                    break;
            }
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e);
            IVGameData._gameDataDelegate -= GameDataEvent;
        }
    }

    private bool SceneName_DrivingOrNearPinData()
    {
        // True only for the three data-mode scenes, matched by exact name.
        if (SceneManager.GetActiveScene().name == "DrivingRangeDataMode" ||
            SceneManager.GetActiveScene().name == "NearPinDataMode" ||
            SceneManager.GetActiveScene().name == "PuttingDataMode")
        {
            return true;
        }

        return false;
    }
}

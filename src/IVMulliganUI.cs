/*
 * Shows the mulligan button and count: the button appears when the setup message carries 1 and
 * hides after each shot, its click calls the game system's mulligan, and the count refreshes
 * whenever the active player changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVMulliganUI : MonoBehaviour
{
    public IVGameSystem _ivGameSystem;
    public GameObject _parentUI;
    public TMP_Text _countText;

    private void Awake()
    {
        // Subscribed in Awake so events arriving before Start are handled.
        IVGameData._gameDataDelegate += GameSettingDelegateEvent;
        IVGameUI._gameUIDelegate += GameUIEvent;
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameSettingDelegateEvent;
        IVGameUI._gameUIDelegate -= GameUIEvent;
    }

    // Start is called before the first frame update
    void Start()
    {
        _parentUI.GetComponent<Button>().onClick.AddListener(_ivGameSystem.UseMulligan);
    }

    private void GameSettingDelegateEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                _parentUI.SetActive(false);
                break;
            case IVGameData.GameDataEnum.Mqtt_Setup:
                _parentUI.SetActive(((int)value == 1));
                break;
        }
    }

    void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        if (key == IVGameUI.GameUIEnum.ChangePlayer)
        {
            // The value must be an IVPlayerInfoSO; any other type throws an invalid cast.
            IVPlayerInfoSO infoSO = (IVPlayerInfoSO)value;
            _countText.text = infoSO.mulligan.ToString();
        }
    }
}

/*
 * Adds a game data handler in Awake and removes it in OnDestroy; the handler's body is empty.
 */
using UnityEngine;

public class IVHintUI : MonoBehaviour
{
    public TMPro.TMP_Text _value;

    private void Awake()
    {
        IVGameData._gameDataDelegate += GameDataDelegateEvnet;
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataDelegateEvnet;
    }

    private void GameDataDelegateEvnet(IVGameData.GameDataEnum key, object value)
    {

    }
}

/*
 * Clears the apex, carry and run readouts after each shot; a null reference while clearing logs a
 * warning and unsubscribes, so the handler stops running for good.
 */
using UnityEngine;

public class IVPlayInfo3 : MonoBehaviour
{
    public IVPlayInfoValueItem _apexData;
    public IVPlayInfoValueItem _CarryData;

    public IVPlayInfoValueItem _RunData;

    private void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        // Items cleared before the failing one stay cleared.
        try
        {
            if (key == IVGameData.GameDataEnum.After_Shot)
            {
                _apexData.ClearData();
                _CarryData.ClearData();
                _RunData.ClearData();
            }
        }
        catch (System.NullReferenceException e)
        {
            Debug.LogWarning(e);
            IVGameData._gameDataDelegate -= GameDataEvent;
        }
    }
}

/*
 * Shows one game data entry as a title plus a live value with its unit. SetGameData picks the
 * entry, fills both texts from IVUtil, and hooks GameDataEvent onto the static IVGameData
 * delegate, which then rewrites the value whenever that entry changes; OnDestroy unhooks it.
 * Field_Layer values arrive as an int and are shown as a surface name, every other entry as a
 * float formatted with _format.
 */
using UnityEngine;

public class IVGameData3DTexts : MonoBehaviour
{
    public IVGameData.GameDataEnum _gamedataEnum;
    public DynamicTextElement _title;
    public DynamicTextElement _value;

    public string _format;

    /// <summary>
    /// Subscribes once; calling this again replaces the earlier subscription rather than adding
    /// another, so OnDestroy removes the only subscription.
    /// </summary>
    public void SetGameData(IVGameData.GameDataEnum gamedataEnum, string format="N1")
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameData._gameDataDelegate += GameDataEvent;

        _gamedataEnum = gamedataEnum;
        _format = format;
        _title.Text = IVUtil.GetGameDataName(_gamedataEnum);
        _value.Text = IVUtil.GetGameData(_gamedataEnum).ToString(_format) + IVUtil.GetGameDataUnitName(_gamedataEnum);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, System.Object value)
    {
        if (_gamedataEnum == key)
        {
            if (key == IVGameData.GameDataEnum.Field_Layer)
            {
                // The event value must be a boxed int here; unboxing any other type throws
                // InvalidCastException.
                _value.Text = MaskTagToName((int)value);
            }
            else
            {
                _value.Text = ((float)value).ToString(_format) + IVUtil.GetGameDataUnitName(_gamedataEnum);
            }
        }
    }

    string MaskTagToName(int mask)
    {
        if (mask == 0) return "Tee";
        if (mask == 1) return "Fairway";
        if (mask == 2) return "Green";
        if (mask == 3) return "Rough";
        if (mask == 4) return "RoughHeavy";
        if (mask == 5) return "Apron";
        if (mask == 6) return "Bunker";
        if (mask == 7) return "Tree";
        if (mask == 8) return "Water";
        if (mask == 9) return "Road";
        if (mask == 10) return "Structure";

        // Any mask outside 0 to 10, including negatives, shows as Green.
        return "Green";
    }
}

/*
 * Provides slider ranges, slider steps and unit labels for game setting keys, and converts metre
 * distances and metre-per-second speeds into whatever unit the current game settings select. Most
 * methods read Distance_unit or Speed_unit through GetGameSetting on every call and keep no state,
 * so their output changes as soon as the setting changes. Distance text goes from
 * GetDistanceUIText through ConvertMeterToCurrentUnitSetting to ConvertMeterToYardOrFeet, and
 * speed text goes from GetSpeedUIText to ConvertMsToMph. GetGameSettingUnitName takes the label
 * list from GetGameSettingUnitList and picks an entry using the matching unit setting.
 */
using UnityEngine;
using System.Collections.Generic;
using static IVGameSetting;
using System;
using UnityEngine.Rendering;

public sealed partial class IVUtil
{
    /// <summary>
    /// Returns a (min, max) pair for each key that has a slider; keys without a case get (-1, -1).
    /// Only the point-distance keys read other settings, so their ranges shift as those settings
    /// change.
    /// </summary>
    public static System.ValueTuple<int, int> GetGameSettingRange(GameSettingEnum key)
    {

        switch (key)
        {
            case GameSettingEnum.Wind_speed:
                return (0, 10);
            case GameSettingEnum.Wind_direction:
                return (0, 4);
            case GameSettingEnum.Air_pressure:
                return (0, 10);
            case GameSettingEnum.Number_of_holes:
                return (9, 18);
            case GameSettingEnum.Number_of_players__gm:
                return (1, 4);
            case GameSettingEnum.Number_of_players__mt:
                return (2, 4);
            case GameSettingEnum.Floor:
                return (0, 1);
            case GameSettingEnum.Distance_Mode__pt:
                return (0, 1);
            case GameSettingEnum.Distance_Min__pt:
                // The minimum and maximum point distances bound each other through their current
                // values. For example, with the max at 8 the min range is (2, 8), and with the min
                // then set to 5 the max range is (5, 15). The int cast drops any fractional part
                // of the stored setting.
                return (2, (int)GetGameSetting(GameSettingEnum.Distance_Max__pt));
            case GameSettingEnum.Distance_Max__pt:
                return ((int)GetGameSetting(GameSettingEnum.Distance_Min__pt), 15);
            case GameSettingEnum.Distance_Fixed__pt:
                return (2, 15);
            case GameSettingEnum.Distance_Mode__np:
                return (0, 1);
            case GameSettingEnum.Distance_Min__np:
                // The min and max np distances work the same way as the pt pair, but between 30
                // and 120.
                return (30, (int)GetGameSetting(GameSettingEnum.Distance_Max__np));
            case GameSettingEnum.Distance_Max__np:
                return ((int)GetGameSetting(GameSettingEnum.Distance_Min__np), 120);
            case GameSettingEnum.Distance_Fixed__np:
                return (30, 140);
            case GameSettingEnum.Slope:
                // Slope and Slant are the only ranges that go below zero, running from -2 to 2.
                return (-2, 2);
            case GameSettingEnum.Slant:
                return (-2, 2);
            case GameSettingEnum.Club_Type:
                return (0, 1);
            case GameSettingEnum.Ball_trajectory:
                return (0, 1);
            case GameSettingEnum.Camera:
                return (0, 1);
            case GameSettingEnum.Handed:
                return (0, 1);
            case GameSettingEnum.Driver:
                return (120, 320);
            case GameSettingEnum.Wood_3:
                return (150, 250);
            case GameSettingEnum.Wood_5:
                return (140, 240);
            case GameSettingEnum.Util_3:
                return (130, 230);
            case GameSettingEnum.Util_5:
                return (120, 220);
            case GameSettingEnum.Iron_4:
                return (110, 210);
            case GameSettingEnum.Iron_5:
                return (100, 200);
            case GameSettingEnum.Iron_6:
                return (90, 190);
            case GameSettingEnum.Iron_7:
                return (80, 180);
            case GameSettingEnum.Iron_8:
                return (70, 170);
            case GameSettingEnum.Iron_9:
                return (60, 160);
            case GameSettingEnum.Pw:
                return (50, 130);
            case GameSettingEnum.Gw:
                return (30, 110);
            case GameSettingEnum.Sw:
                return (10, 90);
            // The fallback also covers wood_4, Iron_3, Util_4 and Putter, even though those keys
            // have units and steps further down.
            default:
                return (-1, -1);
        }

    }

    /// <summary>
    /// Looks up a fixed table of exact strings. Only ft has entries, and yd or any other unit
    /// returns an empty string. Matching is exact text comparison, so "2" or "2.00" also return an
    /// empty string even though "2.0" matches.
    /// </summary>
    public static string GetChangedDistance(string distance, GameSettingEnum unit)
    {
        string result = "";
        switch (unit)
        {
            case GameSettingEnum.yd:
                break;
            case GameSettingEnum.ft:
                if(distance == "2.0")
                {
                    result = "7";
                }
                if(distance == "2.4")
                {
                    result = "8";
                }
                if(distance == "2.7")
                {
                    result = "9";
                }
                if(distance == "3.0")
                {
                    result = "10";

                }
                if(distance == "3.3")
                {
                    result = "11";
                }
                if(distance == "3.6")
                {
                    result = "12";
                }
                if(distance == "3.9")
                {
                    result = "13";
                }
                

                break;
        }
        return result;
    }

    /// <summary>
    /// 輸入的長度是英尺，將英尺拆成英尺後面的小數點（英寸和英分）
    /// </summary>
    public static void ConvertFt2Inch(float ft, out int ift, out int iin)
    {
        // Truncates toward zero, which gives whole feet, and then twelve times the fraction, also
        // truncated, which gives inches. For example, 3.75 gives 3 and 9, while -1.5 gives -1 and
        // -6. Float rounding can lose an inch: 2.9999 gives 2 and 11.
        ift = (int)ft;
        iin = (int)(12 * (ft - ift));
    }

    /// <summary>
    /// 輸入的長度是英尺，將英尺拆成英尺後面的小數點（英寸和英分）
    /// </summary>
    public static string ConvertFt2InchUnit(float ft, out int ift, out int iin)
    {
        ConvertFt2Inch(ft, out ift, out iin);

        // Produces text such as 3'9" from the two out values, which the caller also receives.
        return string.Format("{0}'{1}\"", ift, iin);
    }

    /// <summary>
    /// 輸入的長度是英尺，將英尺拆成英尺後面的小數點（英寸和英分）-> 英尺＇英寸＇＇
    /// </summary>
    public static string ConvertFt2InchUnit2(float ft, out int ift, out int iin)
    {
        ConvertFt2Inch(ft, out ift, out iin);
        string finTemp = string.Empty;
        // Pads inches below 10 with a leading space, so 3' 9" and 3'10" have the same width.
        // Negative inches are also below 10 and get the space.
        if (iin < 10)
        {
            finTemp = " " + iin.ToString();
        }
        else
        {
            finTemp = iin.ToString();
        }

        return string.Format("{0}'{1}\"", ift, finTemp);
    }

    /// <summary>
    /// The toUnit argument is not used; the Speed_unit setting alone decides the output. Index 0
    /// returns the input in m/s, index 1 converts it, and any other index also returns the input
    /// unchanged.
    /// </summary>
    public static float ConvertMsToMph(float meterPerSec, GameSettingEnum toUnit)
    {
        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Speed_unit);

        float mph = meterPerSec;

        switch (showIndex)
        {
            case 0:
                break;
            case 1:
                // 每秒0.44704公尺转化为每小時1.60934公里
                mph = meterPerSec*3600/1000/1.60934f;
                break;

            default:
                break;
        }

        
        return mph;
    }

    /// <summary>
    /// 在預選好的單位裡（在這就是遊戲設定），輸入公尺並轉成對應的值
    /// </summary>
    /// <param name="meter"></param>
    /// <param name="toUnit"></param>
    /// <returns></returns>
    public static float ConvertMeterToYardOrFeet(float meter, GameSettingEnum toUnit)
    {
        //local var

        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);

        // Starting from the input means that index 0, an unknown index, or a toUnit this index
        // does not handle all return metres.
        float cur = meter;

        switch (showIndex)
        {
            case 0:
                break;
            case 1:
                if (toUnit == GameSettingEnum.yd)
                {
                    // A yard is 0.9144 m, so 100 m becomes about 109.36 yd.
                    cur = meter / 0.9144f;
                }
                else if (toUnit == GameSettingEnum.ft)
                {
                    // A foot is 0.3048 m, so 3 m becomes about 9.84 ft.
                    cur = meter / 0.3048f;
                }
                break;
            // Index 2 converts only to yards; a ft request falls through and stays in metres.
            case 2:
                if (toUnit == GameSettingEnum.yd)
                {
                    cur = meter / 0.9144f;
                }
                break;
        }
        return cur;
    }

    /// <summary>
    /// 回傳傳入的單位值轉換成當前的遊戲用單位，若不需轉換，則回傳自己
    /// </summary>
    /// <param name="meter"></param>
    /// <param name="isPutt"></param>
    /// <returns></returns>
    public static float ConvertMeterToCurrentUnitSetting(float meter, bool isPutt = false)
    {
        //local var

        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);

        // Index 1 uses feet for putts and yards for everything else, index 2 always uses yards,
        // and any other index keeps metres. For example, a 2 m putt under index 1 becomes about
        // 6.56 ft.
        if (showIndex == 1 && isPutt)
        {
            return ConvertMeterToYardOrFeet(meter, GameSettingEnum.ft);
        }
        else if (showIndex == 1 && !isPutt)
        {
            return ConvertMeterToYardOrFeet(meter, GameSettingEnum.yd);
        }
        else if (showIndex == 2)
        {
            return ConvertMeterToYardOrFeet(meter, GameSettingEnum.yd);
        }

        //Default 公尺
        return meter;
    }

    /// <summary>
    /// 用長度，取回遊戲單位顯示
    /// </summary>
    /// <param name="meter"></param>
    /// <param name="isPutt"></param>
    /// <param name="MFormat"></param>
    /// <param name="FtFormat"></param>
    /// <param name="YdFormat"></param>
    /// <returns></returns>
    public static string GetDistanceUIText(float meter, bool isPutt = false, string MFormat= "N1", string FtFormat = "N0", string YdFormat="N1")
    {
        // The branches below repeat the unit choice made inside ConvertMeterToCurrentUnitSetting,
        // so the suffix matches the unit the number was converted to. Changing one without the
        // other would mislabel values.
        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);

        float m = ConvertMeterToCurrentUnitSetting(meter, isPutt);


        if (showIndex == 1 && isPutt)
        {
            // The N formats use the current culture's group and decimal separators, so 1234.5
            // formatted with N1 shows as 1,234.5 under an English culture.
            return m.ToString(FtFormat) + " ft";
        }
        else if (showIndex == 1 && !isPutt)
        {
            return m.ToString(YdFormat) + " yd";
        }
        else if (showIndex == 2)
        {
            return m.ToString(YdFormat) + " yd";
        }
        else if (showIndex == 0 && isPutt)
        {
            // Metric putts always use two decimals and ignore MFormat, so 1.234 shows as "1.23 m".
            return m.ToString("N2") + " m";
        }

        return m.ToString(MFormat) + " m";
    }

    /// <summary>
    /// The current wind speed setting as speed text.
    /// </summary>
    public static string GetSpeedUIText()
    {
        // Treats the stored Wind_speed setting as metres per second and formats it with the
        // default N1.
        return GetSpeedUIText((float)IVUtil.GetGameSetting(GameSettingEnum.Wind_speed));
    }

    public static string GetSpeedUIText(float ms, string format = "N1")
    {
        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Speed_unit);

        // The second argument has no effect, because ConvertMsToMph reads Speed_unit itself.
        float mph = ConvertMsToMph(ms, GameSettingEnum.Speed_unit);

        if (showIndex == 0)
        {
            // Speed labels have no space before the unit, unlike the distance texts.
            return mph.ToString(format) + "m/s";
        }

        return mph.ToString(format) + "mph";
    }

    /// <summary>
    /// 取得2維的兩點距離，個人理解：取得正投影的距離，另外，用來運算可愛的地方，原本範例是playableArea，使用時，記得額外處理Y
    /// </summary>
    /// <param name="leftHand"></param>
    /// <param name="rightHand"></param>
    /// <returns></returns>
    public static float Get2DDistance(Vector3 leftHand, Vector3 rightHand)
    {

        // Drops y and measures in the x–z plane, which is the ground plane when y is up. For
        // example, (0,5,0) and (3,0,4) are 5 apart.
        Vector2 v1 = new Vector2(leftHand.x, leftHand.z);
        Vector2 v2 = new Vector2(rightHand.x, rightHand.z);

        return Vector2.Distance(v1, v2);
    }

    /// <summary>
    /// 傳入兩個位置計算水洞深度(不會转换成码)
    /// </summary>
    /// <param name="holePos"></param>
    /// <param name="ballPos"></param>
    /// <returns></returns>
    public static float GetHolecupHeight(UnityEngine.Vector3 holePos, UnityEngine.Vector3 ballPos)
    {

        // Compares the hole's y with the bottom of the ball, which is the ball centre minus
        // IV_BALL_RADIUS. The result is positive when the hole point is above the ball's bottom.
        // It stays in world units and is not converted to the current unit.
        return holePos.y - (ballPos.y - IV_BALL_RADIUS);
    }


    public static float ConvertFeetToMeter(float ft)
    {
        // Multiplies by the same factor that ConvertMeterToYardOrFeet divides by, so a round trip
        // returns the input apart from float rounding.
        return ft * 0.3048f;
    }

    public static float ConvertYardToMeter(float yd)
    {
        return yd * 0.9144f;
    }


    public static string AttachUnitNameToValue(float meter, GameSettingEnum toUnit)
    {
        
        //可以用來判斷要顯示什麼的值
        int showIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);
        // This default is kept for index 0, and for index 1 with a toUnit other than yd or ft. In
        // both cases ConvertMeterToYardOrFeet returns metres, so the " m" label matches the value.
        string ret = ConvertMeterToYardOrFeet(meter, toUnit).ToString("N1") + " m";

        switch (showIndex)
        {
            case 0:
                break;
            case 1:
                if (toUnit == GameSettingEnum.yd)
                {
                    ret = ConvertMeterToYardOrFeet(meter, toUnit).ToString("N1") + " yd";
                }
                else if (toUnit == GameSettingEnum.ft)
                {
                    ret = ConvertMeterToYardOrFeet(meter, toUnit).ToString("N1") + " ft";
                }
                break;
            case 2:
                // Index 2 is always labelled yd, even when toUnit is ft. ConvertMeterToYardOrFeet
                // leaves a ft request in metres under this index, so the value is converted as yd.
                ret = ConvertMeterToYardOrFeet(meter, GameSettingEnum.yd).ToString("N1") + " yd";
                break;
        }


        return ret;
    }

    /// <summary>
    /// 取角度符號
    /// </summary>
    /// <returns></returns>
    public static string GetAngleSymbol()
    {
        return "°";
    }

    /// <summary>
    /// 取角度 (兩位置)
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public static float GetAngle(Vector2 from, Vector2 to)
    {
        Vector2 delta = to - from;
        // Atan2 of the y and x differences gives degrees in the range -180 to 180, measured
        // counter-clockwise from +x. For example, (0,0) to (0,1) gives 90 and (0,0) to (-1,0)
        // gives 180, and two equal points give 0.
        return Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Builds a new list on each call, and returns null for any key without a case. Each label
    /// starts with a space so it can be appended straight after a number.
    /// </summary>
    public static List<string> GetGameSettingUnitList(GameSettingEnum key)
    {
        List<string> result = null;

        switch (key)
        {
            //Distance
            case GameSettingEnum.Distance:
                result = new List<string>() { " m" };
                break;
            //Speed
            case GameSettingEnum.Speed_unit:
                result = new List<string>() { " m/s" , " mph"};
                break;
            //Temperature
            case GameSettingEnum.Temperature:
            case GameSettingEnum.Temperature_unit:
                result = new List<string>() { " ℃", " ℉" };
                break;
            //Angle
            case GameSettingEnum.angle:
                result = new List<string>() { " deg" };
                break;
            //Spin Type
            case GameSettingEnum.Spin_type:
                result = new List<string>() { " rpm" };
                break;
            //Wind Speed
            case GameSettingEnum.Wind_speed:
                result = new List<string>() { " m/s", " mph" };
                break;
            case GameSettingEnum.Number_of_holes:
                // These single labels come from Localize, so their text follows the current
                // localisation rather than a fixed string.
                result = new List<string>() { Localize("GameSetting.Number_of_holes_unit") };
                break;
            case GameSettingEnum.Number_of_players__gm:
            case GameSettingEnum.Number_of_players__mt:
                result = new List<string>() { Localize("GameSetting.Number_of_players_unit") };
                break;
            //Distance Unit
            case GameSettingEnum.Distance_unit:
            case GameSettingEnum.Distance_Min__np:
            case GameSettingEnum.Distance_Max__np:
            case GameSettingEnum.Distance_Fixed__np:
            case GameSettingEnum.Distance_Min__ap:
            case GameSettingEnum.Distance_Max__ap:
            case GameSettingEnum.Distance_Min__pt:
            case GameSettingEnum.Distance_Max__pt:
            case GameSettingEnum.Distance_Fixed__pt:
            case GameSettingEnum.Driver:
            case GameSettingEnum.Wood_3:
            case GameSettingEnum.wood_4:
            case GameSettingEnum.Wood_5:
            case GameSettingEnum.Util_3:
            case GameSettingEnum.Util_4:
            case GameSettingEnum.Util_5:
            case GameSettingEnum.Iron_3:
            case GameSettingEnum.Iron_4:
            case GameSettingEnum.Iron_5:
            case GameSettingEnum.Iron_6:
            case GameSettingEnum.Iron_7:
            case GameSettingEnum.Iron_8:
            case GameSettingEnum.Iron_9:
            case GameSettingEnum.Pw:
            case GameSettingEnum.Gw:
            case GameSettingEnum.Sw:
            case GameSettingEnum.Putter:
                // The order m, yd, ft is indexed by position in GetGameSettingUnitName, which only
                // ever picks entry 0 or 1.
                result = new List<string>() { " m", " yd", " ft" };
                break;
        }

        return result;
    }

    public static string GetGameSettingUnitName(GameSettingEnum key) 
    {
        // Keys without a list return null before the switch. Angle has a list, but its case breaks
        // and reaches the final null.
        List<string> unitList = GetGameSettingUnitList(key);

        if (unitList == null)
        {
            return null;
        }

        switch (key)
        {
            //Speed
            case GameSettingEnum.Wind_speed:
            case GameSettingEnum.Speed_unit:
                {
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Speed_unit);
                    // The bounds check turns an out-of-range unit setting into null instead of an
                    // index exception. The two temperature keys below use the same pattern with
                    // Temperature_unit.
                    if (unitIndex < 0 || unitIndex >= unitList.Count)
                    {
                        return null;

                    }
                    return unitList[unitIndex];
                }
            //Temperature
            case GameSettingEnum.Temperature:
            case GameSettingEnum.Temperature_unit:
                {
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Temperature_unit);
                    if (unitIndex < 0 || unitIndex >= unitList.Count)
                    {
                        return null;

                    }
                    return unitList[unitIndex];
                }

            //Angle
            case GameSettingEnum.angle:
                break;
            //Spin Type
            case GameSettingEnum.Spin_type:
                {
                    // The Spin_type list has a single entry, so any Spin_type value other than 0
                    // returns null.
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Spin_type);
                    if (unitIndex < 0 || unitIndex >= unitList.Count)
                    {
                        return null;

                    }
                    return unitList[unitIndex];
                }
            case GameSettingEnum.Number_of_holes:
                {
                    // The list holds one localised label, so only a Number_of_holes_unit of 0
                    // gives text. The players case below works the same way with
                    // Number_of_players_unit.
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Number_of_holes_unit);
                    if (unitIndex < 0 || unitIndex >= unitList.Count)
                    {
                        return null;
                    }
                    return unitList[unitIndex];
                }
            case GameSettingEnum.Number_of_players__gm:
            case GameSettingEnum.Number_of_players__mt:
                {
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Number_of_players_unit);
                    if (unitIndex < 0 || unitIndex >= unitList.Count)
                    {
                        return null;
                    }
                    return unitList[unitIndex];
                }
            case GameSettingEnum.Distance_unit:
            case GameSettingEnum.Distance_Min__np:
            case GameSettingEnum.Distance_Max__np:
            case GameSettingEnum.Distance_Fixed__np:
            case GameSettingEnum.Distance_Min__ap:
            case GameSettingEnum.Distance_Max__ap:
            case GameSettingEnum.Distance_Min__pt:
            case GameSettingEnum.Distance_Max__pt:
            case GameSettingEnum.Distance_Fixed__pt:
            case GameSettingEnum.Driver:
            case GameSettingEnum.Wood_3:
            case GameSettingEnum.wood_4:
            case GameSettingEnum.Wood_5:
            case GameSettingEnum.Util_3:
            case GameSettingEnum.Util_4:
            case GameSettingEnum.Util_5:
            case GameSettingEnum.Iron_3:
            case GameSettingEnum.Iron_4:
            case GameSettingEnum.Iron_5:
            case GameSettingEnum.Iron_6:
            case GameSettingEnum.Iron_7:
            case GameSettingEnum.Iron_8:
            case GameSettingEnum.Iron_9:
            case GameSettingEnum.Pw:
            case GameSettingEnum.Gw:
            case GameSettingEnum.Sw:
            case GameSettingEnum.Putter:
                {
                    int unitIndex = (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);
                    // Any nonzero Distance_unit, whether 1 or 2, returns the " yd" entry, so this
                    // method never returns " ft", even for Putter.
                    if (unitIndex == 0)
                    {
                        return unitList[0];
                    }
                    return unitList[1];
                }

        }

        return null;
    }

    /// <summary>
    /// 取指定的設定單位
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static int GetGameSettingUnit(GameSettingEnum key)
    {

        // Returns the value of the unit setting that governs a given key, or -1 for keys it does
        // not map. The -1 also applies to the unit keys themselves, such as Speed_unit,
        // Temperature_unit and Distance_unit.
        switch (key)
        {
            case GameSettingEnum.Wind_speed:
                return (int)IVUtil.GetGameSetting(GameSettingEnum.Speed_unit);
            case GameSettingEnum.Temperature:
                return (int)IVUtil.GetGameSetting(GameSettingEnum.Temperature_unit);
            case GameSettingEnum.Distance_Min__np:
            case GameSettingEnum.Distance_Max__np:
            case GameSettingEnum.Distance_Fixed__np:
            case GameSettingEnum.Distance_Min__ap:
            case GameSettingEnum.Distance_Max__ap:
            case GameSettingEnum.Distance_Min__pt:
            case GameSettingEnum.Distance_Max__pt:
            case GameSettingEnum.Distance_Fixed__pt:
            case GameSettingEnum.Driver:
            case GameSettingEnum.Wood_3:
            case GameSettingEnum.wood_4:
            case GameSettingEnum.Wood_5:
            case GameSettingEnum.Util_3:
            case GameSettingEnum.Util_4:
            case GameSettingEnum.Util_5:
            case GameSettingEnum.Iron_3:
            case GameSettingEnum.Iron_4:
            case GameSettingEnum.Iron_5:
            case GameSettingEnum.Iron_6:
            case GameSettingEnum.Iron_7:
            case GameSettingEnum.Iron_8:
            case GameSettingEnum.Iron_9:
            case GameSettingEnum.Pw:
            case GameSettingEnum.Gw:
            case GameSettingEnum.Sw:
            case GameSettingEnum.Putter:
                return (int)IVUtil.GetGameSetting(GameSettingEnum.Distance_unit);
        }

        return -1;
    }

    /// <summary>
    /// 取指定的步長
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static int GetGameSettingSliderStep(GameSettingEnum key)
    {

        // Number_of_holes steps by 9, so its (9, 18) range has just two positions. Np distances
        // and club keys step by 10, and every other key, including the pt distances, steps by 1.
        switch (key)
        {
            case GameSettingEnum.Number_of_holes:
                return 9;
            case GameSettingEnum.Distance_Min__np:
            case GameSettingEnum.Distance_Max__np:
            case GameSettingEnum.Distance_Fixed__np:
            case GameSettingEnum.Driver:
            case GameSettingEnum.wood_4:
            case GameSettingEnum.Iron_3:
            case GameSettingEnum.Util_4:
            case GameSettingEnum.Wood_3:
            case GameSettingEnum.Wood_5:
            case GameSettingEnum.Util_3:
            case GameSettingEnum.Util_5:
            case GameSettingEnum.Iron_4:
            case GameSettingEnum.Iron_5:
            case GameSettingEnum.Iron_6:
            case GameSettingEnum.Iron_7:
            case GameSettingEnum.Iron_8:
            case GameSettingEnum.Iron_9:
            case GameSettingEnum.Pw:
            case GameSettingEnum.Gw:
            case GameSettingEnum.Sw:
            case GameSettingEnum.Putter:
                return 10;
        }

        return 1;
    }
}

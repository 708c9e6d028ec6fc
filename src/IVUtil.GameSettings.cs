/*
 * Stores and reads game settings held in static fields of IVGameSetting, keyed by GameSettingEnum,
 * and builds display labels for those keys. SetGameSetting normalises the incoming object, turning
 * digit text into an int, and writes it into the field for that key. GetGameSetting reads the same
 * fields back as an object whose runtime type depends on the key. SetGameSettingUnit maps a
 * measured key to the unit key that governs it and writes through SetGameSetting.
 * GetGameSettingLocalizationKey and GetGameSettingName both cut any "__" suffix from the enum name
 * so that per-mode and per-player keys share one label. GetGameSettingName then looks that label
 * up with Localize.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;
using static IVGameSetting;
using static IVUtil;

/// <summary>
/// 公共方法类
/// </summary>
public sealed partial class IVUtil
{
    /// <summary>
    /// 环境設定更改
    /// </summary>
    public static void SetGameSetting(GameSettingEnum key, object value)
    {
        // Any value whose text parses as an int is re-boxed as an int, so strings like "3" reach
        // the int fields below. The password is text and keeps its digits as typed. A float wind
        // value with a fraction such as 2.5 fails the parse and stays a boxed float. A whole float
        // such as 3f prints as "3", becomes a boxed int, and then fails the (float) unbox in the
        // wind cases.
        if (key != GameSettingEnum.Password && int.TryParse(value.ToString(), out int newValue))
        {
            value = newValue;
        }
        // Keys with no case here fall through, so nothing is stored and no error is raised.
        // CourseLR is one such key: GetGameSetting reads it, but this method never writes it.
        switch (key)
        {
            case GameSettingEnum.Course:
                // Text keys take value.ToString() after the parse above, so digit-only text comes
                // back in its int form. A course given as "007" is stored as "7", and "+12" is
                // stored as "12".
                IVGameSetting._course = value.ToString();
                break;
            case GameSettingEnum.CourseList1:
                IVGameSetting._courselist1 = value.ToString();
                break;
            case GameSettingEnum.CourseList2:
                IVGameSetting._courselist2 = value.ToString();
                break;
            case GameSettingEnum.Wind_speed:
                // Convert.ToSingle accepts a boxed int, a float or numeric text. So 2.5f is kept
                // as 2.5, and a whole 3f, re-boxed as int 3 above, comes back as 3.0. Text such as
                // "2.5" is read with the current culture's decimal separator, and non-numeric text
                // throws FormatException.
                IVGameSetting._windSpeed = Convert.ToSingle(value);
                break;
            case GameSettingEnum.Wind_direction:
                // Same conversion as wind speed, so a direction of 270 given as an int or as "270"
                // is stored as 270.0.
                IVGameSetting._windDirection = Convert.ToSingle(value);
                break;
            case GameSettingEnum.Air_pressure:
                // Here (int) is an unbox, which succeeds only for a boxed int. Text that failed
                // the parse, such as "abc" or "3000000000" (above int.MaxValue), stays a string
                // and throws InvalidCastException. A float such as 2.5f throws the same way, and
                // this holds for each (int) case below.
                IVGameSetting._airPressure = (int)value;
                break;
            case GameSettingEnum.Humidity:
                IVGameSetting._humidity = (int)value;
                break;
            case GameSettingEnum.Temperature:
                IVGameSetting._temperature = (int)value;
                break;

            case GameSettingEnum.Temperature_unit:
                // Units are stored as plain int codes. SetGameSettingUnit writes this key,
                // Speed_unit and Distance_unit through this method.
                IVGameSetting._temperatureUnit = (int)value;
                break;
            case GameSettingEnum.Speed_unit:
                IVGameSetting._speedUnit = (int)value;
                break;
            case GameSettingEnum.Number_of_holes:
                IVGameSetting._numberOfHoles = (int)value;
                break;
            case GameSettingEnum.Number_of_players__gm:
                IVGameSetting._numberOfPlayers_gm = (int)value;
                break;
            case GameSettingEnum.Number_of_players__mt:
                IVGameSetting._numberOfPlayers_mt = (int)value;
                break;
            case GameSettingEnum.Floor:
                IVGameSetting._floor = (int)value;
                break;
            case GameSettingEnum.Distance_Mode__pt:
                IVGameSetting._distanceMode_pt = (int)value;
                break;
            case GameSettingEnum.Distance_Min__pt:
                // Min and max are separate keys, written one at a time with no cross-check. So a
                // min of 200 with a max of 150 is stored as given, and the same holds for the __np
                // and __ap pairs.
                IVGameSetting._distanceMin_pt = (int)value;
                break;
            case GameSettingEnum.Distance_Max__pt:
                IVGameSetting._distanceMax_pt = (int)value;
                break;
            case GameSettingEnum.Distance_Fixed__pt:
                IVGameSetting._distanceFixed_pt = (int)value;
                break;
            case GameSettingEnum.Slope:
                IVGameSetting._slope = (int)value;
                break;
            case GameSettingEnum.Slant:
                IVGameSetting._slant = (int)value;
                break;
            case GameSettingEnum.Distance_Min__np:
                IVGameSetting._distanceMin_np = (int)value;
                break;
            case GameSettingEnum.Distance_Max__np:
                IVGameSetting._distanceMax_np = (int)value;
                break;
            case GameSettingEnum.Distance_Fixed__np:
                IVGameSetting._distanceFixed_np = (int)value;
                break;
            case GameSettingEnum.Club_Type:
                IVGameSetting._clubType_np = (int)value;
                break;
            case GameSettingEnum.Distance_Mode__np:
                IVGameSetting._distanceMode_np = (int)value;
                break;
            case GameSettingEnum.Pin_location:
                IVGameSetting._pinPoisition = (int)value;
                break;
            case GameSettingEnum.Wind_power:
                IVGameSetting._windPower = (int)value;
                break;
            case GameSettingEnum.Club_mode__dr:
                IVGameSetting._club_mode_dr = (int)value;
                break;
            case GameSettingEnum.Club_mode__pt:
                IVGameSetting._club_mode_pt = (int)value;
                break;
            case GameSettingEnum.Club_mode__np:
                IVGameSetting._club_mode_np = (int)value;
                break;
            case GameSettingEnum.Club_mode__gm:
                IVGameSetting._club_mode_gm = (int)value;
                break;
            case GameSettingEnum.Club_mode__mt:
                IVGameSetting._club_mode_mt = (int)value;
                break;
            case GameSettingEnum.Camera:
                IVGameSetting._camera = (int)value;
                break;
            case GameSettingEnum.Betpoint:
                IVGameSetting._betPoint = (int)value;
                break;
            case GameSettingEnum.Distance:
                IVGameSetting._distance = (int)value;
                break;
            case GameSettingEnum.Green_speed:
                IVGameSetting._greenSpeed = (int)value;
                break;
            case GameSettingEnum.Spin_type:
                IVGameSetting._spinType = (int)value;
                break;
            case GameSettingEnum.Handed:
                IVGameSetting._handed = (int)value;
                break;
            case GameSettingEnum.Surface_Type:
                IVGameSetting._surfaceType = (int)value;
                break;
            case GameSettingEnum.Tee:
                IVGameSetting._tee = (int)value;
                break;
            case GameSettingEnum.Distance_Min__ap:
                IVGameSetting._distanceMin_ap = (int)value;
                break;
            case GameSettingEnum.Distance_Max__ap:
                IVGameSetting._distanceMax_ap = (int)value;
                break;
            case GameSettingEnum.Screen_mode:
                IVGameSetting._screenmode = (int)value;
                break;
            case GameSettingEnum.Resolution:
                IVGameSetting._resolution = (int)value;
                break;
            case GameSettingEnum.Graphic_quality:
                IVGameSetting._graphic_quality = (int)value;
                break;
            case GameSettingEnum.Auto_shut_down:
                IVGameSetting._auto_shut_down = (int)value;
                break;
            case GameSettingEnum.Background_sound:
                IVGameSetting._background_sound = (int)value;
                break;
            case GameSettingEnum.Sound_effect:
                IVGameSetting._sound_effect = (int)value;
                break;
            case GameSettingEnum.Ball_trajectory:
                IVGameSetting._ball_trajectory = (int)value;
                break;
            case GameSettingEnum.Tempo:
                IVGameSetting._tempo = (int)value;
                break;
            case GameSettingEnum.Password:
                // The password is stored as text, as given, so "0123" stays "0123".
                IVGameSetting._password = value.ToString();
                break;
            case GameSettingEnum.Stroke_point:
                IVGameSetting._stroke_point = (int)value;
                break;
            case GameSettingEnum.Distance_unit:
                IVGameSetting._distanceUnit = (int)value;
                break;
            case GameSettingEnum.Number_of_holes_unit:
                IVGameSetting._numberOfHolesUnit = (int)value;
                break;
            case GameSettingEnum.Number_of_players_unit:
                IVGameSetting._numberOfPlayersUnit = (int)value;
                break;
            case GameSettingEnum.Player__p1:
                // Player names also pass through the int parse first, so a name made only of
                // digits, such as "0042", is stored as "42".
                IVGameSetting._player_p1 = value.ToString();
                break;
            case GameSettingEnum.Player__p2:
                IVGameSetting._player_p2 = value.ToString();
                break;
            case GameSettingEnum.Player__p3:
                IVGameSetting._player_p3 = value.ToString();
                break;
            case GameSettingEnum.Player__p4:
                IVGameSetting._player_p4 = value.ToString();
                break;
            case GameSettingEnum.Level__p1:
                IVGameSetting._level_p1 = (int)value;
                break;
            case GameSettingEnum.Level__p2:
                IVGameSetting._level_p2 = (int)value;
                break;
            case GameSettingEnum.Level__p3:
                IVGameSetting._level_p3 = (int)value;
                break;
            case GameSettingEnum.Level__p4:
                IVGameSetting._level_p4 = (int)value;
                break;
            case GameSettingEnum.Tee__p1:
                IVGameSetting._tee_p1 = (int)value;
                break;
            case GameSettingEnum.Tee__p2:
                IVGameSetting._tee_p2 = (int)value;
                break;
            case GameSettingEnum.Tee__p3:
                IVGameSetting._tee_p3 = (int)value;
                break;
            case GameSettingEnum.Tee__p4:
                IVGameSetting._tee_p4 = (int)value;
                break;
            case GameSettingEnum.Handed__p1:
                IVGameSetting._handed_p1 = (int)value;
                break;
            case GameSettingEnum.Handed__p2:
                IVGameSetting._handed_p2 = (int)value;
                break;
            case GameSettingEnum.Handed__p3:
                IVGameSetting._handed_p3 = (int)value;
                break;
            case GameSettingEnum.Handed__p4:
                IVGameSetting._handed_p4 = (int)value;
                break;
            case GameSettingEnum.Emoji__p1:
                IVGameSetting._emoji_p1 = value.ToString();
                break;
            case GameSettingEnum.Emoji__p2:
                IVGameSetting._emoji_p2 = value.ToString();
                break;
            case GameSettingEnum.Emoji__p3:
                IVGameSetting._emoji_p3 = value.ToString();
                break;
            case GameSettingEnum.Emoji__p4:
                IVGameSetting._emoji_p4 = value.ToString();
                break;
            case GameSettingEnum.Driver:
                // The club values from Driver through Putter are plain ints. Their unit is not
                // stored per club but in the single Distance_unit, which SetGameSettingUnit sets
                // for any of them.
                IVGameSetting._driver = (int)value;
                break;
            case GameSettingEnum.Util_3:
                IVGameSetting._util_3 = (int)value;
                break;
            case GameSettingEnum.Util_4:
                IVGameSetting._util_4 = (int)value;
                break;
            case GameSettingEnum.Util_5:
                IVGameSetting._util_5 = (int)value;
                break;
            case GameSettingEnum.Wood_3:
                IVGameSetting._wood_3 = (int)value;
                break;
            case GameSettingEnum.wood_4:
                IVGameSetting._wood_4 = (int)value;
                break;
            case GameSettingEnum.Wood_5:
                IVGameSetting._wood_5 = (int)value;
                break;
            case GameSettingEnum.Iron_3:
                IVGameSetting._iron_3 = (int)value;
                break;
            case GameSettingEnum.Iron_4:
                IVGameSetting._iron_4 = (int)value;
                break;
            case GameSettingEnum.Iron_5:
                IVGameSetting._iron_5 = (int)value;
                break;
            case GameSettingEnum.Iron_6:
                IVGameSetting._iron_6 = (int)value;
                break;
            case GameSettingEnum.Iron_7:
                IVGameSetting._iron_7 = (int)value;
                break;
            case GameSettingEnum.Iron_8:
                IVGameSetting._iron_8 = (int)value;
                break;
            case GameSettingEnum.Iron_9:
                IVGameSetting._iron_9 = (int)value;
                break;
            case GameSettingEnum.Pw:
                IVGameSetting._pw = (int)value;
                break;
            case GameSettingEnum.Gw:
                IVGameSetting._gw = (int)value;
                break;
            case GameSettingEnum.Sw:
                IVGameSetting._sw = (int)value;
                break;
            case GameSettingEnum.Putter:
                IVGameSetting._putter = (int)value;
                break;
            case GameSettingEnum.Swingstick_drir:
                IVGameSetting._swingstick_drir = (int)value;
                break;
            case GameSettingEnum.Swingstick_pt:
                IVGameSetting._swingstick_pt = (int)value;
                break;
            case GameSettingEnum.Font:
                IVGameSetting._font = (int)value;
                break;
            case GameSettingEnum.Language:
                IVGameSetting._language = (int)value;
                break;
            case GameSettingEnum.Concede_Distance__pt:
                IVGameSetting._concede_distance = (int)value;
                break;
            case GameSettingEnum.Display_Mode:
                IVGameSetting._displayMode = (int)value;
                break;
            case GameSettingEnum.Distance_by_Club:
                // Distance_by_Club is kept as one text value, apart from the per-club int fields
                // above. Writing it does not change those fields, and writing them does not change
                // it.
                IVGameSetting._distance_by_club = value.ToString();
                break;
            case GameSettingEnum.AspectRatio:
                IVGameSetting._aspectRatio = (int)value;
                break;
            case GameSettingEnum.BallType:
                IVGameSetting._ballType = (int)value;
                break;
        }
    }


    /// <summary>
    /// 单位更改
    /// </summary>
    public static void SetGameSettingUnit(GameSettingEnum key, int value)
    {
        // The value is already an int, so it passes through the parse in SetGameSetting unchanged
        // and then passes the (int) unbox there.
        switch (key)
        {
            case GameSettingEnum.Wind_speed:
                // Only the unit is stored; _windSpeed is left untouched, so no stored speed is
                // converted to the new unit.
                SetGameSetting(GameSettingEnum.Speed_unit, value);
                break;
            case GameSettingEnum.Temperature:
                SetGameSetting(GameSettingEnum.Temperature_unit, value);
                break;
            // Each key listed here shares one Distance_unit. Setting the unit to 1 through Iron_7
            // also sets it for Driver, Distance_Min__np, Distance_Max__ap and every other key in
            // this list.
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
                SetGameSetting(GameSettingEnum.Distance_unit, value);
                break;
            default:
                // Keys with no unit, such as Humidity or Air_pressure, land here, as do the unit
                // keys themselves, and the call does nothing.
                break;
        }
    }

    /// <summary>
    /// 環境設定取得
    /// </summary>
    public static object GetGameSetting(GameSettingEnum key)
    {
        // The result is boxed as object, and its runtime type is that of the field, not one shared
        // type. SetGameSetting fills the wind fields from Convert.ToSingle and the course,
        // password, player, emoji and Distance_by_Club fields from ToString, so each caller must
        // unbox to the matching type for its key.
        switch (key)
        {
            case GameSettingEnum.Wind_speed:
                return IVGameSetting._windSpeed;
            case GameSettingEnum.Speed_unit:
                return IVGameSetting._speedUnit;
            case GameSettingEnum.Wind_direction:
                return IVGameSetting._windDirection;
            case GameSettingEnum.Air_pressure:
                return IVGameSetting._airPressure;
            case GameSettingEnum.Humidity:
                return IVGameSetting._humidity;
            case GameSettingEnum.Temperature:
                return IVGameSetting._temperature;

            case GameSettingEnum.Temperature_unit:
                return IVGameSetting._temperatureUnit;
            case GameSettingEnum.Distance_unit:
                return IVGameSetting._distanceUnit;
            case GameSettingEnum.Number_of_holes:
                return IVGameSetting._numberOfHoles;
            case GameSettingEnum.Number_of_holes_unit:
                return IVGameSetting._numberOfHolesUnit;
            case GameSettingEnum.Number_of_players__gm:
                return IVGameSetting._numberOfPlayers_gm;
            case GameSettingEnum.Number_of_players__mt:
                return IVGameSetting._numberOfPlayers_mt;
            case GameSettingEnum.Number_of_players_unit:
                return IVGameSetting._numberOfPlayersUnit;
            case GameSettingEnum.Course:
                return IVGameSetting._course;
            case GameSettingEnum.CourseLR:
                // CourseLR is read here, but SetGameSetting has no case for it, so this class
                // never writes it.
                return IVGameSetting._courseLR;
            case GameSettingEnum.Betpoint:
                return IVGameSetting._betPoint;
            case GameSettingEnum.Distance:
                return IVGameSetting._distance;
            case GameSettingEnum.Green_speed:
                return IVGameSetting._greenSpeed;
            case GameSettingEnum.Wind_power:
                return IVGameSetting._windPower;
            case GameSettingEnum.Spin_type:
                return IVGameSetting._spinType;
            case GameSettingEnum.Pin_location:
                return IVGameSetting._pinPoisition;
            case GameSettingEnum.Handed:
                return IVGameSetting._handed;
            case GameSettingEnum.Surface_Type:
                return IVGameSetting._surfaceType;
            case GameSettingEnum.Tee:
                return IVGameSetting._tee;
            case GameSettingEnum.Distance_Mode__np:
                return IVGameSetting._distanceMode_np;
            case GameSettingEnum.Distance_Min__np:
                return IVGameSetting._distanceMin_np;
            case GameSettingEnum.Distance_Max__np:
                return IVGameSetting._distanceMax_np;
            case GameSettingEnum.Distance_Fixed__np:
                return IVGameSetting._distanceFixed_np;
            case GameSettingEnum.Club_Type:
                return IVGameSetting._clubType_np;
            case GameSettingEnum.Distance_Min__ap:
                return IVGameSetting._distanceMin_ap;
            case GameSettingEnum.Distance_Max__ap:
                return IVGameSetting._distanceMax_ap;
            case GameSettingEnum.Distance_Mode__pt:
                return IVGameSetting._distanceMode_pt;
            case GameSettingEnum.Distance_Min__pt:
                return IVGameSetting._distanceMin_pt;
            case GameSettingEnum.Distance_Max__pt:
                return IVGameSetting._distanceMax_pt;
            case GameSettingEnum.Distance_Fixed__pt:
                return IVGameSetting._distanceFixed_pt;
            case GameSettingEnum.Slope:
                return IVGameSetting._slope;
            case GameSettingEnum.Slant:
                return IVGameSetting._slant;
            case GameSettingEnum.Screen_mode:
                return IVGameSetting._screenmode;
            case GameSettingEnum.Resolution:
                return IVGameSetting._resolution;
            case GameSettingEnum.Graphic_quality:
                return IVGameSetting._graphic_quality;
            case GameSettingEnum.Auto_shut_down:
                return IVGameSetting._auto_shut_down;
            case GameSettingEnum.Background_sound:
                return IVGameSetting._background_sound;
            case GameSettingEnum.Sound_effect:
                return IVGameSetting._sound_effect;
            case GameSettingEnum.Ball_trajectory:
                return IVGameSetting._ball_trajectory;
            case GameSettingEnum.Tempo:
                return IVGameSetting._tempo;
            case GameSettingEnum.Floor:
                return IVGameSetting._floor;
            case GameSettingEnum.Camera:
                return IVGameSetting._camera;
            case GameSettingEnum.Password:
                return IVGameSetting._password;
            case GameSettingEnum.Stroke_point:
                return IVGameSetting._stroke_point;
            case GameSettingEnum.Club_mode__dr:
                return IVGameSetting._club_mode_dr;
            case GameSettingEnum.Club_mode__pt:
                return IVGameSetting._club_mode_pt;
            case GameSettingEnum.Club_mode__np:
                return IVGameSetting._club_mode_np;
            case GameSettingEnum.Club_mode__gm:
                return IVGameSetting._club_mode_gm;
            case GameSettingEnum.Club_mode__mt:
                return IVGameSetting._club_mode_mt;
            case GameSettingEnum.Player__p1:
                return IVGameSetting._player_p1;
            case GameSettingEnum.Player__p2:
                return IVGameSetting._player_p2;
            case GameSettingEnum.Player__p3:
                return IVGameSetting._player_p3;
            case GameSettingEnum.Player__p4:
                return IVGameSetting._player_p4;
            case GameSettingEnum.Level__p1:
                return IVGameSetting._level_p1;
            case GameSettingEnum.Level__p2:
                return IVGameSetting._level_p2;
            case GameSettingEnum.Level__p3:
                return IVGameSetting._level_p3;
            case GameSettingEnum.Level__p4:
                return IVGameSetting._level_p4;
            case GameSettingEnum.Tee__p1:
                return IVGameSetting._tee_p1;
            case GameSettingEnum.Tee__p2:
                return IVGameSetting._tee_p2;
            case GameSettingEnum.Tee__p3:
                return IVGameSetting._tee_p3;
            case GameSettingEnum.Tee__p4:
                return IVGameSetting._tee_p4;
            case GameSettingEnum.Handed__p1:
                return IVGameSetting._handed_p1;
            case GameSettingEnum.Handed__p2:
                return IVGameSetting._handed_p2;
            case GameSettingEnum.Handed__p3:
                return IVGameSetting._handed_p3;
            case GameSettingEnum.Handed__p4:
                return IVGameSetting._handed_p4;
            case GameSettingEnum.Emoji__p1:
                return IVGameSetting._emoji_p1;
            case GameSettingEnum.Emoji__p2:
                return IVGameSetting._emoji_p2;
            case GameSettingEnum.Emoji__p3:
                return IVGameSetting._emoji_p3;
            case GameSettingEnum.Emoji__p4:
                return IVGameSetting._emoji_p4;
            case GameSettingEnum.Driver:
                return IVGameSetting._driver;
            case GameSettingEnum.Util_3:
                return IVGameSetting._util_3;
            case GameSettingEnum.Util_4:
                return IVGameSetting._util_4;
            case GameSettingEnum.Util_5:
                return IVGameSetting._util_5;
            case GameSettingEnum.Wood_3:
                return IVGameSetting._wood_3;
            case GameSettingEnum.wood_4:
                return IVGameSetting._wood_4;
            case GameSettingEnum.Wood_5:
                return IVGameSetting._wood_5;
            case GameSettingEnum.Iron_3:
                return IVGameSetting._iron_3;
            case GameSettingEnum.Iron_4:
                return IVGameSetting._iron_4;
            case GameSettingEnum.Iron_5:
                return IVGameSetting._iron_5;
            case GameSettingEnum.Iron_6:
                return IVGameSetting._iron_6;
            case GameSettingEnum.Iron_7:
                return IVGameSetting._iron_7;
            case GameSettingEnum.Iron_8:
                return IVGameSetting._iron_8;
            case GameSettingEnum.Iron_9:
                return IVGameSetting._iron_9;
            case GameSettingEnum.Pw:
                return IVGameSetting._pw;
            case GameSettingEnum.Gw:
                return IVGameSetting._gw;
            case GameSettingEnum.Sw:
                return IVGameSetting._sw;
            case GameSettingEnum.Putter:
                return IVGameSetting._putter;
            case GameSettingEnum.Swingstick_drir:
                return IVGameSetting._swingstick_drir;
            case GameSettingEnum.Swingstick_pt:
                return IVGameSetting._swingstick_pt;
            case GameSettingEnum.Language:
                return IVGameSetting._language;
            case GameSettingEnum.Font:
                return IVGameSetting._font;
            case GameSettingEnum.Concede_Distance__pt:
                return IVGameSetting._concede_distance;
            case GameSettingEnum.Display_Mode:
                return IVGameSetting._displayMode;
            case GameSettingEnum.Distance_by_Club:
                return IVGameSetting._distance_by_club;
            case GameSettingEnum.CourseList1:
                return IVGameSetting._courselist1;
            case GameSettingEnum.CourseList2:
                return IVGameSetting._courselist2;
            case GameSettingEnum.AspectRatio:
                return IVGameSetting._aspectRatio;
            case GameSettingEnum.BallType: return IVGameSetting._ballType;
            default:
                // Unknown keys return a boxed int -1, which a caller cannot tell apart from an int
                // setting stored as -1. A caller that uses "as string" on an unknown key gets
                // null.
                return -1;
        }
    }

    /// <summary>
    /// 環境設定本地化Key取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetGameSettingLocalizationKey(GameSettingEnum key)
    {
        // Builds the resource key from the enum name alone, without calling Localize.
        string key1 = key.ToString();
        if (key1.Contains("__"))
        {
            // Everything from the first "__" onward is replaced by ".Title". So Distance_Min__np
            // and Distance_Min__pt both become "Distance_Min.Title", and Level__p3 becomes
            // "Level.Title".
            key1 = key1.Substring(0, key1.IndexOf("__")) + ".Title";
        }
        // The prefix is added last, giving "GameSetting.Distance_Min.Title" in that case, or
        // "GameSetting.Wind_speed" for a key with no "__".
        key1 = "GameSetting." + key1;
        return key1;
    }

    /// <summary>
    /// 環境設定名称取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetGameSettingName(GameSettingEnum key)
    {
        // Starts like GetGameSettingLocalizationKey, but the suffix here is "_title" rather than
        // ".Title", because the switch below matches on that form.
        string key1 = key.ToString();
        if (key1.Contains("__"))
        {
            //条件項目取消
            key1 = key1.Substring(0, key1.IndexOf("__")) + "_title";
        }
        // Remaps names whose resource key differs from the plain form; a name with no case goes on
        // to the lookup below unchanged. For example, Concede_Distance__pt becomes
        // "Concede_Distance_title", then "Concede.Distance", and is looked up as
        // "GameSetting.Concede.Distance".
        switch (key1)
        {
            // Number_of_holes has no "__", so it gets its "_title" suffix only through this case.
            case "Number_of_holes":
                key1 = "Number_of_holes_title";
                break;
            case "Number_of_players":
                key1 = "Number_of_players_title";
                break;

            case "Concede_Distance_title":
                key1 = "Concede.Distance";
                break;

            case "Ball_trajectory":
                key1 = "Ball_tracjectory_title";
                break;
            case "Floor":
                key1 = "Floor2";
                break;
            case "Camera_title":
                key1 = "Camera_title";
                break;
            case "Distance_Min_title":
                key1 = "Distance_Min.Title";
                break;
            case "Distance_Max_title":
                key1 = "Distance_Max.Title";
                break;
            // Fixed values map into the Distance_Mode group, so Distance_Fixed__np and
            // Distance_Fixed__pt both resolve to "GameSetting.Distance_Mode.Fixed".
            case "Distance_Fixed_title":
                key1 = "Distance_Mode.Fixed";
                break;
            case "Distance_Mode_title":
                key1 = "Distance_Mode.Title";
                break;
            // The cases from here to the end of the switch return Localize's result directly and
            // skip the check below. A missing entry therefore comes back exactly as Localize gives
            // it, with no underscore rewrite.
            case "Display_Mode":
                key1 = Localize("GameSetting.Distance_Display");
                return key1;

            case "Player_title":
                key1 = Localize("PlayerSetting.Title");
                return key1;
            // Handed with no suffix and Handed__p1 to Handed__p4, which are reduced to
            // "Handed_title", use different resource keys.
            case "Handed":
                key1 = Localize("Account.Right.Left.Hander.Title");
                return key1;
            case "Distance_by_Club":
                key1 = Localize("Account.Distance.By.Club.Title");
                return key1;
            case "Level_title":
                key1 = Localize("PlayerSetting.Level");
                return key1;
            case "Tee_title":
                key1 = Localize("PlayerSetting.Tee");
                return key1;
            case "Handed_title":
                key1 = Localize("PlayerSetting.Handed");
                return key1;

        }
        // A result containing "No Key:" is treated as a miss, and the name itself is then shown
        // with its underscores turned into spaces. So Green_speed with no resource entry displays
        // as "Green speed", and Club_mode__gm displays as "Club mode title".
        string temp = Localize("GameSetting." + key1);
        if (temp.Contains("No Key:")) { key1 = key1.Replace("_", " "); }
        else
        {
            key1 = temp;
        }
        return key1;
    }






}

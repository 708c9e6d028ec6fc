/*
 * Holds the game's settings in private static fields behind public static properties and keeps
 * each value in step with several stores. A typical setter writes the field and saves a
 * PlayerPrefs key. It then copies the value into the logged-in user's Settings and fires that
 * object's change event, runs an SQL UPDATE for the current UserName, and finally raises
 * _gameSettingDelegate with the matching GameSettingEnum key. Init must run first to load the
 * fields from PlayerPrefs; until then the getters return type defaults. Some setters call other
 * setters, so one assignment can save, sync and announce several settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public static class IVGameSetting
{
    /// <summary>
    /// Course selection string. Init loads it from the "Course" key and uses "0_0_1" when no key is
    /// stored.
    /// </summary>
    static string course;
    /// <summary>
    /// Both course lists start as "-1". They are never saved to PlayerPrefs and Init does not touch
    /// them, so each launch begins with "-1" until their setters run.
    /// </summary>
    static string courselist1 = "-1";
    static string courselist2 = "-1";
    static int courseLR;
    static int betPoint;
    static int distance;
    static int greenSpeed;
    static float windSpeed;
    static int windPower;
    static float windDirection;
    static int airPressure;
    static int humidity;
    static int temperature;
    static int spinType;
    /// <summary>
    /// The spelling matches the PlayerPrefs key "PinPoisition" used by both Init and the setter.
    /// Renaming the key in one place without the other would lose the stored value.
    /// </summary>
    static int pinPoisition;
    static int handed;

    static int speedUnit;
    static int distanceUnit;
    static int temperatureUnit;

    static int surfaceType;
    static int tee;

    static int holepass_ts;

    /// <summary>
    /// Distance settings with the _np suffix. Init clamps min, max and fixed to 0..11, while the
    /// setters only cap them at 19. A value from 12 to 19 set during one session is therefore cut
    /// to 11 on the next load.
    /// </summary>
    static int distanceMode_np;
    static int distanceMin_np;
    static int distanceMax_np;
    static int distanceFixed_np;
    static int clubType_np;
    static int holePass_np;

    static int distanceMin_ap;
    static int distanceMax_ap;
    static int holePass_ap;

    /// <summary>
    /// Distance settings with the _pt suffix. Init clamps each of min, max and fixed to 0..13; the
    /// setters apply no cap at all.
    /// </summary>
    static int distanceMode_pt;
    static int distanceMin_pt;
    static int distanceMax_pt;
    static int distanceFixed_pt;
    static int slope;
    static int slant;
    static int holePass_pt;

    static string numberOfHolesTitle;
    static int numberOfHoles;
    static int numberOfHolesUnit;
    static int numberOfplayers_gm;
    static int numberOfplayers_mt;
    static int numberOfPlayersUnit;


    /// <summary>
    /// The setters for screenmode, resolution and auto_shut_down only store the value and notify
    /// listeners. Nothing here saves or loads them, so they start at 0 on every launch.
    /// </summary>
    static int screenmode;
    static int resolution;
    static int graphic_quality;
    static int auto_shut_down;
    static int background_sound;
    static int sound_effect;
    static int ball_tracjectory;
    static int tempo;
    static int floor;
    static int camera;

    /// <summary>
    /// Kept in memory only: its setter saves nothing and Init does not load it.
    /// </summary>
    static string password;

    static int stroke_point;

    static int club_mode_dr;
    static int club_mode_pt;
    static int club_mode_np;
    static int club_mode_gm;
    static int club_mode_mt;

    /// <summary>
    /// Player names are saved to PlayerPrefs and announced but never written to the database. Init
    /// supplies Player1..Player4 when no key exists.
    /// </summary>
    static string player_p1;
    static string player_p2;
    static string player_p3;
    static string player_p4;

    /// <summary>
    /// Of the four level fields only level_p1 is written to the database, in the Level column;
    /// levels for players 2..4 live in PlayerPrefs only.
    /// </summary>
    static int level_p1;
    static int level_p2;
    static int level_p3;
    static int level_p4;

    static int tee_p1;
    static int tee_p2;
    static int tee_p3;
    static int tee_p4;

    /// <summary>
    /// Init does not read the Handed__p1..p4 keys; it copies handed into all four. The _handed
    /// setter does the same, so per-player values set through _handed_pN last only until the next
    /// load or the next _handed assignment.
    /// </summary>
    static int handed_p1;
    static int handed_p2;
    static int handed_p3;
    static int handed_p4;

    static string emoji_p1;
    static string emoji_p2;
    static string emoji_p3;
    static string emoji_p4;

    /// <summary>
    /// Per-club distance values. Init loads defaults from 200 down to 80 for the driver, woods
    /// 3..5, irons 4..9, pw, gw and sw. util_3..util_5, iron_3 and putter are not loaded and stay 0
    /// until they are set.
    /// </summary>
    static int driver;
    static int util_3;
    static int util_4;
    static int util_5;
    static int wood_3;
    static int wood_4;
    static int wood_5;
    static int iron_3;
    static int iron_4;
    static int iron_5;
    static int iron_6;
    static int iron_7;
    static int iron_8;
    static int iron_9;
    static int pw;
    static int gw;
    static int sw;
    static int putter;

    static int swingstick_drir;
    static int swingstick_pt;

    static int language;
    /// <summary>
    /// Cached copy only. The _font getter rereads PlayerPrefs on every call and overwrites this
    /// field each time.
    /// </summary>
    static int font;

    static int concede_distance;
    static int display_Mode;
    static int aspectRatio;

    static int ballType;

    /// <summary>
    /// Listener signature: key names the setting that changed, and value carries the new value
    /// boxed as object, which is an int, float or string depending on the property.
    /// </summary>
    public delegate void GameSettingDelegate(GameSettingEnum key, System.Object value);

    /// <summary>
    /// Starts with the no-op GameSettingDelegateSetup as its target, so every setter's Invoke call
    /// has a target before any listener is added with +=. If null were assigned here, every setter
    /// would throw NullReferenceException after its stores had already been written.
    /// </summary>
    public static GameSettingDelegate _gameSettingDelegate = GameSettingDelegateSetup;

    /// <summary>
    /// Keys passed to _gameSettingDelegate. Members with a Description attribute carry a display
    /// label; the rest have none. Numeric order matters, because _distance_by_club walks the range
    /// Driver..Sw by incrementing the enum value.
    /// </summary>
    public enum GameSettingEnum
    {
        [Description("")]
        None,
        [Description("")]
        Area,
        [Description("")]
        Place,
        [Description("Course")]
        Course,
        [Description("코스 좌우")]
        CourseLR,
        [Description("Bet Point")]
        Betpoint,
        [Description("Distance")]
        Distance,
        [Description("Green Speed")]
        Green_speed,
        [Description("Wind Speed")]
        Wind_speed,
        [Description("Wind Power")]
        Wind_power,
        [Description("Wind Direction")]
        Wind_direction,
        [Description("Air Pressure")]
        Air_pressure,
        [Description("Humidity")]
        Humidity,
        [Description("Temperature")]
        Temperature,
        [Description("Spin Type")]
        Spin_type,
        [Description("Pin location")]
        Pin_location,
        [Description("Handed")]
        Handed,

        Number_of_players__gm,
        Number_of_players__mt,
        Number_of_holes,
        Number_of_players_unit,
        Number_of_holes_unit,

        Speed_unit,
        Distance_unit,
        Temperature_unit,

        Surface_Type,
        Tee,

        Distance_Mode__np,
        Distance_Min__np,
        Distance_Max__np,
        Distance_Fixed__np,
        Club_Type,

        Distance_Min__ap,
        Distance_Max__ap,

        Distance_Mode__pt,
        Distance_Min__pt,
        Distance_Max__pt,
        Distance_Fixed__pt,
        Slope,
        Slant,

        Screen_mode,
        Resolution,
        Graphic_quality,
        Auto_shut_down,
        Background_sound,
        Sound_effect,
        Ball_trajectory,

        Tempo,
        Floor,
        Camera,
        Password,

        Stroke_point,

        Club_mode__dr,
        Club_mode__pt,
        Club_mode__np,
        Club_mode__gm,
        Club_mode__mt,

        Player__p1,
        Player__p2,
        Player__p3,
        Player__p4,

        Level__p1,
        Level__p2,
        Level__p3,
        Level__p4,

        Tee__p1,
        Tee__p2,
        Tee__p3,
        Tee__p4,

        Handed__p1,
        Handed__p2,
        Handed__p3,
        Handed__p4,

        /// <summary>
        /// Driver through Sw must stay contiguous and in this order. _distance_by_club maps its
        /// underscore-separated string onto this range by position, skipping Util_3..Util_5 and
        /// Iron_3, so inserting or moving a member here shifts every later club.
        /// </summary>
        Driver,
        Wood_3,
        wood_4,
        Wood_5,
        Util_3,
        Util_4,
        Util_5,
        Iron_3,
        Iron_4,
        Iron_5,
        Iron_6,
        Iron_7,
        Iron_8,
        Iron_9,
        Pw,
        Gw,
        Sw,
        Putter,

        ft,
        yd,
        angle,
        euler_angle,

        Swingstick_drir,
        Swingstick_pt,

        Language,
        Font,

        Mph,
        Distance_by_Club,
        Emoji__p1,
        Emoji__p2,
        Emoji__p3,
        Emoji__p4,

        Concede_Distance__pt,
        Display_Mode,

        CourseList1,
        CourseList2,
        AspectRatio,
        BallType,
    }

    /// <summary>
    /// Empty handler that serves only as the initial target of _gameSettingDelegate.
    /// </summary>
    static void GameSettingDelegateSetup(GameSettingEnum key, System.Object value)
    {

    }

    /// <summary>
    /// Doubles every double quote so the value can sit inside the double-quoted string literals
    /// that the DBCommand calls build. For example, the input a"b becomes a""b.
    /// </summary>
    static string SqlText(string text)
    {
        // The null-conditional operator returns null for null text. In the callers' string
        // concatenation a null operand becomes an empty string, so a null UserName yields ID = "".
        return text?.Replace("\"", "\"\"");
    }


    /// <summary>
    /// Saved under "Course" so that Init restores it. Unlike the synced settings, it updates
    /// neither the user's Settings nor the database.
    /// </summary>
    public static string _course
    {
        get => course;
        set
        {
            course = value;
            PlayerPrefs.SetString("Course", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Course, value);
        }
    }

    /// <summary>
    /// Notify-only setter: it writes no PlayerPrefs and no database row, so the value lasts only
    /// for the session.
    /// </summary>
    public static string _courselist1
    {
        get => courselist1;
        set
        {
            courselist1 = value;
            _gameSettingDelegate.Invoke(GameSettingEnum.CourseList1, value);
        }
    }

    public static string _courselist2
    {
        get => courselist2;
        set
        {
            courselist2 = value;
            _gameSettingDelegate.Invoke(GameSettingEnum.CourseList2, value);
        }
    }

    /// <summary>
    /// Follows the save-then-notify pattern with the int key "CourseLR". PlayerPrefs.Save runs on
    /// every assignment, so each change is flushed at once.
    /// </summary>
    public static int _courseLR
    {
        get => courseLR;
        set
        {
            courseLR = value;
            PlayerPrefs.SetInt("CourseLR", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.CourseLR, value);
        }
    }

    /// <summary>
    /// Saved under "BetPoint", but Init does not read that key back, so after a restart the field
    /// is 0 until it is assigned.
    /// </summary>
    public static int _betPoint
    {
        get => betPoint;
        set
        {
            betPoint = value;
            PlayerPrefs.SetInt("BetPoint", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Betpoint, value);
        }
    }

    /// <summary>
    /// Local-only setting: saved under "Distance" and restored by Init with a default of 0; it does
    /// not touch the user's Settings or the database.
    /// </summary>
    public static int _distance
    {
        get => distance;
        set
        {
            distance = value;
            PlayerPrefs.SetInt("Distance", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance, value);
        }
    }


    /// <summary>
    /// Full sync path. The value goes to the field, then PlayerPrefs, then the logged-in user's
    /// Settings and its change event keyed "GreenSpeed", then the GreenSpeed column, and finally
    /// the listeners. Negative values are accepted here; Init turns a negative stored value into 0.
    /// </summary>
    public static int _greenSpeed
    {
        get => greenSpeed;
        set
        {
            greenSpeed = value;
            PlayerPrefs.SetInt("GreenSpeed", value);
            PlayerPrefs.Save();

            // Only a logged-in user has Settings to mirror into. The change-event name matches the
            // PlayerPrefs key.
            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.greenSpeed = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("GreenSpeed", value);
            }

            // Runs whether or not IsLogin is true and targets the row whose ID equals the current
            // UserName. IVDatabase.TN supplies the table name. The int value is inserted unquoted,
            // while the user name passes through SqlText and is wrapped in double quotes.
            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET GreenSpeed = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            // Listeners are told last, after every store has been written, so a handler that reads
            // _greenSpeed or PlayerPrefs already sees the new value.
            _gameSettingDelegate.Invoke(GameSettingEnum.Green_speed, value);
        }
    }

    /// <summary>
    /// One of the two float settings. It is stored with SetFloat and restored by Init with GetFloat
    /// under the same key.
    /// </summary>
    public static float _windSpeed
    {
        get => windSpeed;
        set
        {
            windSpeed = value;
            PlayerPrefs.SetFloat("WindSpeed", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Wind_speed, value);
        }
    }

    /// <summary>
    /// Saved under "WindPower" and announced as Wind_power. Init restores it with a default of 0,
    /// and nothing else is synced.
    /// </summary>
    public static int _windPower
    {
        get => windPower;
        set
        {
            windPower = value;
            PlayerPrefs.SetInt("WindPower", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Wind_power, value);
        }
    }

    /// <summary>
    /// Float like _windSpeed: saved with SetFloat under "WindDirection" and read back by Init with
    /// GetFloat.
    /// </summary>
    public static float _windDirection
    {
        get => windDirection;
        set
        {
            windDirection = value;
            PlayerPrefs.SetFloat("WindDirection", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Wind_direction, value);
        }
    }

    /// <summary>
    /// Local-only int; Init restores it from "AirPressure" with a default of 0.
    /// </summary>
    public static int _airPressure
    {
        get => airPressure;
        set
        {
            airPressure = value;
            PlayerPrefs.SetInt("AirPressure", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Air_pressure, value);
        }
    }

    /// <summary>
    /// Local-only int; Init restores it from "Humidity" with a default of 0.
    /// </summary>
    public static int _humidity
    {
        get => humidity;
        set
        {
            humidity = value;
            PlayerPrefs.SetInt("Humidity", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Humidity, value);
        }
    }

    /// <summary>
    /// Local-only int. The unit it is expressed in is held separately in _temperatureUnit, and this
    /// setter does no conversion.
    /// </summary>
    public static int _temperature
    {
        get => temperature;
        set
        {
            temperature = value;
            PlayerPrefs.SetInt("Temperature", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Temperature, value);
        }
    }

    /// <summary>
    /// Local-only int; Init restores it from "SpinType" with a default of 0.
    /// </summary>
    public static int _spinType
    {
        get => spinType;
        set
        {
            spinType = value;
            PlayerPrefs.SetInt("SpinType", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Spin_type, value);
        }
    }

    /// <summary>
    /// Listeners receive the key Pin_location, while the field and the PlayerPrefs key keep the
    /// pinPoisition spelling.
    /// </summary>
    public static int _pinPoisition
    {
        get => pinPoisition;
        set
        {
            pinPoisition = value;
            PlayerPrefs.SetInt("PinPoisition", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Pin_location, value);
        }
    }

    /// <summary>
    /// Sets the shared handedness and overwrites all four per-player fields directly, bypassing
    /// their setters. The Handed__p1..p4 keys are not saved and only the Handed notification fires,
    /// none for individual players. The database Handed column is written, the same column that
    /// _handed_p1 writes. Unlike most synced settings, the user's Settings are not updated.
    /// </summary>
    public static int _handed
    {
        get => handed;
        set
        {
            handed = value;
            handed_p1 = value;
            handed_p2 = value;
            handed_p3 = value;
            handed_p4 = value;
            PlayerPrefs.SetInt("Handed", value);
            PlayerPrefs.Save();

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Handed = {value} Where ID = \""
                + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Handed, value);
        }
    }

    /// <summary>
    /// Full sync path. The value goes to PlayerPrefs "SpeedUnit", then the user's speedUnit setting
    /// when logged in, then the Speed_unit column, and finally the listeners.
    /// </summary>
    public static int _speedUnit
    {
        get => speedUnit;
        set
        {
            speedUnit = value;
            PlayerPrefs.SetInt("SpeedUnit", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.speedUnit = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("SpeedUnit", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Speed_unit = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Speed_unit, value);
        }
    }

    /// <summary>
    /// When the unit becomes 0, each _np distance is reassigned its own current value through its
    /// setter: max first, then min, then fixed. That reruns the cap at 19, saves each key, mirrors
    /// each value to the user's Settings, updates the Np_Distance columns and fires three extra
    /// notifications before Distance_unit is announced. Any other unit value skips this step.
    /// </summary>
    public static int _distanceUnit
    {
        get => distanceUnit;
        set
        {
            distanceUnit = value;

            PlayerPrefs.SetInt("DistanceUnit", value);
            PlayerPrefs.Save();
            // Example: with max 11, min 3 and fixed 11, setting the unit to 0 passes 11, 3 and 11
            // to the setters. Because min ≤ max already holds, neither cross-update fires and the
            // values stay the same.
            if (value == 0)
            {
                _distanceMax_np = distanceMax_np;
                _distanceMin_np = distanceMin_np;
                _distanceFixed_np = distanceFixed_np;
            }

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceUnit = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("DistanceUnit", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Distance_unit = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_unit, value);
        }
    }

    /// <summary>
    /// Local only: saved under "TemperatureUnit" and restored by Init. It is not mirrored to the
    /// user's Settings or the database, unlike the speed and distance units.
    /// </summary>
    public static int _temperatureUnit
    {
        get => temperatureUnit;
        set
        {
            temperatureUnit = value;
            PlayerPrefs.SetInt("TemperatureUnit", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Temperature_unit, value);
        }
    }

    /// <summary>
    /// Local-only int restored by Init from "SurfaceType".
    /// </summary>
    public static int _surfaceType
    {
        get => surfaceType;
        set
        {
            surfaceType = value;
            PlayerPrefs.SetInt("SurfaceType", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Surface_Type, value);
        }
    }

    /// <summary>
    /// Shared tee setting saved under "Tee". It is separate from the per-player tee fields and is
    /// not copied into them.
    /// </summary>
    public static int _tee
    {
        get => tee;
        set
        {
            tee = value;
            PlayerPrefs.SetInt("Tee", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Tee, value);
        }
    }


    /// <summary>
    /// Changing the mode also resets the fixed distance to the current maximum through
    /// _distanceFixed_np. That setter's save, sync, database update and Distance_Fixed__np
    /// notification all happen before the mode itself is saved and announced.
    /// </summary>
    public static int _distanceMode_np
    {
        get => distanceMode_np;
        set
        {
            distanceMode_np = value;

            // Example: with max 11 and fixed 5, any mode assignment, even one that repeats the
            // current mode, sets fixed to 11.
            _distanceFixed_np = _distanceMax_np;

            PlayerPrefs.SetInt("Distance_Mode__np", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMode_np = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Mode__np", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Np_DistanceMode = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Mode__np, value);
        }
    }

    /// <summary>
    /// Keeps min ≤ max by raising max when the new min exceeds it, then caps the new min at 19. The
    /// raise goes through _distanceMax_np, which caps at 19 itself and saves, syncs and announces
    /// max before min is handled.
    /// </summary>
    public static int _distanceMin_np
    {
        get => distanceMin_np;
        set
        {
            // Example: with max 11 and a new value of 25, _distanceMax_np receives 25 and stores
            // 19; this setter then caps the value to 19, so both end at 19. The nested max setter
            // compares 25 against the old min, which is not above it while min ≤ max held, so it
            // does not call back here.
            if (distanceMax_np < value)
            {
                _distanceMax_np = value;
            }
            // The cap applies after the comparison, so max is compared against the uncapped value.
            // Negative values are not raised here.
            if(value >= 20)
            {
                value = 19;
            }

            distanceMin_np = value;
            PlayerPrefs.SetInt("Distance_Min__np", value);
            PlayerPrefs.Save();


            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMin_np = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Min__np", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Np_DistanceMin = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Min__np, value);
        }
    }

    /// <summary>
    /// Mirror of _distanceMin_np: a new max below the stored min first pulls min down to it through
    /// _distanceMin_np, then max is capped at 19 and stored. Example: with min 8 and a new value of
    /// 5, the min setter gets 5, and since the old max is not below 5 it does not call back. Max
    /// then becomes 5.
    /// </summary>
    public static int _distanceMax_np
    {
        get => distanceMax_np;
        set
        {
            if (distanceMin_np > value)
            {
                _distanceMin_np = value;
            }

            if (value >= 20)
            {
                value = 19;
            }

            distanceMax_np = value;
            PlayerPrefs.SetInt("Distance_Max__np", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMax_np = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Max__np", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Np_DistanceMax = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Max__np, value);
        }
    }

    /// <summary>
    /// Caps at 19 like the min and max setters but does not compare against them, so fixed may lie
    /// outside the min..max range.
    /// </summary>
    public static int _distanceFixed_np
    {
        get => distanceFixed_np;
        set
        {
            if (value >= 20)
            {
                value = 19;
            }

            distanceFixed_np = value;
            PlayerPrefs.SetInt("Distance_Fixed__np", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceFixed_np = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Fixed__np", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Np_DistanceFixed = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Fixed__np, value);
        }
    }

    /// <summary>
    /// Local only. It is saved under "NP_ClubType" and announced with the Club_Type key, which has
    /// no _np suffix.
    /// </summary>
    public static int _clubType_np
    {
        get => clubType_np;
        set
        {
            clubType_np = value;
            PlayerPrefs.SetInt("NP_ClubType", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_Type, value);
        }
    }

    /// <summary>
    /// The _ap distances are saved and announced but not range-checked against each other, unlike
    /// the _np and _pt pairs.
    /// </summary>
    public static int _distanceMin_ap
    {
        get => distanceMin_ap;
        set
        {
            distanceMin_ap = value;
            PlayerPrefs.SetInt("AP_distanceMin", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Min__ap, value);
        }
    }

    /// <summary>
    /// Saved under "AP_distanceMax" and restored by Init with a default of 0. A value below
    /// _distanceMin_ap is stored as given.
    /// </summary>
    public static int _distanceMax_ap
    {
        get => distanceMax_ap;
        set
        {
            distanceMax_ap = value;
            PlayerPrefs.SetInt("AP_distanceMax", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Max__ap, value);
        }
    }

    /// <summary>
    /// Same as _distanceMode_np: it resets fixed to the current max through _distanceFixed_pt
    /// before saving the mode. There is no 19 cap on this side.
    /// </summary>
    public static int _distanceMode_pt
    {
        get => distanceMode_pt;
        set
        {
            distanceMode_pt = value;
            _distanceFixed_pt = _distanceMax_pt;
            PlayerPrefs.SetInt("Distance_Mode__pt", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMode_pt = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Mode__pt", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Pt_DistanceMode = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Mode__pt, value);
        }
    }

    /// <summary>
    /// Raises max through _distanceMax_pt when the new min exceeds it, then stores min unchanged;
    /// there is no upper cap. Example: with max 13, a new value of 20 leaves both at 20 until Init
    /// next clamps them to 13.
    /// </summary>
    public static int _distanceMin_pt
    {
        get => distanceMin_pt;
        set
        {
            if (distanceMax_pt < value)
            {
                _distanceMax_pt = value;
            }

            distanceMin_pt = value;
            PlayerPrefs.SetInt("Distance_Min__pt", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMin_pt = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Min__pt", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Pt_DistanceMin = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Min__pt, value);
        }
    }

    /// <summary>
    /// Pulls min down through _distanceMin_pt when the new max is below it, then stores max as
    /// given, with no cap.
    /// </summary>
    public static int _distanceMax_pt
    {
        get => distanceMax_pt;
        set
        {
            if (distanceMin_pt > value)
            {
                _distanceMin_pt = value;
            }

            distanceMax_pt = value;
            PlayerPrefs.SetInt("Distance_Max__pt", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceMax_pt = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Max__pt", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Pt_DistanceMax = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Max__pt, value);
        }
    }

    /// <summary>
    /// Stores and syncs the fixed distance with no range check against min or max; Init later
    /// clamps it to 0..13.
    /// </summary>
    public static int _distanceFixed_pt
    {
        get => distanceFixed_pt;
        set
        {
            distanceFixed_pt = value;
            PlayerPrefs.SetInt("Distance_Fixed__pt", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.distanceFixed_pt = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Distance_Fixed__pt", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Pt_DistanceFixed = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Distance_Fixed__pt, value);
        }
    }

    /// <summary>
    /// Saved under the key "PT_slopeMin", which Init reads back into slope. The key text must stay
    /// as it is for the value to survive a restart.
    /// </summary>
    public static int _slope
    {
        get => slope;
        set
        {
            slope = value;
            PlayerPrefs.SetInt("PT_slopeMin", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Slope, value);
        }
    }

    /// <summary>
    /// Saved under "_slant", the same key that Init reads.
    /// </summary>
    public static int _slant
    {
        get => slant;
        set
        {
            slant = value;
            PlayerPrefs.SetInt("_slant", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Slant, value);
        }
    }

    /// <summary>
    /// Any value is saved, but Init turns a stored value of 9 or more into 0 on load.
    /// </summary>
    public static int _numberOfHoles
    {
        get => numberOfHoles;
        set
        {
            numberOfHoles = value;
            PlayerPrefs.SetInt("Number_of_holes", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Number_of_holes, value);
        }
    }

    /// <summary>
    /// Saved under "NumberOfHolesUnit" but not loaded by Init, so the field starts at 0 on each
    /// launch.
    /// </summary>
    public static int _numberOfHolesUnit
    {
        get => numberOfHolesUnit;
        set
        {
            numberOfHolesUnit = value;
            PlayerPrefs.SetInt("NumberOfHolesUnit", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Number_of_holes_unit, value);
        }
    }

    /// <summary>
    /// The setter saves the count, but Init reads the key and then overwrites the field with 1, so
    /// every launch starts at 1 whatever was stored.
    /// </summary>
    public static int _numberOfPlayers_gm
    {
        get => numberOfplayers_gm;
        set
        {
            numberOfplayers_gm = value;
            PlayerPrefs.SetInt("Number_of_players__gm", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Number_of_players__gm, value);
        }
    }

    /// <summary>
    /// Unlike the _gm count, this one is restored by Init from its key, with a default of 1.
    /// </summary>
    public static int _numberOfPlayers_mt
    {
        get => numberOfplayers_mt;
        set
        {
            numberOfplayers_mt = value;
            PlayerPrefs.SetInt("Number_of_players__mt", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Number_of_players__mt, value);
        }
    }

    /// <summary>
    /// Saved under "NumberOfPlayersUnit" but not read by Init.
    /// </summary>
    public static int _numberOfPlayersUnit
    {
        get => numberOfPlayersUnit;
        set
        {
            numberOfPlayersUnit = value;
            PlayerPrefs.SetInt("NumberOfPlayersUnit", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Number_of_players_unit, value);
        }
    }




    /// <summary>
    /// Not persisted; the Screen_mode notification is the only effect besides the field write.
    /// </summary>
    public static int _screenmode
    {
        get => screenmode;
        set
        {
            screenmode = value;

            _gameSettingDelegate.Invoke(GameSettingEnum.Screen_mode, value);
        }
    }

    public static int _resolution
    {
        get => resolution;
        set
        {
            resolution = value;

            _gameSettingDelegate.Invoke(GameSettingEnum.Resolution, value);
        }
    }

    /// <summary>
    /// Persisted under the key spelled "Graphic_quailty". Init reads the same key and the change
    /// event uses the same name, while the database column is spelled Graphic_quality. Init
    /// defaults the value to 1.
    /// </summary>
    public static int _graphic_quality
    {
        get => graphic_quality;
        set
        {
            graphic_quality = value;
            PlayerPrefs.SetInt("Graphic_quailty", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.graphic_quality = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Graphic_quailty", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Graphic_quality = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Graphic_quality, value);
        }
    }

    /// <summary>
    /// Memory and notification only, so the value resets to 0 on each launch.
    /// </summary>
    public static int _auto_shut_down
    {
        get => auto_shut_down;
        set
        {
            auto_shut_down = value;

            _gameSettingDelegate.Invoke(GameSettingEnum.Auto_shut_down, value);
        }
    }

    /// <summary>
    /// The PlayerPrefs key and the change event use "BGMsound", while the database column is BGM.
    /// Init defaults background sound to 1.
    /// </summary>
    public static int _background_sound
    {
        get => background_sound;
        set
        {
            background_sound = value;
            PlayerPrefs.SetInt("BGMsound", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.background_sound = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("BGMsound", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET BGM = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Background_sound, value);
        }
    }

    /// <summary>
    /// Key and change event "Effectsound", column Sound_effect. Init defaults sound effects to 0.
    /// </summary>
    public static int _sound_effect
    {
        get => sound_effect;
        set
        {
            sound_effect = value;
            PlayerPrefs.SetInt("Effectsound", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.sound_effect = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Effectsound", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Sound_effect = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Sound_effect, value);
        }
    }

    /// <summary>
    /// Backed by the field ball_tracjectory and the key "BallTracjectory"; the database column is
    /// Dr_BallTrajectory.
    /// </summary>
    public static int _ball_trajectory
    {
        get => ball_tracjectory;
        set
        {
            ball_tracjectory = value;
            PlayerPrefs.SetInt("BallTracjectory", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.ball_trajectory = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("BallTracjectory", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Dr_BallTrajectory = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Ball_trajectory, value);
        }
    }

    /// <summary>
    /// Saved under "Tempo" but not read by Init, so the field is 0 after a restart until it is
    /// assigned.
    /// </summary>
    public static int _tempo
    {
        get => tempo;
        set
        {
            tempo = value;
            PlayerPrefs.SetInt("Tempo", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Tempo, value);
        }
    }

    /// <summary>
    /// Synced to the Dr_Position column. Init assigns 0 through this setter rather than the field,
    /// so every launch resets floor to 0 and runs this whole path, including the database update
    /// and the notification.
    /// </summary>
    public static int _floor
    {
        get => floor;
        set
        {
            floor = value;
            PlayerPrefs.SetInt("Floor", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.floor = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Floor", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Dr_Position = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Floor, value);
        }
    }

    /// <summary>
    /// Saved under "CameraMode", which Init reads with a default of 1; the database column is
    /// Camera.
    /// </summary>
    public static int _camera
    {
        get => camera;
        set
        {
            camera = value;
            PlayerPrefs.SetInt("CameraMode", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.camera = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("CameraMode", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Camera = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Camera, value);
        }
    }

    /// <summary>
    /// Kept only in memory and announced with the Password key. Nothing here saves it or sends it
    /// to the database.
    /// </summary>
    public static string _password
    {
        get => password;
        set
        {
            password = value;
            _gameSettingDelegate.Invoke(GameSettingEnum.Password, value);
        }
    }

    /// <summary>
    /// Memory and notification only; nothing is saved and Init does not load it.
    /// </summary>
    public static int _stroke_point
    {
        get => stroke_point;
        set
        {
            stroke_point = value;

            _gameSettingDelegate.Invoke(GameSettingEnum.Stroke_point, value);
        }
    }

    /// <summary>
    /// The club-mode setters save and notify only. Init restores just Club_mode__pt, so the dr, np,
    /// gm and mt modes start at 0 on each launch.
    /// </summary>
    public static int _club_mode_dr
    {
        get => club_mode_dr;
        set
        {
            club_mode_dr = value;
            PlayerPrefs.SetInt("Club_mode__dr", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_mode__dr, value);
        }
    }

    public static int _club_mode_pt
    {
        get => club_mode_pt;
        set
        {
            club_mode_pt = value;
            PlayerPrefs.SetInt("Club_mode__pt", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_mode__pt, value);
        }
    }

    public static int _club_mode_np
    {
        get => club_mode_np;
        set
        {
            club_mode_np = value;
            PlayerPrefs.SetInt("Club_mode__np", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_mode__np, value);
        }
    }

    /// <summary>
    /// After saving and announcing the mode, modes 0 and 2 copy player 1's handedness to players 4,
    /// 3 and 2, in that order, through their setters. Each of those setters saves its key and fires
    /// its own notification. Other modes leave per-player handedness unchanged.
    /// </summary>
    public static int _club_mode_gm
    {
        get => club_mode_gm;
        set
        {
            club_mode_gm = value;
            PlayerPrefs.SetInt("Club_mode__gm", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_mode__gm, value);

            if (club_mode_gm == 0 || club_mode_gm == 2)
            {
                // Read once into a local so that all three players receive the same value.
                int value2 = _handed_p1;
                _handed_p4 = value2;
                _handed_p3 = value2;
                _handed_p2 = value2;
            }
        }
    }

    public static int _club_mode_mt
    {
        get => club_mode_mt;
        set
        {
            club_mode_mt = value;
            PlayerPrefs.SetInt("Club_mode__mt", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Club_mode__mt, value);
        }
    }

    /// <summary>
    /// Names are saved and announced only. An empty or null string is passed to PlayerPrefs as
    /// given.
    /// </summary>
    public static string _player_p1
    {
        get => player_p1;
        set
        {
            player_p1 = value;
            PlayerPrefs.SetString("Player__p1", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Player__p1, value);
        }
    }

    public static string _player_p2
    {
        get => player_p2;
        set
        {
            player_p2 = value;
            PlayerPrefs.SetString("Player__p2", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Player__p2, value);
        }
    }

    public static string _player_p3
    {
        get => player_p3;
        set
        {
            player_p3 = value;
            PlayerPrefs.SetString("Player__p3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Player__p3, value);
        }
    }

    public static string _player_p4
    {
        get => player_p4;
        set
        {
            player_p4 = value;
            PlayerPrefs.SetString("Player__p4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Player__p4, value);
        }
    }



    /// <summary>
    /// Player 1's level also goes to the database Level column for the current user; players 2..4
    /// are local only. Init defaults all four levels to 1.
    /// </summary>
    public static int _level_p1
    {
        get => level_p1;
        set
        {
            level_p1 = value;
            PlayerPrefs.SetInt("Level__p1", value);
            PlayerPrefs.Save();

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Level = {value} Where ID = \""
                + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Level__p1, value);
        }
    }

    /// <summary>
    /// Local only: saved under "Level__p2" and announced; no database column receives it.
    /// </summary>
    public static int _level_p2
    {
        get => level_p2;
        set
        {
            level_p2 = value;
            PlayerPrefs.SetInt("Level__p2", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Level__p2, value);
        }
    }

    public static int _level_p3
    {
        get => level_p3;
        set
        {
            level_p3 = value;
            PlayerPrefs.SetInt("Level__p3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Level__p3, value);
        }
    }

    public static int _level_p4
    {
        get => level_p4;
        set
        {
            level_p4 = value;
            PlayerPrefs.SetInt("Level__p4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Level__p4, value);
        }
    }




    /// <summary>
    /// Player 1's tee is also written to the database Tee column; the other players' tees are not.
    /// Init defaults all four tees to 1.
    /// </summary>
    public static int _tee_p1
    {
        get => tee_p1;
        set
        {
            tee_p1 = value;
            PlayerPrefs.SetInt("Tee__p1", value);
            PlayerPrefs.Save();

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Tee = {value} Where ID = \""
                + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Tee__p1, value);
        }
    }

    public static int _tee_p2
    {
        get => tee_p2;
        set
        {
            tee_p2 = value;
            PlayerPrefs.SetInt("Tee__p2", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Tee__p2, value);
        }
    }

    public static int _tee_p3
    {
        get => tee_p3;
        set
        {
            tee_p3 = value;
            PlayerPrefs.SetInt("Tee__p3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Tee__p3, value);
        }
    }

    public static int _tee_p4
    {
        get => tee_p4;
        set
        {
            tee_p4 = value;
            PlayerPrefs.SetInt("Tee__p4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Tee__p4, value);
        }
    }


    /// <summary>
    /// Saves and notifies first, then writes the same Handed column as _handed. The saved
    /// Handed__p1 key is not read by Init, which copies handed into every player instead.
    /// </summary>
    public static int _handed_p1
    {
        get => handed_p1;
        set
        {
            handed_p1 = value;
            PlayerPrefs.SetInt("Handed__p1", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Handed__p1, value);

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Handed = {value} Where ID = \""
                + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                + "\"");
        }
    }

    /// <summary>
    /// Local only: saved under "Handed__p2" and announced. The value lasts until Init or _handed
    /// overwrites it with the shared handedness.
    /// </summary>
    public static int _handed_p2
    {
        get => handed_p2;
        set
        {
            handed_p2 = value;
            PlayerPrefs.SetInt("Handed__p2", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Handed__p2, value);
        }
    }

    public static int _handed_p3
    {
        get => handed_p3;
        set
        {
            handed_p3 = value;
            PlayerPrefs.SetInt("Handed__p3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Handed__p3, value);
        }
    }

    public static int _handed_p4
    {
        get => handed_p4;
        set
        {
            handed_p4 = value;
            PlayerPrefs.SetInt("Handed__p4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Handed__p4, value);
        }
    }

    /// <summary>
    /// The emoji is a string, so unlike the int columns it is passed through SqlText and wrapped in
    /// double quotes before it goes into the Emoji column.
    /// </summary>
    public static string _emoji_p1
    {
        get => emoji_p1;
        set
        {
            emoji_p1 = value;
            PlayerPrefs.SetString("Emoji__p1", value);
            PlayerPrefs.Save();

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Emoji = \"" + SqlText(value) + "\" Where ID = \""
                 + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                 + "\"");


            _gameSettingDelegate.Invoke(GameSettingEnum.Emoji__p1, value);
        }
    }

    /// <summary>
    /// Emojis for players 2..4 are local only; Init defaults them to Animal2..Animal4.
    /// </summary>
    public static string _emoji_p2
    {
        get => emoji_p2;
        set
        {
            emoji_p2 = value;
            PlayerPrefs.SetString("Emoji__p2", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Emoji__p2, value);
        }
    }

    public static string _emoji_p3
    {
        get => emoji_p3;
        set
        {
            emoji_p3 = value;
            PlayerPrefs.SetString("Emoji__p3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Emoji__p3, value);
        }
    }

    public static string _emoji_p4
    {
        get => emoji_p4;
        set
        {
            emoji_p4 = value;
            PlayerPrefs.SetString("Emoji__p4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Emoji__p4, value);
        }
    }

    /// <summary>
    /// The club-distance setters save under lower-case keys that match Init's reads, and each
    /// announces its own enum key; none of them touches the database.
    /// </summary>
    public static int _driver
    {
        get => driver;
        set
        {
            driver = value;
            PlayerPrefs.SetInt("driver", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Driver, value);
        }
    }

    /// <summary>
    /// The util clubs are saved but not loaded by Init, and _distance_by_club skips them.
    /// </summary>
    public static int _util_3
    {
        get => util_3;
        set
        {
            util_3 = value;
            PlayerPrefs.SetInt("util_3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Util_3, value);
        }
    }

    public static int _util_4
    {
        get => util_4;
        set
        {
            util_4 = value;
            PlayerPrefs.SetInt("util_4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Util_4, value);
        }
    }

    public static int _util_5
    {
        get => util_5;
        set
        {
            util_5 = value;
            PlayerPrefs.SetInt("util_5", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Util_5, value);
        }
    }

    public static int _wood_3
    {
        get => wood_3;
        set
        {
            wood_3 = value;
            PlayerPrefs.SetInt("wood_3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Wood_3, value);
        }
    }

    /// <summary>
    /// Announced with GameSettingEnum.wood_4, the only club member of the enum with a lower-case
    /// name.
    /// </summary>
    public static int _wood_4
    {
        get => wood_4;
        set
        {
            wood_4 = value;
            PlayerPrefs.SetInt("wood_4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.wood_4, value);
        }
    }
    public static int _wood_5
    {
        get => wood_5;
        set
        {
            wood_5 = value;
            PlayerPrefs.SetInt("wood_5", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Wood_5, value);
        }
    }

    /// <summary>
    /// Saved, but neither loaded by Init nor included in _distance_by_club.
    /// </summary>
    public static int _iron_3
    {
        get => iron_3;
        set
        {
            iron_3 = value;
            PlayerPrefs.SetInt("iron_3", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_3, value);
        }
    }

    public static int _iron_4
    {
        get => iron_4;
        set
        {
            iron_4 = value;
            PlayerPrefs.SetInt("iron_4", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_4, value);
        }
    }

    public static int _iron_5
    {
        get => iron_5;
        set
        {
            iron_5 = value;
            PlayerPrefs.SetInt("iron_5", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_5, value);
        }
    }

    public static int _iron_6
    {
        get => iron_6;
        set
        {
            iron_6 = value;
            PlayerPrefs.SetInt("iron_6", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_6, value);
        }
    }

    public static int _iron_7
    {
        get => iron_7;
        set
        {
            iron_7 = value;
            PlayerPrefs.SetInt("iron_7", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_7, value);
        }
    }
    public static int _iron_8
    {
        get => iron_8;
        set
        {
            iron_8 = value;
            PlayerPrefs.SetInt("iron_8", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_8, value);
        }
    }

    public static int _iron_9
    {
        get => iron_9;
        set
        {
            iron_9 = value;
            PlayerPrefs.SetInt("iron_9", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Iron_9, value);
        }
    }

    public static int _pw
    {
        get => pw;
        set
        {
            pw = value;
            PlayerPrefs.SetInt("pw", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Pw, value);
        }
    }

    public static int _gw
    {
        get => gw;
        set
        {
            gw = value;
            PlayerPrefs.SetInt("gw", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Gw, value);
        }
    }

    public static int _sw
    {
        get => sw;
        set
        {
            sw = value;
            PlayerPrefs.SetInt("sw", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Sw, value);
        }
    }

    /// <summary>
    /// Outside the Driver..Sw range, so _distance_by_club does not include it; Init does not load
    /// it either.
    /// </summary>
    public static int _putter
    {
        get => putter;
        set
        {
            putter = value;
            PlayerPrefs.SetInt("putter", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.Putter, value);
        }
    }

    /// <summary>
    /// Full sync path to the Swingstick_drir key, user setting and column. Init defaults it to 1.
    /// </summary>
    public static int _swingstick_drir
    {
        get => swingstick_drir;
        set
        {
            swingstick_drir = value;
            PlayerPrefs.SetInt("Swingstick_drir", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.swingstick_drir = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Swingstick_drir", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Swingstick_drir = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Swingstick_drir, value);
        }
    }

    /// <summary>
    /// Same path as _swingstick_drir with the Swingstick_pt key and column; Init's default is also
    /// 1.
    /// </summary>
    public static int _swingstick_pt
    {
        get => swingstick_pt;
        set
        {
            swingstick_pt = value;
            PlayerPrefs.SetInt("Swingstick_pt", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.swingstick_pt = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Swingstick_pt", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Swingstick_pt = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Swingstick_pt, value);
        }
    }

    /// <summary>
    /// Full sync path to the Language key, user setting and column. Init defaults it to 0.
    /// </summary>
    public static int _language
    {
        get => language;
        set
        {
            language = value;
            PlayerPrefs.SetInt("Language", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.language = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Language", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Language = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Language, value);
        }
    }

    /// <summary>
    /// The getter rereads the "Font" key on every access, defaulting to 0, and logs each read. It
    /// therefore reflects PlayerPrefs even if another writer bypassed this setter.
    /// </summary>
    public static int _font
    {
        get
        {
            int defaultv = 0;
            font = PlayerPrefs.GetInt("Font", defaultv);

            Debug.Log($"READ FONT: {font}");
            return font;

            
        }
        // Saves, logs and announces the font, but does not update the user's Settings or the
        // database.
        set
        {
            font = value;
            PlayerPrefs.SetInt("Font", value);
            PlayerPrefs.Save();

            Debug.Log($"WRITE FONT: {value}");
            _gameSettingDelegate.Invoke(GameSettingEnum.Font, value);
        }
    }

    /// <summary>
    /// Announced with Concede_Distance__pt, while the key, the change event and the column all use
    /// Concede_Distance.
    /// </summary>
    public static int _concede_distance
    {
        get => concede_distance;
        set
        {
            concede_distance = value;
            PlayerPrefs.SetInt("Concede_Distance", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.concede_distance = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Concede_Distance", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Concede_Distance = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Concede_Distance__pt, value);
        }
    }

    /// <summary>
    /// The field is display_Mode, the key Display_Mode, and the user setting display_mode; each
    /// name must match its own store.
    /// </summary>
    public static int _displayMode
    {
        get => display_Mode;
        set
        {
            display_Mode = value;
            PlayerPrefs.SetInt("Display_Mode", value);
            PlayerPrefs.Save();

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.display_mode = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("Display_Mode", value);
            }

            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update {IVDatabase.TN} SET Display_Mode = {value} Where ID = \""
            + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
            + "\"");

            _gameSettingDelegate.Invoke(GameSettingEnum.Display_Mode, value);
        }
    }

    /// <summary>
    /// Packs club distances into one underscore-separated string and unpacks it again. Both
    /// accessors walk GameSettingEnum from Driver to Sw, skipping Util_3..Util_5 and Iron_3. That
    /// leaves 13 clubs in a fixed order: driver, three woods, irons 4..9, pw, gw and sw. Values are
    /// read and written through IVUtil.GetGameSetting and IVUtil.SetGameSetting by enum key.
    /// </summary>
    public static string _distance_by_club
    {
        get
        {
            string return_value = string.Empty;
            // The loop variable is the enum itself, incremented numerically, so the set of clubs
            // depends on the member order in GameSettingEnum.
            for (GameSettingEnum i = GameSettingEnum.Driver; i <= GameSettingEnum.Sw; i++)
            {
                if (i >= GameSettingEnum.Util_3 && i <= GameSettingEnum.Util_5)
                    continue;
                if (i == GameSettingEnum.Iron_3)
                    continue;
                // Example: the values 200, 190, 180, 170, 160, 150, 140, 130, 120, 110, 100, 90
                // and 80 give "200_190_180_170_160_150_140_130_120_110_100_90_80_" before the
                // trailing separator is removed.
                return_value += IVUtil.GetGameSetting(i).ToString() + '_';
            }
            // Drops the last underscore. The loop always appends 13 parts, so the string is never
            // empty at this point.
            return_value = return_value.Remove(return_value.Length - 1);
            return return_value;
        }
        set
        {
            // Stores the raw string in the Distance_by_Club column before any parsing, so the
            // database receives it even if a later part fails. The table name here is the literal
            // DorvoRixDB, not IVDatabase.TN.
            SingletonMonoBehaviour<IVDatabase>.Instance.DBCommand($"Update DorvoRixDB SET Distance_by_Club = \""
                + SqlText(value)
                + "\" Where ID = \""
                + SqlText(SingletonInstance<VELSALIO.Model.Me>.Instance.UserName)
                + "\"");

            // Parts are consumed in order through count. Fewer than 13 parts throw
            // IndexOutOfRangeException after the earlier clubs have been set, and a non-numeric
            // part throws FormatException at that club. Extra parts are ignored. A null value
            // still reaches the database call, then throws NullReferenceException here.
            string[] return_value = value.Split("_");
            int count = 0;
            for (GameSettingEnum i = GameSettingEnum.Driver; i <= GameSettingEnum.Sw; i++)
            {
                if (i >= GameSettingEnum.Util_3 && i <= GameSettingEnum.Util_5)
                    continue;
                if (i == GameSettingEnum.Iron_3)
                    continue;
                // Each parsed int is applied through IVUtil.SetGameSetting with the current club
                // key, not written to the fields directly.
                IVUtil.SetGameSetting(i, int.Parse(return_value[count++]));
            }
        }
    }


    /// <summary>
    /// Notifies before updating the user's Settings, and has no database update, unlike most synced
    /// settings. Init restores it from "AspectRatio".
    /// </summary>
    public static int _aspectRatio
    {
        get => aspectRatio;
        set
        {
            aspectRatio = value;
            PlayerPrefs.SetInt("AspectRatio", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.AspectRatio, value);

            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.aspectRatio = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("AspectRatio", value);
            }
        }
    }

    /// <summary>
    /// Same order as _aspectRatio: save, notify, then mirror to the user's Settings when logged in,
    /// with no database update.
    /// </summary>
    public static int _ballType
    {
        get => ballType;
        set
        {
            ballType = value;
            PlayerPrefs.SetInt("BallType", value);
            PlayerPrefs.Save();

            _gameSettingDelegate.Invoke(GameSettingEnum.BallType, value);


            if (SingletonInstance<VELSALIO.Model.Me>.Instance.IsLogin)
            {
                SingletonInstance<VELSALIO.Model.Me>.Instance.Settings.ballType = value;
                SingletonInstance<VELSALIO.Model.Me>.Instance._changeEventDelegate.Invoke("BallType", value);
            }
        }
    }


    /// <summary>
    /// Loads the fields from PlayerPrefs, substituting defaults for missing keys and clamping
    /// several ranges. Nearly every value is assigned to its field directly, so no saves, database
    /// updates or notifications happen. The exception is _floor. Settings that are not loaded here
    /// keep their type defaults or field initializers.
    /// </summary>
    public static void Init()
    {
        // A missing key yields "0_0_1".
        course = PlayerPrefs.GetString("Course", "0_0_1");
        courseLR = PlayerPrefs.GetInt("CourseLR", 0);
        distance = PlayerPrefs.GetInt("Distance", 0);
        greenSpeed = PlayerPrefs.GetInt("GreenSpeed", 0);
        // A stored negative green speed loads as 0; positive values pass through unchanged.
        if (greenSpeed < 0)
            greenSpeed = 0;

        windSpeed = PlayerPrefs.GetFloat("WindSpeed", 0);
        windPower = PlayerPrefs.GetInt("WindPower", 0);
        windDirection = PlayerPrefs.GetFloat("WindDirection", 0);
        airPressure = PlayerPrefs.GetInt("AirPressure", 0);
        humidity = PlayerPrefs.GetInt("Humidity", 0);
        temperature = PlayerPrefs.GetInt("Temperature", 0);
        spinType = PlayerPrefs.GetInt("SpinType", 0);
        pinPoisition = PlayerPrefs.GetInt("PinPoisition", 0);
        handed = PlayerPrefs.GetInt("Handed", 0);

        numberOfplayers_gm = PlayerPrefs.GetInt("Number_of_players__gm", 1);
        // The stored player count read on the previous line is replaced by 1, so the _gm count
        // always starts at 1.
        numberOfplayers_gm = 1;
        numberOfplayers_mt = PlayerPrefs.GetInt("Number_of_players__mt", 1);
        numberOfHoles = PlayerPrefs.GetInt("Number_of_holes", 0);
        // Example: a stored 9 or 18 loads as 0, while 0..8 pass through.
        if (numberOfHoles >= 9)
            numberOfHoles = 0;

        speedUnit = PlayerPrefs.GetInt("SpeedUnit", 0);
        distanceUnit = PlayerPrefs.GetInt("DistanceUnit", 0);
        temperatureUnit = PlayerPrefs.GetInt("TemperatureUnit", 0);

        surfaceType = PlayerPrefs.GetInt("SurfaceType", 0);

        tee = PlayerPrefs.GetInt("Tee", 0);
        holepass_ts = PlayerPrefs.GetInt("TS_holepass", 0);

        distanceMode_np = PlayerPrefs.GetInt("Distance_Mode__np", 0);
        distanceMin_np = PlayerPrefs.GetInt("Distance_Min__np", 0);
        // Max and fixed default to 12, but the clamps below cut them to 11. A fresh install
        // therefore starts with max and fixed at 11 and min at 0.
        distanceMax_np = PlayerPrefs.GetInt("Distance_Max__np", 12);
        distanceFixed_np = PlayerPrefs.GetInt("Distance_Fixed__np", 12);

        if (distanceMax_np > 19)
        {
            distanceMax_np = 19;
        }
        if (distanceFixed_np > 19)
        {
            distanceFixed_np = 19;
        }

        // Example: a stored min of 25 becomes 18 here and then 11 at the later check. The 19 caps
        // above are likewise overridden by the 0..11 clamps, which decide the final range.
        if (distanceMin_np > 19)
        {
            distanceMin_np = 18;
        }
        if (distanceMin_np < 0)
            distanceMin_np = 0;
        if (distanceMin_np > 11)
            distanceMin_np = 11;

        if (distanceMax_np < 0)
            distanceMax_np = 0;
        if (distanceMax_np > 11)
            distanceMax_np = 11;

        if (distanceFixed_np < 0)
            distanceFixed_np = 0;
        if (distanceFixed_np > 11)
            distanceFixed_np = 11;

        clubType_np = PlayerPrefs.GetInt("NP_ClubType", 0);
        holePass_np = PlayerPrefs.GetInt("NP_holePass", 0);

        distanceMin_ap = PlayerPrefs.GetInt("AP_distanceMin", 0);
        distanceMax_ap = PlayerPrefs.GetInt("AP_distanceMax", 0);
        holePass_ap = PlayerPrefs.GetInt("AP_holePass", 0);

        distanceMode_pt = PlayerPrefs.GetInt("Distance_Mode__pt", 0);
        distanceMin_pt = PlayerPrefs.GetInt("Distance_Min__pt", 0);
        // Max and fixed default to 13, and all three pt distances are clamped to 0..13 below.
        distanceMax_pt = PlayerPrefs.GetInt("Distance_Max__pt", 13);
        distanceFixed_pt = PlayerPrefs.GetInt("Distance_Fixed__pt", 13);
        if (distanceMin_pt < 0)
            distanceMin_pt = 0;
        if (distanceMin_pt > 13)
            distanceMin_pt = 13;

        if (distanceMax_pt < 0)
            distanceMax_pt = 0;
        if (distanceMax_pt > 13)
            distanceMax_pt = 13;

        if (distanceFixed_pt < 0)
            distanceFixed_pt = 0;
        if (distanceFixed_pt > 13)
            distanceFixed_pt = 13;
        // Reads the same keys that the _slope and _slant setters write.
        slope = PlayerPrefs.GetInt("PT_slopeMin", 0);
        slant = PlayerPrefs.GetInt("_slant", 0);
        holePass_pt = PlayerPrefs.GetInt("PT_holePass", 0);

        ball_tracjectory = PlayerPrefs.GetInt("BallTracjectory", 0);

        // Only the pt club mode is restored; the other club modes stay 0.
        club_mode_pt = PlayerPrefs.GetInt("Club_mode__pt", 0);

        player_p1 = PlayerPrefs.GetString("Player__p1", "Player1");
        player_p2 = PlayerPrefs.GetString("Player__p2", "Player2");
        player_p3 = PlayerPrefs.GetString("Player__p3", "Player3");
        player_p4 = PlayerPrefs.GetString("Player__p4", "Player4");

        level_p1 = PlayerPrefs.GetInt("Level__p1", 1);
        level_p2 = PlayerPrefs.GetInt("Level__p2", 1);
        level_p3 = PlayerPrefs.GetInt("Level__p3", 1);
        level_p4 = PlayerPrefs.GetInt("Level__p4", 1);

        tee_p1 = PlayerPrefs.GetInt("Tee__p1", 1);
        tee_p2 = PlayerPrefs.GetInt("Tee__p2", 1);
        tee_p3 = PlayerPrefs.GetInt("Tee__p3", 1);
        tee_p4 = PlayerPrefs.GetInt("Tee__p4", 1);

        // Per-player handedness is not read from its own keys but copied from the shared handed
        // value loaded above.
        handed_p1 = handed;
        handed_p2 = handed;
        handed_p3 = handed;
        handed_p4 = handed;

        // Emoji names default to Animal1..Animal4 when no key is stored.
        emoji_p1 = PlayerPrefs.GetString("Emoji__p1", "Animal1");
        emoji_p2 = PlayerPrefs.GetString("Emoji__p2", "Animal2");
        emoji_p3 = PlayerPrefs.GetString("Emoji__p3", "Animal3");
        emoji_p4 = PlayerPrefs.GetString("Emoji__p4", "Animal4");

        // Club defaults step down by 10, from 200 for the driver to 80 for sw. util_3..util_5,
        // iron_3 and putter are not loaded.
        driver = PlayerPrefs.GetInt("driver", 200);
        wood_3 = PlayerPrefs.GetInt("wood_3", 190);
        wood_4 = PlayerPrefs.GetInt("wood_4", 180);
        wood_5 = PlayerPrefs.GetInt("wood_5", 170);

        iron_4 = PlayerPrefs.GetInt("iron_4", 160);
        iron_5 = PlayerPrefs.GetInt("iron_5", 150);
        iron_6 = PlayerPrefs.GetInt("iron_6", 140);
        iron_7 = PlayerPrefs.GetInt("iron_7", 130);
        iron_8 = PlayerPrefs.GetInt("iron_8", 120);
        iron_9 = PlayerPrefs.GetInt("iron_9", 110);
        pw = PlayerPrefs.GetInt("pw", 100);
        gw = PlayerPrefs.GetInt("gw", 90);
        sw = PlayerPrefs.GetInt("sw", 80);

        // Assigned through the property, so this runs the full _floor setter. It saves Floor as 0,
        // updates the logged-in user's Settings, issues a database update and notifies listeners.
        // Init therefore reaches the IVDatabase and Me singletons at this point.
        _floor = 0;
        // Camera defaults to 1, matching the key that the _camera setter writes.
        camera = PlayerPrefs.GetInt("CameraMode", 1);

        // Both swing-stick settings default to 1.
        swingstick_drir = PlayerPrefs.GetInt("Swingstick_drir", 1);
        swingstick_pt = PlayerPrefs.GetInt("Swingstick_pt", 1);

        // The key spelling "Graphic_quailty" matches the setter. Graphics quality and background
        // sound default to 1, sound effects to 0.
        graphic_quality = PlayerPrefs.GetInt("Graphic_quailty", 1);
        background_sound = PlayerPrefs.GetInt("BGMsound", 1);
        sound_effect = PlayerPrefs.GetInt("Effectsound", 0);

        // These five settings default to 0 when their keys are missing.
        language = PlayerPrefs.GetInt("Language", 0);
        concede_distance = PlayerPrefs.GetInt("Concede_Distance", 0);
        display_Mode = PlayerPrefs.GetInt("Display_Mode", 0);
        aspectRatio = PlayerPrefs.GetInt("AspectRatio", 0);
        ballType = PlayerPrefs.GetInt("BallType", 0);

    }
}

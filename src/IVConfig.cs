/*
 * Holds app-wide settings as static members: scene and atlas names, server roots, unit lists,
 * sound ranges, image sizes and credit-use labels. Const values are fixed at compile time, while
 * the static fields are global mutable state that any code can read or change and that lasts for
 * the life of the process across scene loads. Apart from the IV_BLUETOOTHNAME accessor, nothing
 * here runs logic.
 */
#define IV_DEBUG_ON

using System.Collections.Generic;
using Velsalio;

public static class IVConfig
{
    public enum AlertType
    {
        Notice,
        Graphic,
        Update
    }

    /// <summary>
    /// Values number from 0 in declaration order, so inserting a member shifts every later value,
    /// and anything stored as a number would then map to a different page.
    /// </summary>
    public enum LANDINGPAGE
    {
        NONE,
        INTRO_SCENE,
        HOME_SCENE,
        DRIVINGRANGES_SCENE,
        PUTTINGPRACTICE_SCENE,
        NEARPIN_SCENE,
        GAME_SCENE,
        MULTI_SCENE,

        HOME_PAGE,
        DRIVINGRANGES_PAGE,
        NEARPIN_PAGE,
        PUTTINGPRACTICE_PAGE,
        GAME_PAGE,
        MULTI_PAGE,

        CREDIT_PAGE,

        DRIVINGRANGES_DATAMODE_SCENE,
        NEARPIN_DATAMODE_SCENE,
        PUTTINGPRACTICE_DATAMODE_SCENE
    }

    /// <summary>
    /// Shared landing target; it stays NONE until assigned and keeps its last value afterwards.
    /// </summary>
    public static LANDINGPAGE _landingPage = LANDINGPAGE.NONE;

    public const string IV_MAIN_SCENE_NAME = "Main";
    public const string IV_DRIVING_SCENE_NAME = "DrivingRange";
    public const string IV_DRIVING_DATAMODE_SCENE_NAME = "DrivingRangeDataMode";

    public const string IV_PUTTING_SCENE_NAME = "Mode_Putting";
    public const string IV_PUTTING_DATAMODE_SCENE_NAME = "PuttingDataMode";

    public const string IV_GAME_SCENE_NAME = "Game";
    public const string IV_MULTI_SCENE_NAME = "Multi";

    public const string IV_NEARPIN_SCENE_NAME = "Mode_NearPin";
    public const string IV_NEARPIN_DATAMODE_SCENE_NAME = "NearPinDataMode";

    public const string IV_INTRO_SCENE_NAME = "Intro";
    public const string IV_LOADING_SCENE_NAME = "LoadingScene";
    public const string IV_PROFILE_ATLAS_NAME = "ProfileFolderAtlas";
    public const string IV_Level_ATLAS_NAME = "LevelFolderAtlas";
    public const string IV_EMOJI_ATLAS_NAME = "EmojiFolderAtlas";
    public const string IV_FLAG_ATLAS_NAME = "FlagsFolderAtlas";
    public const string IV_CLUB_ATLAS_NAME = "ClubFolderAtlas";
    public const string IV_CLUB_DATAMODE_ATLAS_NAME = "ClubDataModeFolderAtlas";
    public const string IV_GOLF_COURSE_THUMBNAIL_ATLAS_NAME = "GolfCourseThumbnailAtlas";

    public static bool TEST_MODE = false;
    public static string WWW_HOST = "https://api.example/";
    /// <summary>
    /// Lists created once; any caller can change their contents, and every reader then sees the
    /// change.
    /// </summary>
    public static List<string> IV_SPEEDUNIT = new List<string> { "m/s", "mph" };
    public static List<string> IV_DISTANCEUNIT = new List<string> { "meter", "yard", "feet" };

    /// <summary>
    /// Being const, any branch on this value is fixed at compile time.
    /// </summary>
    public const bool IVAES_USE = true;
    public const string IVAES_DEVICEID_KEY = "deviceid";

    public static string IV_TOKEN_PREFIX = "token_";

    /// <summary>
    /// A double set from a float literal; 20.0f converts to exactly 20.0.
    /// </summary>
    public static double IV_TIMEOUT_BESTHTTP = 20.0f;

    public static string TAG_MODAL_WINDOWS = "Modal Windows";
    public static string TAG_CANVAS = "Canvas";
    public static string TAG_CANVAS_ALIAS = "MainCanvas";

    private static string _IV_BLUETOOTHNAME;
    /// <summary>
    /// Plain pass-through with no checks; it is null until first set.
    /// </summary>
    public static string IV_BLUETOOTHNAME
    {
        get { return _IV_BLUETOOTHNAME; }
        set { _IV_BLUETOOTHNAME = value; }
    }

    public static int IV_GOTOMAIN_WAITTIME = 1;
    public static bool IV_BLUETOOTH_UPDATE = false; 

    public static string IV_MAP_360PATH_SERVER = "/map_p/";
    public static string IV_MAP_CUBEMAPPATH_SERVER = "/map_c/";
    public static string IV_LOCALIZATION_CSV_URL = "https://assets.example/common/Localization.csv";

    public static string IV_MAP_CDN_ROOT = "https://cdn.example/live/AssetData/maps/games/";
    /// <summary>
    /// Verbatim string, so each backslash is kept literally.
    /// </summary>
    public static string IV_MAP_LOCAL_ROOT = @"\\203.0.113.10\Storage\live\AssetData\maps\games\";

    /// <summary>
    /// These flags start false and the text empty; only assignments from other code change them.
    /// </summary>
    public static bool IV_GET_MAP_CDN_ROOT = false;
    public static string IV_GET_MAP_CDN_TEXT = "";

    public static bool IV_GET_IAP_DATA = false;

    public const string IV_CDN_ROOT = "https://cdn.example/live/";

    public static string IV_ASSET_DATA_DOWNLOAD_URL_ROOT = "https://cdn.example/live/";
    /// <summary>
    /// Verbatim string, so each backslash is kept literally.
    /// </summary>
    public static string IV_ASSET_DATA_DOWNLOAD_LOCAL_ROOT = @"\\203.0.113.10\Storage\live\";

    public static string CONNECTED_DEVICE_SERIALNUMBER = "";
    public static string CONNECTED_DEVICE_MMI_VERSION = "";
    public static string CONNECTED_DEVICE_LM_VERSION = "";

    public static string IV_APP_UPDATE_STORE_PATH = "";

    public static string UserPublicIP = string.Empty;

    public static int IV_ASTC_DEC_SUPPORT = 0;
    public const int IV_SOUND_PLAY_PERCENT = 10;
    public const float IV_MAX_VOLUME_DISTANCE = 180f;   // 180 yard

    // 충돌 스타트
    public const float IV_FLIGHT_SOUND_SPEED_LIMIT = 25f;   // [yard]
    public const float IV_SPEECH_SOUND_VOLUME_MIN = 0.03f;
    public const float IV_SPEECH_SOUND_VOLUME_MAX = 0.075f;

    public const float IV_MAX_LAUNCH_SPEED = 60f;   // [yard]
    public const float IV_COLLISION_SOUND_VOLUME_MIN = 0.075f;
    public const float IV_COLLISION_SOUND_VOLUME_MAX = 0.75f;
    // 충돌 엔드

    public const float InvalidValue = -9999.0f;
    public const float InitValue = -9999.0f;

    /// <summary>
    /// RGBA32 takes four bytes per pixel, so a 2048 by 1024 image is 8,388,608 bytes and the 2048
    /// by 1536 cube image below is 12,582,912 bytes.
    /// </summary>
    public const int IV_SCREENIMAGE_RGBA32_WIDTH = 2048;
    public const int IV_SCREENIMAGE_RGBA32_HEIGHT = 1024;

    public const int IV_CUBEIMAGE_RGBA32_WIDTH = 2048;
    public const int IV_CUBEIMAGE_RGBA32_HEIGHT = 1536;

    public const string IV_Default_Hyphen = "-";
    public const string IV_DB_Name = "DorvoRixDB";
    public const string IV_DB_File = "DorvoRixDB.bytes";
    public const string IV_Default_Login_Name = "Guest";

    public const string IV_USE_CREDIT_TYPE_USER = "User";
    public const string IV_USE_CREDIT_TYPE_DEVICE = "Device";
    public const string IV_USE_CREDIT_REASON_GAME = "PlayGame";
}

/*
 * Four classes of constants (permission name, request code, title and message) share their field
 * names with the Permission.Id values. CreatePermissionInfo uses reflection to find the field
 * named after an id in each class and fills a PermissionAosInfo with the four values.
 * PermissionInfo and PermissionIosInfo are empty.
 */
using System;
using System.Linq;
using UnityEngine;

public class Permission
{
    /// <summary>
    /// Each name here must match a field name in Permission, PermissionRequestCode, PermissionTitle
    /// and PermissionMessage, because the lookup is by name; renaming one side breaks it.
    /// </summary>
    public enum Id
    {
        BLUETOOTH_SCAN,
        BLUETOOTH_CONNECT,
        BLUETOOTH,
        ACCESS_COARSE_LOCATION,
        ACCESS_FINE_LOCATION
    }

    public const string BLUETOOTH_SCAN = "android.permission.BLUETOOTH_SCAN";
    public const string BLUETOOTH_CONNECT = "android.permission.BLUETOOTH_CONNECT";
    public const string BLUETOOTH = "android.permission.BLUETOOTH";
    public const string ACCESS_COARSE_LOCATION = "android.permission.ACCESS_COARSE_LOCATION";
    public const string ACCESS_FINE_LOCATION = "android.permission.ACCESS_FINE_LOCATION";
}

public class PermissionMessage
{
    public const string BLUETOOTH_SCAN = "어플리케이션이 다른 장치를 감지 할 수 있도록 블루투스 스캔 권한을 부여하십시오.";
    public const string BLUETOOTH_CONNECT = "어플리케이션이 블루투스를 감지 할 수 있도록 블루투스 장치 액세스 권한을 부여하십시오.";
    public const string BLUETOOTH = "";
    public const string ACCESS_COARSE_LOCATION = "어플리케이션이 정확한 위치를 감지 할 수 있도록 액세스 권한을 부여하십시오.";
    public const string ACCESS_FINE_LOCATION = "어플리케이션이 위치를 감지 할 수 있도록 액세스 권한을 부여하십시오.";
    /// <summary>
    /// BLUETOOTH_ENABLE has no Permission.Id value, so CreatePermissionInfo never reaches it; it
    /// can only be used by referring to it directly.
    /// </summary>
    public const string BLUETOOTH_ENABLE = "어플리케이션이 블루투스를 감지 할 수 있도록 블루투스 서비스를 활성화 하여 주십시오.";
}

public class PermissionRequestCode
{
    /// <summary>
    /// The codes are distinct powers of two, so no two permissions share a request code.
    /// </summary>
    public const int BLUETOOTH = 1 << 1; // 0x00000002
    public const int BLUETOOTH_SCAN = 1 << 2; // 0x00000004
    public const int BLUETOOTH_CONNECT = 1 << 3; // 0x00000008
    public const int ACCESS_COARSE_LOCATION = 1 << 5; // 0x00000020
    public const int ACCESS_FINE_LOCATION = 1 << 6; // 0x00000040
}

public class PermissionTitle
{
    public const string BLUETOOTH_SCAN = "블루투스에 대한 액세스가 필요합니다";
    public const string BLUETOOTH_CONNECT = "블루투스에 대한 액세스가 필요합니다";
    public const string BLUETOOTH = "블루투스에 대한 액세스가 필요합니다";
    public const string ACCESS_COARSE_LOCATION = "위치에 대한 액세스가 필요합니다";
    public const string ACCESS_FINE_LOCATION = "위치에 대한 액세스가 필요합니다";
    public const string BLUETOOTH_ENABLE = "블루투스 서비스를 사용할 수 없습니다.";
}

public class PermissionInfo
{
    
}

public class PermissionAosInfo : PermissionInfo
{
    public string permission;
    public int requestCode;
    public string title;
    public string msg;

    public static PermissionAosInfo CreatePermissionInfo(Permission.Id id)
    {
        PermissionAosInfo result = new PermissionAosInfo();

        // On failure the catch returns the same object, so fields filled before the failing lookup
        // keep their values and later ones stay null or 0.
        try
        {
            // GetFields lists public fields, constants included, and GetValue(null) reads a
            // constant without an instance. This lookup uses FirstOrDefault, so a missing name
            // gives null and then a NullReferenceException; the others use First, which throws
            // InvalidOperationException; both end in the catch.
            result.permission = (string)typeof(Permission).GetFields()
                .Where(x => x.Name == id.ToString()).FirstOrDefault()
                .GetValue(null);

            result.requestCode = (int)typeof(PermissionRequestCode).GetFields()
                .Where(x => x.Name == id.ToString()).First()
                .GetValue(null);

            result.title = (string)typeof(PermissionTitle).GetFields()
                .Where(x => x.Name == id.ToString()).First()
                .GetValue(null);

            result.msg = (string)typeof(PermissionMessage).GetFields()
                .Where(x => x.Name == id.ToString()).First()
                .GetValue(null);

            return result;
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message ?? "");
            return result;
        }
    }
}

public class PermissionIosInfo : PermissionInfo
{
}

/*
 * Builds user activity records and uploads them through VELSALIO.Web.Api.UploadUserActivity under
 * the current user's Uuid. Each logger fills a fresh IVUserActivity with an activity label, a
 * local timestamp and string key/value pairs in its message dictionary. Scene changes arrive
 * through IVUtil.IVMoveToLandingPageDelegate, subscribed in OnAwake and removed in OnDestroy; the
 * other loggers are public methods for callers to invoke. Most loggers return at once when no user
 * is logged in; LogLogInOut and LogCreditChanged upload regardless.
 */
using System.Collections.Generic;

public class IVUserActivityManager : SingletonMonoBehaviour<IVUserActivityManager>
{
    /// <summary>
    /// The protected constructor blocks direct construction, so the component is reached through
    /// the singleton's Instance.
    /// </summary>
    protected IVUserActivityManager() { }

    /// <summary>
    /// _prev and _entered hold the last logged scene and when it was entered; they start as
    /// HOME_SCENE and the time of OnAwake.
    /// </summary>
    IVConfig.LANDINGPAGE _prev;
    System.DateTime _entered;
    protected override void OnAwake()
    {
        IVUtil.IVMoveToLandingPageDelegate += LogSceneEntrance;
        _prev = IVConfig.LANDINGPAGE.HOME_SCENE;
        _entered = System.DateTime.Now;
    }

    void OnDestroy()
    {
        IVUtil.IVMoveToLandingPageDelegate -= LogSceneEntrance;
    }

    [System.Serializable]
    public struct IVUserActivity
    {
        /// <summary>
        /// Serialized with Newtonsoft.Json under the short property names given, so the JSON keys
        /// are "_id", "at", "activity" and "message".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("_id")] public string id;
        [Newtonsoft.Json.JsonProperty("at")] public string at;
        [Newtonsoft.Json.JsonProperty("activity")] public string activity;
        [Newtonsoft.Json.JsonProperty("message")] public Dictionary<string, string> message;

        /// <summary>
        /// Because this is a struct, AddMessage is called on a local variable so that the change
        /// lands in that variable. The dictionary is created on first use, and a repeated key
        /// overwrites its earlier value.
        /// </summary>
        public void AddMessage(string key, string value)
        {
            if (this.message == null)
                this.message = new Dictionary<string, string>();

            if (this.message.ContainsKey(key))
                this.message[key] = value;
            else
                this.message.Add(key, value);
        }
    }

    public void LogLogInOut(bool isLogin)
    {
        var userActivity = new IVUserActivity();
        userActivity.activity = isLogin ? "Login" : "Logout";
        // Local clock time in 24-hour form, so five past two in the afternoon is written 14:05:00.
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("ip", IVConfig.UserPublicIP);
        userActivity.AddMessage("server location", IVConfig.IV_GET_MAP_CDN_TEXT);
        userActivity.AddMessage("app version", UnityEngine.Application.version);
        userActivity.AddMessage("device model", UnityEngine.SystemInfo.deviceModel);

        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    public void LogDeviceConnect()
    {
        if (!VELSALIO.Model.Me.Instance.IsLogin)
            return;

        var userActivity = new IVUserActivity();
        userActivity.activity = "Device Connect";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("serial number", IVConfig.CONNECTED_DEVICE_SERIALNUMBER);
        userActivity.AddMessage("mmi version", IVConfig.CONNECTED_DEVICE_MMI_VERSION);
        userActivity.AddMessage("lm version", IVConfig.CONNECTED_DEVICE_LM_VERSION);

        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    public void LogSceneEntrance()
    {
        if (!VELSALIO.Model.Me.Instance.IsLogin)
            return;

        // Landing pages whose enum name contains "PAGE" are not logged and do not move _prev, so
        // the elapsed time keeps counting from the last logged scene.
        if (IVConfig._landingPage.ToString().Contains("PAGE"))
            return;

        // Moving to the scene already recorded logs nothing.
        if (_prev == IVConfig._landingPage)
            return;

        var userActivity = new IVUserActivity();
        userActivity.activity = "Scene Change";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("from", _prev.ToString());
        userActivity.AddMessage("to", IVConfig._landingPage.ToString());
        // Time spent since the previous logged change; after 125 seconds the message holds 0, 2
        // and 5 in the hour, minute and second slots.
        var diff = System.DateTime.Now - _entered;
        userActivity.AddMessage("time", string.Format("{0}시간 {1}분 {2}초", diff.Hours, diff.Minutes, diff.Seconds));

        // The baseline moves only after a logged change, and before the upload, so the next entry
        // measures from this one.
        _prev = IVConfig._landingPage;
        _entered = System.DateTime.Now;

        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    public void LogDownloadImages(List<Dictionary<string, string>> downloadLog)
    {
        if (!VELSALIO.Model.Me.Instance.IsLogin)
            return;

        var userActivity = new IVUserActivity();
        userActivity.activity = "Image Download";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // Each entry becomes its own JSON string under the keys Image0, Image1 and so on; an empty
        // list uploads the activity with message still null.
        for (int i = 0; i < downloadLog.Count; i++)
        {
            var log = downloadLog[i];
            var message = Newtonsoft.Json.JsonConvert.SerializeObject(log);
            userActivity.AddMessage(string.Format("Image{0}", i), message);
        }
        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    public void LogCouponResisterFail(string stateCode)
    {
        if (!VELSALIO.Model.Me.Instance.IsLogin)
            return;

        var userActivity = new IVUserActivity();
        userActivity.activity = "Fail to Resister Coupon";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("error_code", stateCode);
        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    /// <summary>
    /// isDeviceCredit picks the "type" entry, "Device" when true and "Charged" otherwise; both
    /// counts are written as decimal strings.
    /// </summary>
    public void LogCreditChanged(int previous, int current, string reason, bool isDeviceCredit = false)
    {
        var userActivity = new IVUserActivity();
        userActivity.activity = "Credit Changed";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("type", isDeviceCredit ? "Device" : "Charged");
        userActivity.AddMessage("previous", previous.ToString());
        userActivity.AddMessage("current", current.ToString());
        userActivity.AddMessage("reason", reason);
        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }

    /// <summary>
    /// Each size and count is written as a decimal string under its own key.
    /// </summary>
    public void LogGameEnd(long downloadAddressableSize, long downloadCubeSize, int downloadCubeCount, long download360Size, int download360Count)
    {
        if (!VELSALIO.Model.Me.Instance.IsLogin)
            return;

        var userActivity = new IVUserActivity();
        userActivity.activity = "Game End";
        userActivity.at = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        userActivity.AddMessage("downloaded addressable size", downloadAddressableSize.ToString());
        userActivity.AddMessage("downloaded cubemap image size", downloadCubeSize.ToString());
        userActivity.AddMessage("downloaded cubemap image count", downloadCubeCount.ToString());
        userActivity.AddMessage("downloaded 360 image size", download360Size.ToString());
        userActivity.AddMessage("downloaded 360 image count", download360Count.ToString());
        VELSALIO.Web.Api.UploadUserActivity(VELSALIO.Model.Me.Instance.Uuid, userActivity, null);
    }
}

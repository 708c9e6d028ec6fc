/*
 * Account, local login-history, database-file, scene-lookup, popup and terrain-slope helpers for
 * one static utility class. The account methods forward to VELSALIO.Web.Api and reduce each
 * response to a success flag, a status code or the raw response, passed through the caller's
 * callback. The login history is a list of up to 32 users kept in numbered slots ("MeListID0",
 * "MeListNickname0", ...) read and written through the SharedData singleton, with the newest or
 * most recently updated user in slot 0; Logout also reorders that list through UpdateMeList. Every
 * Show*Popup method follows one path: load a prefab from Resources, instantiate it under the
 * modal-windows object via CreatePopup and FindGameObject, then call Set (where present) before
 * Open(0f). Check_hole_location samples slopes with Get_grad_mag, which raycasts down onto the
 * "Onemesh" layer.
 */
#define IV_DEBUG_ON

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using LightBuzz.Jpeg;
using BestHTTP;
using SimpleSQL;

using VELSALIO;
using VELSALIO.Model;


/// <summary>
/// Util
/// </summary>
public sealed partial class IVUtil
{
    #region shareddata

    /// <summary>
    /// Get Shared Data singleton instance
    /// </summary>
    /// <returns></returns>
    static public SharedData GetSharedData()
    {
        // Lazy lookup: the first call finds or creates the object, and later calls return the
        // cached g_sharedData without searching the scene again.
        if (null == g_sharedData)
        {
            // An existing object named "SharedData" is reused, so only one is created even when
            // the cache is empty. If that object lacks a SharedData component, the cache stays
            // null and the search repeats on the next call.
            GameObject go = GameObject.Find("SharedData");
            if (null == go)
            {
                Debug.Log("Create SharedData!");

                // A new object gets the component right away, so the GetComponent call below
                // always finds it on this path.
                go = new GameObject("SharedData");
                go.AddComponent<SharedData>();
            }

            g_sharedData = go.GetComponent<SharedData>();
        }
        return g_sharedData;
    }
    #endregion

    #region login
    /// <summary>
    /// 회원가입
    /// </summary>
    public static void Register(string username, string password, string email, Action<bool> callback = null)
    {
        // Callback gets false on a network failure (null response) or any status other than
        // 200/201, and true otherwise.
        VELSALIO.Web.Api.Register(username, password, email, (VELSALIO.Web.Api.Response res) =>
        {
            // 네트워크 실패
            if (null == res)
            {
                Debug.Log("[SignUp ERROR] Network Error");
                // A null response is treated as a network failure, separate from HTTP errors, but
                // both reach the caller as false.
                callback?.Invoke(false);
                return;
            }

            // http 실패
            // 200 : http.status_codes.OK
            // 201 : http.status_codes.CREATED
            if (res.statuscode != 200 && res.statuscode != 201)
            {
                Debug.Log("[SignUp ERROR] Http Status Code " + res.statuscode);
                callback?.Invoke(false);
                return;
            }

            callback?.Invoke(true);
        });
    }

    public static void FindID(string email, Action<bool> callback = null)
    {
        // Same reduction as Register: true only for status 200 or 201.
        VELSALIO.Web.Api.FindID(email, (VELSALIO.Web.Api.Response res) =>
        {
            // 네트워크 실패
            if (null == res)
            {
                Debug.Log("[FindID ERROR] Network Error");
                callback?.Invoke(false);
                return;
            }

            // http 실패
            // 200 : http.status_codes.OK
            // 201 : http.status_codes.CREATED
            if (res.statuscode != 200 && res.statuscode != 201)
            {
                Debug.Log("[FindID ERROR] Http Status Code " + res.statuscode);
                callback?.Invoke(false);
                return;
            }

            callback?.Invoke(true);
        });
    }

    /// <summary>
    /// Unlike FindID, the callback gets the status code itself, or 0 when no response arrived,
    /// together with the response. Callers can then tell a network failure (0, null) from a
    /// specific HTTP error.
    /// </summary>
    public static void FindPW(string username, string email, Action<int, VELSALIO.Web.Api.Response> callback = null)
    {
        VELSALIO.Web.Api.FindPW(username, email, (VELSALIO.Web.Api.Response res) =>
        {
            // 네트워크 실패
            if (null == res)
            {
                Debug.Log("[FindID ERROR] Network Error");
                callback?.Invoke(0, res);
                return;
            }

            // http 실패
            // 200 : http.status_codes.OK
            // 201 : http.status_codes.CREATED
            if (res.statuscode != 200 && res.statuscode != 201)
            {
                Debug.Log("[FindID ERROR] Http Status Code " + res.statuscode);
                // Failure and success paths both pass the real status code, so the caller decides
                // from the number, e.g. 404 versus 200.
                callback?.Invoke(res.statuscode, res);
                return;
            }

            callback?.Invoke(res.statuscode, res);
        });
    }

    /// <summary>
    /// 로그인
    /// </summary>
    /// <param name="id"></param>
    /// <param name="pw"></param>
    /// <param name="callback"></param>
    public static void Login(string id, string pw, Action<VELSALIO.Web.Api.Response> callback)
    {
        // An empty id or password returns null without a request, the same value a network failure
        // yields, so callers cannot tell the two apart.
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pw))
        {
            callback?.Invoke(null);
            return;
        }
        
        // All three branches below pass the response through unchanged; the status checks only
        // choose an early return. Callers must inspect statuscode themselves.
        VELSALIO.Web.Api.Login(id, pw, (VELSALIO.Web.Api.Response res) =>
        {
            if (null == res)
            {
                callback?.Invoke(res);
                return;
            }

            int statusCode = res.statuscode;
            if (statusCode != 201 && statusCode != 200)
            {
                callback?.Invoke(res);
                return;
            }

            callback?.Invoke(res);
        });
    }
    
    public static void DbSettingDataSetup()
    {
        // A null user name becomes an empty string, and each double quote is doubled so the name
        // stays inside the quoted value, e.g. ab"c becomes ab""c in the query text.
        string userName = (SingletonInstance<Me>.Instance.UserName ?? "").Replace("\"", "\"\"");
        SingletonMonoBehaviour<IVDatabase>.Instance.DBDataSetup(
            $"Select * From DorvoRixDB Where ID = \"{userName}\""
        );
    }

    /// <summary>
    /// 로그아웃
    /// </summary>
    public static void Logout(bool autoLogin)
    {
        // Only the in-memory flag changes here; no server call is made.
        SingletonInstance<Me>.Instance.IsLogin = false; // 상태 변경

        // Nickname and profile image are passed as null, so UpdateMeList keeps their stored values
        // and only the auto-login flag changes, stored as "True" or "False" from bool.ToString().
        // The user is also moved to slot 0 of the history.
        UpdateMeList(SingletonInstance<Me>.Instance.UserName, null, null, autoLogin.ToString()); // 데이터 변경
    }
    
    
    /// <summary>
    /// 사용자 정보 수정
    ///
    /// updateTag는 컬럼명
    /// </summary>
    public static void UpdateUser(string updateTag, string value, Action<bool> callback)
    {
        // The social tag comes from the locally stored value and goes with every update request,
        // so it must have been saved before this is called.
        string social_tag = GetSharedData().GetPlayerPrefsString("social_tag");

        // Password changes use a separate endpoint; any other updateTag is sent to updateUser as
        // the column name with its new value.
        if(updateTag == "user_password")
        {
            VELSALIO.Web.Api.updatePW(social_tag, SingletonInstance<Me>.Instance.UserName, value, (VELSALIO.Web.Api.Response res) =>
                {
                    if (null == res)
                    {
                        callback?.Invoke(false);
                        return;
                    }

                    int statusCode = res.statuscode;

                    // True only for status 200 or 201; a null response or any other code gives
                    // false.
                    callback?.Invoke(statusCode == 200 || statusCode == 201);
                }
            );
            return;
        }
        
        VELSALIO.Web.Api.updateUser(social_tag, SingletonInstance<Me>.Instance.UserName, updateTag, value, (VELSALIO.Web.Api.Response res) =>
            {
                if (null == res)
                {
                    callback?.Invoke(false);
                    return;
                }

                int statusCode = res.statuscode;

                callback?.Invoke(statusCode == 200 || statusCode == 201);
            }
        );
    }

    /// <summary>
    /// ID 중복체크
    /// </summary>
    /// <param name="value"></param>
    /// <param name="callback"></param>
    public static void ExistID(string value, Action<bool> callback)
    {
        // Callback is true only for status 200 or 201, and false for a null response or any other
        // code. What true means (name taken or free) is set by the server's reply.
        VELSALIO.Web.Api.ExistID(value, (VELSALIO.Web.Api.Response res) =>
        {
            if (null == res){
                callback?.Invoke(false);
                return;
            }
            
            callback?.Invoke(res.statuscode == 200 || res.statuscode == 201);
        });
    }

    /// <summary>
    /// Nick 중복체크
    /// </summary>
    /// <param name="value"></param>
    /// <param name="callback"></param>
    public static void ExistNick(string value, Action<bool> callback)
    {
        // Same reduction as ExistID: 200/201 give true, anything else or no response gives false.
        VELSALIO.Web.Api.ExistNick(value, (VELSALIO.Web.Api.Response res) =>
        {
            if (null == res){
            callback?.Invoke(false);
                return;
            }

            callback?.Invoke(res.statuscode == 200 || res.statuscode == 201);
        });
    }
    
    /// <summary>
    /// Email 중복체크
    /// </summary>
    /// <param name="value"></param>
    /// <param name="callback"></param>
    public static void ExistEmail(string value, Action<bool> callback)
    {
        // A badly formed address gives false with no request, the same value a server refusal
        // gives.
        if(CheckEmailFormat(value) == false)
        {
            callback?.Invoke(false);
            return;
        }

        VELSALIO.Web.Api.ExistEmail(value, (VELSALIO.Web.Api.Response res) =>
        {
            if (null == res){
                callback?.Invoke(false);
                return;
            }

            callback?.Invoke(res.statuscode == 200 || res.statuscode == 201);
        });
    }

    public static bool CheckEmailFormat(string value)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(value, @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?");
    }
    
    #endregion

    #region Me_list
    /// <summary>
    /// Add Me List
    /// 
    /// Login History를 저장
    /// </summary>
    /// <param name="id"></param>
    /// <param name="nickname"></param>
    /// <param name="profileImg"></param>
    /// <param name="autoLogin"></param>
    /// <param name="callback"></param>
    public static void AddMeList(string id, string nickname, string profileImg, string autoLogin, Action<bool> callback = null)
    {
        // Stays false when the id is already stored, because that path returns before any write.
        bool isAdded = false;

        // Scans all 32 slots, so a duplicate is found even if it sits after an empty slot.
        for (int i = 0; i < 32; i++) {
            if (id == GetSharedData().GetPlayerPrefsString("MeListID" + i, "")) {
                callback?.Invoke(isAdded);
                return;
            }
        }

        // The new entry goes first, so the newest login takes slot 0 and older entries shift down
        // one slot.
        List<string[]> list = new List<string[]>();
        //새로운 유저정보 먼저 수정
        list.Add(new string[4] { id, nickname, profileImg, autoLogin });
        //기존 유저정보 순서대로
        for(int i = 0; i < 31; i++)
        {
            // Reading stops at the first empty slot. At most 31 old entries are kept, so with the
            // new one no more than 32 are written and the oldest in slot 31 is dropped.
            if(GetSharedData().GetPlayerPrefsString("MeListID" + i, "") == "")
            {
                break;
            }
            string c_id = GetSharedData().GetPlayerPrefsString("MeListID" + i);
            string c_nick   = GetSharedData().GetPlayerPrefsString("MeListNickname" + i);
            string c_proImg = GetSharedData().GetPlayerPrefsString("MeListProfileImg" + i);
            string c_autoLg = GetSharedData().GetPlayerPrefsString("MeListAutoLogin" + i);

            list.Add(new string[4] { c_id, c_nick, c_proImg, c_autoLg });
        }
        
        for(int i = 0; i < list.Count; i++)
        {
            //최대 32명 저장
            GetSharedData().SetPlayerPrefsString("MeListID" + i, list[i][0]);
            GetSharedData().SetPlayerPrefsString("MeListNickname" + i, list[i][1]);
            GetSharedData().SetPlayerPrefsString("MeListProfileImg" + i, list[i][2]);
            GetSharedData().SetPlayerPrefsString("MeListAutoLogin" + i, list[i][3]);
            // True once at least one slot is written; since the list always holds the new entry,
            // every call that gets past the duplicate check reports true.
            isAdded = true;
        }
        list = null;
        // Saves the prefs to disk at once, so the history survives a crash before the next
        // automatic save.
        PlayerPrefs.Save();

        callback?.Invoke(isAdded);
    }

    /// <summary>
    /// Moves the user with this id to slot 0 and fills any null or empty argument from that user's
    /// stored values. If the id has no slot, the missing fields stay as passed and a new entry is
    /// put first.
    /// </summary>
    public static void UpdateMeList(string id, string nickname = null, string profileImg = null, string autoLogin = null)
    {
        List<string[]> list = new List<string[]>();

        for (int i = 0; i < 32; i++)
        {
            if (GetSharedData().GetPlayerPrefsString("MeListID" + i, "") == id)
            {
                // Fallback values are read before the slot's keys are deleted below; the reverse
                // order would lose them.
                if (string.IsNullOrEmpty(nickname))
                    nickname = GetSharedData().GetPlayerPrefsString("MeListNickname" + i);
                if (string.IsNullOrEmpty(profileImg))
                    profileImg = GetSharedData().GetPlayerPrefsString("MeListProfileImg" + i);
                if (string.IsNullOrEmpty(autoLogin))
                    autoLogin = GetSharedData().GetPlayerPrefsString("MeListAutoLogin" + i);

                // Deleting the old slot leaves a gap that the rebuild below closes.
                PlayerPrefs.DeleteKey("MeListID" + i);
                PlayerPrefs.DeleteKey("MeListNickname" + i);
                PlayerPrefs.DeleteKey("MeListProfileImg" + i);
                PlayerPrefs.DeleteKey("MeListAutoLogin" + i);

                break;
            }
        }

        list.Add(new string[4] { id, nickname, profileImg, autoLogin });

        for (int i = 0; i < 32; i++)
        {
            // Uses continue rather than break, so empty slots anywhere are skipped and later
            // entries still move up. Example: entries in slots 0,1,2 with the user in slot 1
            // become user, slot 0 entry, slot 2 entry.
            if (GetSharedData().GetPlayerPrefsString("MeListID" + i, "") == "") continue;

            string c_id       = GetSharedData().GetPlayerPrefsString("MeListID" + i);
            string c_nick     = GetSharedData().GetPlayerPrefsString("MeListNickname" + i);
            string c_proImg   = GetSharedData().GetPlayerPrefsString("MeListProfileImg" + i);
            string c_autoLg   = GetSharedData().GetPlayerPrefsString("MeListAutoLogin" + i);

            list.Add(new string[4] { c_id, c_nick, c_proImg, c_autoLg });
        }

        // Capped at 32: with an unknown id and a full list, 33 entries are collected and the last
        // one is not written.
        for (int i = 0; i < list.Count && i < 32; i++)
        {
            //최대 32명 저장
            GetSharedData().SetPlayerPrefsString("MeListID" + i, list[i][0]);
            GetSharedData().SetPlayerPrefsString("MeListNickname" + i, list[i][1]);
            GetSharedData().SetPlayerPrefsString("MeListProfileImg" + i, list[i][2]);
            GetSharedData().SetPlayerPrefsString("MeListAutoLogin" + i, list[i][3]);
        }
        list = null;
        PlayerPrefs.Save();
    }
    #endregion

    #region c#

    /// <summary>
    /// DB Name : DorvoRixDB.bytes
    /// </summary>
    /// <returns></returns>

    public static string GetDBFilePath()
    {
        // The database lives in persistentDataPath because that folder is writable on every
        // platform. The copy inside Resources is only a seed.
        string path = System.IO.Path.Combine(Application.persistentDataPath, @"DorvoRixDB.bytes");
        // The bundled bytes are copied only when no file exists yet; an existing file is never
        // overwritten, so local changes persist across launches.
        if (!System.IO.File.Exists(path)) {
            byte[] bytes = (Resources.Load("DorvoRixDB") as TextAsset).bytes;
            System.IO.File.WriteAllBytes(path, bytes);
        }
        // Returns a connection string with a "URI=file:" prefix rather than a bare path.
        return $"URI=file:{path}";
    }
    #endregion

    #region Unity
    /// <summary>
    /// GameObject의 tree명을 조회한다.
    /// EX) /Canvas/Main/ButtonHole (Title)
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public static string GetTreeName(GameObject go)
    {
        // A null object gives an empty string rather than throwing.
        if (null == go)
        {
            return "";
        }

        string tree = go.name;

        // Walks up to the scene root, putting each parent's name in front. Example: Button under
        // Main under Canvas gives "Canvas/Main/Button", and the step below makes it
        // "/Canvas/Main/Button".
        while ((null != go.transform.parent))
        {
            go = go.transform.parent.gameObject;
            tree = go.name + "/" + tree;
        }

        tree = ("/" + tree);
        return tree;
    }

    /// <summary>
    /// GameObject를 조회한다
    /// GameObject에서는 TAG_CANVAS, TAG_MODAL_WINDOWS에 해당하는 game object를 찾는 것을 확장했다
    /// </summary>
    /// <param name="goTag"></param>
    /// <returns></returns>
    public static UnityEngine.GameObject FindGameObject(string goTag)
    {
        // first, find by tag
        UnityEngine.GameObject go = UnityEngine.GameObject.FindGameObjectWithTag(goTag);
        // If the tag search fails, the modal-windows object is looked up by its path under the
        // root Canvas.
        if (null == go && goTag.Equals(IVConfig.TAG_MODAL_WINDOWS))
        {
            go = UnityEngine.GameObject.Find("/Canvas/" + IVConfig.TAG_MODAL_WINDOWS);
            if (null == go)
            {
                UnityEngine.Debug.LogError("Error: Can't find '" + goTag + "'");
            }
        }

        // Canvas fallback: either the main canvas tag or its alias maps to a root object with the
        // canvas name. Any other tag that is not found returns null with no log.
        if (null == go)
        {
            if (goTag.Equals(IVConfig.TAG_CANVAS) || goTag.Equals(IVConfig.TAG_CANVAS_ALIAS))
            {
                go = UnityEngine.GameObject.Find("/" + IVConfig.TAG_CANVAS);
                if (null == go)
                {
                    UnityEngine.Debug.LogError("Error: Can't find '" + goTag + "'");
                }
            }
        }

        return go;
    }
    #endregion

    #region Popup

    /// <summary>
    /// Add popup in the popup list
    /// </summary>
    /// <param name="popup"></param>
    public static void AddPopup(GameObject popup)
    {
        // Newest popup on top; RemovePopup relies on this order.
        IVUtil.PopupList.Push(popup);
    }

    /// <summary>
    /// Close popup
    /// </summary>
    /// <param name="ago"></param>
    public static void ClosePopup(GameObject ago)
    {
        // Logs a warning and returns on null.
        if (null == ago)
        {
            Debug.LogWarning("Trying to close NULL popup");
            return;
        }

        Debug.Log("Trying to close popup:" + GetTreeName(ago));

        // Objects without an IVBasePopup component are logged and left open; removal from
        // PopupList is not done here.
        IVBasePopup popup = ago.GetComponent<IVBasePopup>();
        if (popup)
        {
            popup.Close();
        }
    }

    /// <summary>
    /// remove popup that matched in the popup list
    /// </summary>
    /// <param name="popup"></param>
    public static void RemovePopup(GameObject popup)
    {
        // Returns when PopupCount is zero, before any Pop is attempted.
        if (IVUtil.PopupCount == 0)
        {
            return;
        }

        Stack<GameObject> t = new Stack<GameObject>();

        // Pops until the target is found or one item is left, holding the others in t. The matched
        // popup is not kept, so it leaves the stack. Example: stack A,B,C with C on top; removing
        // B pops C into t, then pops B and stops.
        for (GameObject temp = IVUtil.PopupList.Pop(); IVUtil.PopupList.Count > 0 && temp != popup; temp = IVUtil.PopupList.Pop())
        {
            t.Push(temp);
        }

        // Pushes the held items back, restoring their original order: in the example the stack
        // ends as A,C.
        while (t.Count > 0)
        {
            IVUtil.PopupList.Push(t.Pop());
        }
    }

    /// <summary>
    /// create popup and return game object
    /// </summary>
    /// <param name="popupPrefab"></param>
    /// <returns></returns>
    public static GameObject CreatePopup(GameObject popupPrefab)
    {
        // Every Show*Popup goes through here, so all popups share the modal-windows parent and
        // draw in its canvas.
        GameObject objectModalWindows = FindGameObject(IVConfig.TAG_MODAL_WINDOWS);
        if (null == objectModalWindows)
        {
            // Without the container no instance is made and null is returned.
            Debug.LogError("Error: Failed to CreaetPopup: Not found Modal Windows");
            return null;
        }

        Transform trModalWindows = objectModalWindows.GetComponent<Transform>();
        GameObject popup = UnityEngine.GameObject.Instantiate(popupPrefab, trModalWindows);
        // Forced active and scaled to one whatever the prefab's saved state, so a prefab saved
        // inactive or scaled still shows at full size.
        popup.SetActive(true);
        popup.transform.localScale = Vector3.one;
        return popup;
    }

    /// <summary>
    /// Loads the prefab from Resources, creates it under the modal windows, sets its texts and
    /// callback, then opens it with a 0f argument. Set runs before Open, so the popup has its
    /// content when it opens.
    /// </summary>
    public static void ShowConfirmAndDescriptionPopup(string title, string description, string okText, Action<GameObject, int> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmAndDescriptionPopup"));
        IVConfirmAndDescriptionPopup popup = obj.GetComponent<IVConfirmAndDescriptionPopup>();
        popup.Set(title, description, okText, callback);
        popup.Open(0f);
    }

    /// <summary>
    /// Same as the overload above with an email passed on to the popup's Set.
    /// </summary>
    public static void ShowConfirmAndDescriptionPopup(string title, string description, string okText, string email, Action<GameObject, int> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmAndDescriptionPopup"));
        IVConfirmAndDescriptionPopup popup = obj.GetComponent<IVConfirmAndDescriptionPopup>();
        popup.Set(title, description, okText, email, callback);
        popup.Open(0f);
    }

    /// <summary>
    /// The following overloads reuse one prefab and differ only in which Set overload they call: ok
    /// only; ok and cancel; ok and cancel with a timeout; or three buttons.
    /// </summary>
    public static void ShowConfirmPopup(string title, string okText, Action<GameObject, int> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmPopup"));
        IVConfirmPopup popup = obj.GetComponent<IVConfirmPopup>();
        popup.Set(title, okText, callback);
        popup.Open(0f);
    }

    public static void ShowConfirmPopup(string title, string okText, string cancelText, Action<GameObject, int> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmPopup"));
        IVConfirmPopup popup = obj.GetComponent<IVConfirmPopup>();
        popup.Set(title, okText, cancelText, callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 제한 시간 있는 확인 창
    /// </summary>
    /// <param name="title"></param>
    /// <param name="okText"></param>
    /// <param name="cancelText"></param>
    /// <param name="callback"></param>
    public static void ShowConfirmPopup(string title, string okText, string cancelText, float timeout, Action<GameObject, int> callback = null)
    {
        // The timeout value is handled by the popup's Set; this method only passes it on.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmPopup"));
        IVConfirmPopup popup = obj.GetComponent<IVConfirmPopup>();
        popup.Set(title, okText, cancelText, timeout, callback);
        popup.Open(0f);
    }

    public static void ShowConfirmPopup(string title, string okText, string cancelText, string etcText, Action<GameObject, int> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVConfirmPopup"));
        IVConfirmPopup popup = obj.GetComponent<IVConfirmPopup>();
        popup.Set(title, okText, cancelText, etcText, callback);
        popup.Open(0f);
    }

    public static void ShowExitPopup(string title, string okText, bool exitCheck_flg = true, Action<GameObject, int> callback = null)
    {
        Debug.LogError("ShowExitPopup:--------------------");
    }

    /// <summary>
    /// 결제 완료 팝업
    /// </summary>
    /// <param name="success">결제 완료 여부</param>
    /// <param name="callback">Callback</param>
    public static void ShowPaymentConfirmPopup(bool success, Action<bool> callback)
    {
        // Passes the payment result to the popup, which reports back through the bool callback.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVPaymentConfirmPopup"));
        IVPaymentConfirmPopup popup = obj.GetComponent<IVPaymentConfirmPopup>();
        popup.Set(success, callback);
        popup.Open(0f);
    }

    public static void ShowTutorialPopup(Action<bool> callback)
    {
        // IVTutorialPopup and IVTutorial below are separate prefabs with different callback types.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVTutorialPopup"));
        IVTutorialPopup popup = obj.GetComponent<IVTutorialPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    //common
    public static void ShowTutorial(Action callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVTutorial"));
        IVTutorial popup = obj.GetComponent<IVTutorial>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// show signup popup
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowSignupPopup(Action<string, bool> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVSignupPopup"));
        IVSignupPopup popup = obj.GetComponent<IVSignupPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 아이디 찾기 팝업
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowFindIDPopup(Action<GameObject, bool> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVFindIDPopup"));
        IVFindIDPopup popup = obj.GetComponent<IVFindIDPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    public static void ShowFindPWPopup(Action<GameObject, bool> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVFindPWPopup"));
        IVFindPWPopup popup = obj.GetComponent<IVFindPWPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 로그인 팝업 생성
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowLoginPopup(Action<GameObject, bool> callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVLoginPopup"));
        IVLoginPopup popup = obj.GetComponent<IVLoginPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 비밀번호 변경
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowChangePasswordPopup(Action<bool> callback)
    {
        // Loads from the "Popup" folder, not "Popup2", as do the other change-account-field popups
        // below.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup/IVChangePasswordPopup"));
        IVChangePasswordPopup popup = obj.GetComponent<IVChangePasswordPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 손잡이 변경
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowChangeHandedPopup(Action<bool> callback)
    {
        // The handedness prefab is loaded, but its component is fetched as IVChangePasswordPopup,
        // so that type's Set and Open are the ones called.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup/IVChangeHandedPopup"));
        IVChangePasswordPopup popup = obj.GetComponent<IVChangePasswordPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 닉네임 변경
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowChangeNicknamePopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup/IVChangeNicknamePopup"));
        IVChangeNicknamePopup popup = obj.GetComponent<IVChangeNicknamePopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 이메일 변경
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowChangeEmailPopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup/IVChangeEmailPopup"));
        IVChangeEmailPopup popup = obj.GetComponent<IVChangeEmailPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 본인 인증 이메일 보내기
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowEmailVerificationPopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVEmailVerificationPopup"));
        IVEmailVerificationPopup popup = obj.GetComponent<IVEmailVerificationPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 개인정보처리방침 팝업
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowTermsPopup(bool Privacy, Action<bool> callback = null)
    {
        // The bool chooses which terms content the popup shows; it is passed straight to Set.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVTermsPopup"));
        IVTermsPopup popup = obj.GetComponent<IVTermsPopup>();
        popup.Set(Privacy, callback);
        popup.Open(0f);
    }

    /// <summary>
    /// 대전방 생성 팝업
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowMultiCreatePopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVCreateAGamePopup"));
        IVCreateAGamePopup popup = obj.GetComponent<IVCreateAGamePopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    public static void ShowNotificationPopup(IVNoticeManager.NoticeData notice)
    {
        // Loads the "_ver2" prefab but fetches the IVNotificationPopup component, passing the
        // notice data unchanged.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVNotificationPopup_ver2"));
        IVNotificationPopup popup = obj.GetComponent<IVNotificationPopup>();
        popup.Set(notice);
        popup.Open(0f);
    }

    //common
    public static void ShowBluetoothPopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVBluetoothPopup"));
        IVBluetoothPopup popup = obj.GetComponent<IVBluetoothPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    //common
    public static void ShowBluetoothDisconnectPopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVBluetoothDisconnectPopup"));
        IVBluetoothDisconnectPopup popup = obj.GetComponent<IVBluetoothDisconnectPopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    public static void ShowMiniAlertPopup(string title, string description, string leftbuttontext, string rightbuttontext, Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVMiniAlertPopup"));
        IVMiniAlertPopup popup = obj.GetComponent<IVMiniAlertPopup>();
        popup.Set(title, description, leftbuttontext, rightbuttontext, callback);
        popup.Open(0f);
    }

    public static void ShowMiniAlertPopup(string title, string description, string leftbuttontext, IVConfig.AlertType type, Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVMiniAlertPopup"));
        IVMiniAlertPopup popup = obj.GetComponent<IVMiniAlertPopup>();
        popup.Set(title, description, leftbuttontext, type, callback);
        popup.Open(0f);
    }

    public static void ShowFirmwarePopup(int update_mmi, int update_lm, string[] downloadurl, string[] ver, Action<bool> callback)
    {
        // Firmware arguments, including the URL and version arrays, are passed unchanged to the
        // popup's Set.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVFirmwarePopup"));
        IVFirmwarePopup popup = obj.GetComponent<IVFirmwarePopup>();
        popup.Set(update_mmi, update_lm, downloadurl, ver, callback);
        popup.Open(0f);
    }

    public static void ShowGameSceneEntrancePopup(Action<bool> callback)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVGameSceneEntrancePopup"));
        IVGameSceneEntrancePopup popup = obj.GetComponent<IVGameSceneEntrancePopup>();
        popup.Set(callback);
        popup.Open(0f);
    }

    public static void ShowSettingPopup(IVGameSetting.GameSettingEnum data, Action<bool> callback = null)
    {
        // Loads the "_ver2" settings prefab and passes the setting enum that the popup should
        // show.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVSettingPopup_ver2"));
        IVSettingPopup_ver2 popup = obj.GetComponent<IVSettingPopup_ver2>();
        popup.Set(data, callback);
        popup.Open(0f);
    }

    public static void ShowChooseDataPopup(List<(string scene, List<IVGameData.GameDataEnum>)> dataEnumList, IVGameData.GameDataEnum removeGameData)
    {
        Debug.Log("IVChooseDataPopup");
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVChooseDataPopup"));
        IVChooseDataPopup popup = obj.GetComponent<IVChooseDataPopup>();
        popup.Set(dataEnumList, removeGameData);
        popup.Open(0f);
    }

    public static void ShowAimingStickPopup()
    {
        Debug.Log("IVAimingStickPopup");
        // No Set call: this popup and the coupon one below open with no arguments or callback.
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVAimingStickPopup"));
        IVAimingStickPopup popup = obj.GetComponent<IVAimingStickPopup>();
        popup.Open(0f);
    }

    public static void ShowCouponCodeRegisterPopup()
    {
        Debug.Log("IVCouponCodeRegisterPopup");
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVCouponCodeRegisterPopup"));
        IVCouponCodeRegisterPopup popup = obj.GetComponent<IVCouponCodeRegisterPopup>();
        popup.Open(0f);
    }

    public static void ShowGameMenuPopup(Action callback = null)
    {
        GameObject obj = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVGameMenuPopup"));
        IVGameMenuPopup popup = obj.GetComponent<IVGameMenuPopup>();
        // This popup takes its callback through SetCallback rather than Set.
        popup.SetCallback(callback);
        popup.Open(0f);
    }

    #endregion

    /// <summary>
    /// Returns true when every sampled point around (x, y) is flat enough for the given stimp. The
    /// y argument is used as the world z coordinate.
    /// </summary>
    private static bool Check_hole_location(float x, float y, float stimp)
    {

        int ri, ro;
        float angle = 0;

        float ri_max = 0;
        float ro_max = 0;
        bool flag = false;

        // Inner slope limit in degrees: 3.5 for stimp 7 or less, 1.7 for 14 or more, linear in
        // between. Example: stimp 10.5 gives -1.3*1.5+4.3 = 2.35.
        if (stimp >= 14)
            ri_max = 1.7f;
        else if (stimp <= 7)
            ri_max = 3.5f;
        else
            ri_max = -1.3f * stimp / 7 + 4.3f;

        // Outer limit from 4.5 down to 2.5 over the same range; at stimp 10.5 it is -2*1.5+6.5 =
        // 3.5.
        if (stimp >= 14)
            ro_max = 2.5f;
        else if (stimp <= 7)
            ro_max = 4.5f;
        else
            ro_max = -2f * stimp / 7 + 6.5f;

        // Both limits are raised by 25%, so stimp 10.5 allows 2.9375 inside and 4.375 outside.
        ri_max *= 1.25f;
        ro_max *= 1.25f;

        // Inner area: a 5x5 grid with 0.5 spacing, offsets from -1 to +1 on each axis. The first
        // sample steeper than the inner limit ends both loops.
        for (ri = -2; ri <= 2; ri++)
        {
            for (ro = -2; ro <= 2; ro++)
            {
                // A sample whose raycasts miss is skipped, not counted as too steep.
                if (Get_grad_mag(x + ro * 0.5f, y + ri * 0.5f, ref angle))
                {
                    if (angle > ri_max)
                    {
                        flag = true;
                    }
                }

                if (flag)
                    break;
            }

            if (flag)
                break;
        }

        if (flag)
            return false;

        // Outer ring: a 9x9 grid reaching offsets of -2 to +2, skipping the inner 5x5 already
        // checked, which leaves 56 samples held to the looser outer limit. The flag is false here
        // because a true value returned above.
        for (ri = -4; ri <= 4; ri++)
        {
            for (ro = -4; ro <= 4; ro++)
            {
                if (ri >= -2 && ri <= 2 && ro >= -2 && ro <= 2)
                {
                    continue;

                }
                if (Get_grad_mag(x + ro * 0.5f, y + ri * 0.5f, ref angle))
                {
                    if (angle > ro_max)
                    {
                        flag = true;
                    }
                }

                if (flag)
                    break;
            }

            if (flag)
                break;
        }

        if (flag)
            return false;

        return true;
    }


    /// <summary>
    /// Estimates the slope at (x, z) in degrees from four downward raycasts 0.1 to each side. It
    /// returns false, with mag unchanged, if any raycast misses the "Onemesh" layer.
    /// </summary>
    private static bool Get_grad_mag(float x, float z, ref float mag)
    {

        float y0 = 0;
        float y1 = 0;
        float y2 = 0;
        float y3 = 0;
        float gradz, gradx;
        Vector3 orig;
        RaycastHit hit;
        // Every ray starts at RayHeight, so ground above that height is never hit.
        orig.y = RayHeight;
        orig.x = x - 0.1f;
        orig.z = z;

        if (Physics.Raycast(orig, Vector3.down, out hit, Mathf.Infinity, FindLayerMask("Onemesh")))
        {
            y0 = hit.point.y;
        }
        else
        {
            return false;
        }

        orig.x = x + 0.1f;
        orig.z = z;

        if (Physics.Raycast(orig, Vector3.down, out hit, Mathf.Infinity, FindLayerMask("Onemesh")))
        {
            y1 = hit.point.y;
        }
        else
        {
            return false;
        }

        orig.x = x;
        orig.z = z - 0.1f;

        if (Physics.Raycast(orig, Vector3.down, out hit, Mathf.Infinity, FindLayerMask("Onemesh")))
        {
            y2 = hit.point.y;
        }
        else
        {
            return false;
        }

        orig.x = x;
        orig.z = z + 0.1f;

        if (Physics.Raycast(orig, Vector3.down, out hit, Mathf.Infinity, FindLayerMask("Onemesh")))
        {
            y3 = hit.point.y;
        }
        else
        {
            return false;
        }

        // Central difference over a 0.2 span, so dividing by 0.2 is multiplying by 5. Example:
        // y1-y0 = 0.02 gives gradx 0.1.
        gradx = (y1 - y0) * 5;
        gradz = (y3 - y2) * 5;
        // Atan turns each gradient into an angle in radians, and 57.29578 (180/π) turns it into
        // degrees: 0.1 gives about 5.71.
        float gradx_ = Mathf.Atan(gradx) * 57.29578f;
        float gradz_ = Mathf.Atan(gradz) * 57.29578f;
        // The two per-axis angles combine like vector parts, so 5.71 on x and 0 on z give about
        // 5.71. This value is compared against the stimp limits.
        float angle = Mathf.Sqrt(gradx_ * gradx_ + gradz_ * gradz_);
        mag = angle;
        return true;
    }
}

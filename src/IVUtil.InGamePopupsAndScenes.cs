/*
 * Static helpers on the partial IVUtil class that open in-game popups, switch scenes with
 * coroutines, look up the controlling component of the current scene, fetch sprites from atlases,
 * time a TCP connection and decode multiplayer position and ready messages. Each popup helper
 * follows the same path: load a prefab from Resources under Popup2, pass it to CreatePopup, fetch
 * the popup component, configure it and only then call Open. _waitingPopup keeps the single
 * waiting popup between ShowWaitingPopup and CloseWaitingPopup. The position setters write
 * _multiHolePos or _multiBallPos before raising their wait flags. The scene getters return null
 * unless the active scene has the expected name.
 */
#define IV_DEBUG_ON

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using TNet;

//----------------------------------------------
// TNet Client enable
//----------------------------------------------
public sealed partial class IVUtil {
    // InGame 세팅 팝업
    public static void ShowSettingInGamePopup(Action callback = null) 
    {
        // The click sound plays before the scene check, so it is heard even in LoadingScene, where
        // no popup opens. The settings prefab is chosen from the active scene's exact,
        // case-sensitive name, so callers must be in one of the listed scenes.
        IVSoundHelper.PlayMenuClick();

        GameObject resource = null;
        string activeSceneName = GetActiveSceneName();

        switch (activeSceneName)
        {
            case "DrivingRange":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInDrivingRangesPopup");
                break;
            case "DrivingRangeDataMode":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInDrivingRangesDataModePopup");
                break;
            case "Mode_Putting":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInPuttingPopup");
                break;
            case "PuttingDataMode":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInPuttingDataModePopup");
                break;
            case "Mode_NearPin":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInNearpinPopup");
                break;
            case "NearPinDataMode":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInNearpinDataModePopup");
                break;
            case "Game":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInGamePopup");
                break;
            case "Multi":
                resource = Resources.Load<GameObject>("Popup2/IVSettingInMultiPopup");
                break;
            // No settings popup is offered while the loading scene is active.
            case "LoadingScene":
                return;
            // Any unlisted scene name ends here with an exception rather than a null prefab
            // reaching CreatePopup.
            default:
                throw new Exception("ShowSettingInGamePopup ERROR");
        }

        GameObject go = CreatePopup(resource);

        // All eight scene prefabs are read through IVEditSettingPopup, so each must carry that
        // component or the next line fails on a null reference.
        IVEditSettingPopup popup = go.GetComponent<IVEditSettingPopup>();
        popup.SetCallback(callback);
        popup.Open();
    }

    // Player setting 팝업
    public static void ShowPlayerSettingPopup() {
        Debug.Log("ShowPlayerSettingPopup:--------------------");
        GameObject go = CreatePopup(Resources.Load<GameObject>("Popup2/IVPlayerSettingPopup"));
        IVPlayerSettingPopup popup = go.GetComponent<IVPlayerSettingPopup>();
        popup.Open();
    }

    // sleepy popup
    public static void ShowSleepPopup(Action callback) 
    {
        Debug.Log("ShowSleepPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVSleepPopup");
        GameObject go = CreatePopup(prefab);
        IVSleepPopup popup = go.GetComponent<IVSleepPopup>();
        popup.Set(callback);
        popup.Open();
    }

    // 클럽 거리 세팅 팝업 (Real Game Only)
    public static void ShowClubDistanceSettingPopup(Action callback = null) 
    {
        Debug.Log("ShowClubDistanceSettingPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVClubDistanceSettingPopup");
        GameObject go = CreatePopup(prefab);
        // The club distance, environment and configuration popups also use IVEditSettingPopup, so
        // only the prefab differs among these helpers.
        IVEditSettingPopup popup = go.GetComponent<IVEditSettingPopup>();
        popup.SetCallback(callback);
        popup.Open();
    }

    // 환경변수 세팅 팝업
    public static void ShowEnvironmentSettingPopup(Action callback = null) 
    {
        Debug.Log("ShowEnvironmentSettingPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVEnvironmentSettingPopup");
        GameObject go = CreatePopup(prefab);
        IVEditSettingPopup popup = go.GetComponent<IVEditSettingPopup>();
        popup.SetCallback(callback);
        popup.Open();
    }

    // 환경변수 세팅 팝업
    public static void ShowConfigurationsSettingPopup(Action callback = null) 
    {
        Debug.Log("ShowConfigurationsSettingPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVConfigurationsSettingPopup");
        GameObject go = CreatePopup(prefab);
        IVEditSettingPopup popup = go.GetComponent<IVEditSettingPopup>();
        popup.SetCallback(callback);
        popup.Open();
    }

    // 클럽 변경 팝업
    public static void ShowClubChangePopup(Action callback, bool selectablePutter = false) {
        Debug.Log("ShowClubChangePopup:--------------------");

        IVSoundHelper.PlayMenuClick();

        GameObject prefab = Resources.Load<GameObject>("Popup2/IVClubChangePopup_ver2");
        GameObject go = CreatePopup(prefab);
        IVClubChangePopup popup = go.GetComponent<IVClubChangePopup>();
        // selectablePutter defaults to false when the caller omits it.
        popup.Set(callback, selectablePutter);
        popup.Open();
    }

    // 멀리건 팝업
    public static void ShowMulliganPopup(IVPlayerInfoSO playerInfo, Action<bool> callback) {
        Debug.Log("ShowMulliganPopup:--------------------");

        IVSoundHelper.PlayMenuClick();

        GameObject prefab = Resources.Load<GameObject>("Popup2/IVMulliganPopup");
        GameObject go = CreatePopup(prefab);
        IVMulliganPopup popup = go.GetComponent<IVMulliganPopup>();
        // The player info and the bool callback go to the popup unchanged. ShowHintPopup below
        // follows the same shape with a different prefab and component.
        popup.Set(playerInfo, callback);
        popup.Open();
    }

    // HINT 팝업
    public static void ShowHintPopup(IVPlayerInfoSO playerInfo, Action<bool> callback) {
        Debug.Log("ShowMulliganPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVHintPopup");
        GameObject go = CreatePopup(prefab);
        IVHintPopup popup = go.GetComponent<IVHintPopup>();
        popup.Set(playerInfo, callback);
        popup.Open();
    }

    // Session 팝업
    public static void ShowSessionPopup(bool isSave, string message) {
        Debug.Log("ShowSessionPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVSessionPopup");
        GameObject go = CreatePopup(prefab);
        IVSessionPopup popup = go.GetComponent<IVSessionPopup>();
        popup.Set(isSave, message);
        popup.Open();
    }

    // 에러 팝업
    public static void ShowErrorPopup(string titleLocalizationKey, string contentLocalizationKey, IVErrorCode errorCode, UnityEngine.Events.UnityAction retry) {
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVErrorPopup");
        GameObject go = CreatePopup(prefab);
        IVErrorPopup popup = go.GetComponent<IVErrorPopup>();
        // Besides the caller's retry action, GoToMainMenu is always passed as a second action for
        // the popup.
        popup.Set(titleLocalizationKey, contentLocalizationKey, errorCode, retry, GoToMainMenu);
        popup.Open();
    }

    // 대기 팝업
    public static void ShowWaitingPopup() {
        // Closing first keeps at most one waiting popup alive, since _waitingPopup can track only
        // one object.
        CloseWaitingPopup();
        
        Debug.Log("ShowWaitingPopup:--------------------");
        GameObject prefab = Resources.Load<GameObject>("Popup2/IVWaitingPopup");
        _waitingPopup = CreatePopup(prefab);
        IVWaitingPopup popup = _waitingPopup.GetComponent<IVWaitingPopup>();
        popup.Open();
    }

    public static void CloseWaitingPopup() {
        // A Unity object that was already destroyed also compares equal to null here, so such a
        // reference is skipped. The field is cleared either way, so a repeated call does nothing.
        if (_waitingPopup != null) {
            RemovePopup(_waitingPopup);
            GameObject.Destroy(_waitingPopup);
        }
        _waitingPopup = null;
    }

    // 비동기 씬 로드
    public static IEnumerator SceneChange(string dst, string current) {
        // 포인터 삭제
        GameObject pointer = GameObject.FindGameObjectWithTag("Modal Windows");
        // FindGameObjectWithTag returns a single object, so only one object with each tag is
        // destroyed before loading begins.
        if (pointer != null) {
            GameObject.Destroy(pointer);
        }

        GameObject es = GameObject.FindGameObjectWithTag("EventSystem");
        if (es != null) {
            GameObject.Destroy(es);
        }

        // Additive mode keeps the current scene loaded beside dst.
        AsyncOperation m_Async = SceneManager.LoadSceneAsync(dst, LoadSceneMode.Additive);

        m_Async.allowSceneActivation = false;

        float pro = m_Async.progress;
                   
        // While allowSceneActivation is false, Unity holds progress at 0.9, so this loop waits for
        // the load to finish without switching scenes.
        while ( pro < 0.9f ) 
        {
            pro = m_Async.progress;
            yield return null;
        }

        m_Async.allowSceneActivation = true;  

        // After activation is allowed, the coroutine polls isDone at the end of each frame until
        // the scene is fully in.
        while (!m_Async.isDone) {
            yield return IVUtil.YieldInstructionCache.WaitForEndOfFrame;
        }

        // Making dst the active scene lets methods that check the active scene name, such as
        // GetMain or ShowSettingInGamePopup, see the new scene. It must run after isDone, because
        // the scene has to be loaded before it can be made active.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(dst));

        // This delegate runs only after dst is loaded and active.
        IVMoveToLandingPageDelegate();
        yield return null;
    }

    // 비동기 씬 로드2
    public static IEnumerator SceneChange(string dst, Action callback) {
        // Single mode unloads every other scene when dst activates. Otherwise this follows the
        // same hold-at-0.9 then activate sequence as the overload above.
        AsyncOperation m_Async = SceneManager.LoadSceneAsync(dst);

        m_Async.allowSceneActivation = false;

        float pro = m_Async.progress;

        while ( pro < 0.9f ) 
        {
            pro = m_Async.progress;
            yield return null;
        }

        m_Async.allowSceneActivation = true;  

        while (!m_Async.isDone) {
            yield return IVUtil.YieldInstructionCache.WaitForEndOfFrame;
        }

        // The callback runs after the load completes and is called without a null check, so
        // callers must pass an action.
        callback();
    }

    // 그린 스피드 트랜스 (Real Game Only)
    public static string GetGreenSpeedUnitTrans(int greenSpeed)
    {
        string trans = "";

        // 1M_METRIC,
        // 1Y_METRIC,
        if( IVGameSetting._distanceUnit == 0 )
        {
            // For unit 0, indexes 0 to 4 map to 2.4 through 3.6 in steps of 0.3. Any other value,
            // such as 5 or -1, falls to the default and gives "3.9".
            switch( greenSpeed )
            {
                //	0		2.4m
                //  1	    2.7m
                //  2		3.0m
                //  3		3.3m
                //  4		3.6m
                case 4: trans = "3.6"; break;
                case 3: trans = "3.3"; break;
                case 2: trans = "3.0"; break;
                case 1: trans = "2.7"; break;
                case 0: trans = "2.4"; break;
                default: trans = "3.9"; break;
            }
        }
        else
        {
            // For any non-zero unit, indexes 0 to 4 map to 8 through 12, and any other value gives
            // "13". For example, greenSpeed 2 gives "10".
            switch( greenSpeed )
            {
                //	0		8yd	
                //  1	    9yd	
                //  2		10yd
                //  3		11yd
                //  4		12yd
                case 4: trans = "12"; break;
                case 3: trans = "11"; break;
                case 2: trans = "10"; break;
                case 1: trans = "9"; break;
                case 0: trans = "8"; break;
                default: trans = "13"; break;
            }
        }
        return trans;
    }

    // 홀 수 Text 변환 (Real Game Only)
    public static string GetHoleCountTrans(string holeCount = null) 
    {
        // A null or empty argument falls back to the stored hole setting, converted to its string
        // form.
        if (string.IsNullOrEmpty(holeCount)) {
            holeCount = IVGameSetting._numberOfHoles.ToString();
        }

        // 3Hole, 9Hole만...
        string ret = null;
        // Only the codes "0" and "1" are translated, into "3" and "9". Any other code returns
        // null, so callers must handle a null result.
        switch (holeCount) {
            case "0":
            ret = "3";
                break;
            case "1":
            ret = "9";
                break;
        }

        return ret;
    }

    // is Host
    public static bool IsHosting() 
    {
        // The hosting check and GetPlayerNum both use the last joined channel.
        return TNManager.IsHosting(TNManager.lastChannelID);
    }

    // Main scene 에서만 동작한다.
    public static IVMain GetIVMain() {
        // 현재 scene이 Main일 경우만 체크
        Scene activeScene = SceneManager.GetActiveScene();
        // GetIVMain expects IVMain on the Canvas/Main Panels child. GetMain below looks for it on
        // Canvas itself.
        if (activeScene.name != "Main") {
            Debug.LogWarning("Warning: Active scene is not WhiteMain scene!!!!!");
            return null;
        }
        
        IVMain mainMenu = null;
        // A leading slash limits GameObject.Find to that exact path from a root object. Inactive
        // objects are not found, which leads to the warning and a null return.
        GameObject panels = GameObject.Find("/Canvas/Main Panels");
        if (panels != null) {
            mainMenu = panels.GetComponent<IVMain>();
            if (mainMenu == null) {
                Debug.LogWarning("Warning: There are no MainMeu in Canvas");
            }
        } else {
            Debug.LogWarning("Warning: There are no MainMeu in Canvas");
        }
        return mainMenu;
    }

    // number of player 
    public static int GetPlayerNum()
    {
        // For example, two other players in the channel gives 3.
        return TNManager.GetPlayers(TNManager.lastChannelID).Count + 1; // me + others
    }

    public static void UpdateApp() {
        Debug.LogWarning("major update (force update): We need to update, goto Intro!!!!");  
        string title = "Update.Title";
        string confirm = "Common.Yes";
        // Both handler arguments are ignored. Confirming always loads Intro in single mode, which
        // replaces all loaded scenes.
        ShowConfirmPopup(title, confirm, null, (GameObject ago, int req) => {
            SceneManager.LoadScene("Intro");
        });
    }

    public static Sprite GetProfileImage(string str) {
        SpriteAtlas foldersAtlas = GetAtlas("ProfileFolderAtlas", false);
        // A missing atlas yields null through the null-conditional operator instead of throwing.
        return foldersAtlas?.GetSprite(str);
    }

    public static Sprite GetFlagImage(string str) {
        SpriteAtlas foldersAtlas = GetAtlas("FlagsFolderAtlas", false);
        if (foldersAtlas == null) {
            return null;
        }

        Sprite sprite = foldersAtlas.GetSprite(str);
        if (sprite == null) {
            // An unknown flag name falls back to the sprite named Garvaza_flag. The result is
            // still null if that sprite is also absent.
            sprite = foldersAtlas.GetSprite("Garvaza_flag");
        }
        return sprite;
    }

    public static Sprite GetLevelImage(int level) {
        SpriteAtlas foldersAtlas = GetAtlas("LevelFolderAtlas", false);
        if (foldersAtlas == null) {
            return null;
        }

        // The level is clamped to 1 through 12 before building the sprite name. For example, 0
        // gives level_1, 7 gives level_7 and 15 gives level_12.
        if (level <= 0) {
            level = 1;
        } else if (level > 12) {
            level = 12;
        }

        string folderName = "level_" + level;
        return foldersAtlas.GetSprite(folderName);
    }

    // Real Golf Only
    public static Sprite GetThumbnailImage(string coursePath) 
    {
        SpriteAtlas foldersAtlas = GetAtlas("GolfCourseThumbnailAtlas", false);
        // The course path is used directly as the sprite name in the thumbnail atlas.
        return foldersAtlas?.GetSprite(coursePath);
    }

    // Ping
    public static IEnumerator PingAsync(string host, int port, float timeout, Action<bool, double> callback) {
        // With no callback there is nothing to report, so no socket is created.
        if (callback == null) {
            yield break;
        }

        // An IPv4 TCP socket is used. The measured value is the time taken to complete the TCP
        // connect.
        Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
        bool completed = false;
        bool connected = false;
        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        SocketAsyncEventArgs eventArgs = new SocketAsyncEventArgs();
        try {
            // The host is first read as an IP literal. A FormatException leads to a DNS lookup
            // that takes the first returned address. Any failure along the way reports false with
            // the unchanged timeout.
            eventArgs.RemoteEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(host), port);
        } catch (System.FormatException) {
            try {
                eventArgs.RemoteEndPoint = new System.Net.IPEndPoint(System.Net.Dns.GetHostAddresses(host)[0], port);
            } catch (Exception) {
                sock.Close();
                callback(false, timeout);
                yield break;
            }
        } catch (Exception) {
            callback(false, timeout);
            yield break;
        }

		// The Completed handler may run outside Unity's main thread. It therefore only stops the
		// clock, records the result, closes the socket and sets completed, and the coroutine below
		// reports to the caller.
		eventArgs.Completed += delegate (object sender, SocketAsyncEventArgs e) {
            stopwatch.Stop();
            connected = e.SocketError == SocketError.Success;

            sock.Close();
			completed = true;
        };

        try {
            stopwatch.Start();
            // A false return means the connect finished synchronously, so the result is read from
            // eventArgs at once.
            if (!sock.ConnectAsync(eventArgs)) {
                // 동기적으로 완료된 경우 완료 이벤트가 발생하지 않는다.
                stopwatch.Stop();

                sock.Close();
                callback(eventArgs.SocketError == SocketError.Success, stopwatch.Elapsed.TotalMilliseconds);
                yield break;
            }
		} catch (Exception) {
            stopwatch.Stop();

			sock.Close();
            callback(false, timeout);
			yield break;
		}

        // The timeout counts down by frame time in seconds, checking the completed flag set by the
        // handler once per frame.
        while(!completed && timeout > 0) {
            timeout -= Time.deltaTime;
            yield return null;
        }

        if (completed) {
            // On completion, the callback gets the connect outcome and the elapsed time in
            // milliseconds.
            callback(connected, stopwatch.Elapsed.TotalMilliseconds);
        } else {
            stopwatch.Stop();

            sock.Close();
            // On a timeout, the socket is closed and the callback gets false together with the
            // remaining timeout value.
            callback(false, timeout);
        }
    }

    // Main scene 에서만 동작한다.
    public static IVMain GetMain() {
        Scene activeScene = SceneManager.GetActiveScene();
        // This lookup logs with Debug.Log rather than LogWarning and expects IVMain directly on
        // the root Canvas.
        if (activeScene.name != "Main") {
            Debug.Log("Warning: Active scene is not Main scene!!!!!");
            return null;
        }

        IVMain main = null;
        GameObject canvas = GameObject.Find("/Canvas");
        if (canvas != null) {
            main = canvas.GetComponent<IVMain>();
            if (main == null) {
                Debug.Log("Warning: There are no IVMain in Canvas");
            }
        } else {
            Debug.Log("Warning: There are no IVMain in Canvas");
        }
        return main;
    }
	
	// Real Game Only
    // Game scene 에서만 동작한다.
    public static IVGameSystem GetGameSystem() {
        // 현재 scene이 Game일 경우만 체크
        Scene activeScene = SceneManager.GetActiveScene();
        // GetGameSystem returns the IVGameSystem on /GameSystem/System, and only while the Game
        // scene is active.
        if (activeScene.name != "Game") {
            Debug.LogWarning("Warning: Active scene is not WhiteMain scene!!!!!");
            return null;
        }
        
        IVGameSystem gameSystem = null;
        GameObject system = GameObject.Find("/GameSystem/System");
        if (system != null) {
            gameSystem = system.GetComponent<IVGameSystem>();
            if (gameSystem == null) {
                Debug.LogWarning("Warning: There are no MainMeu in Canvas");
            }
        } else {
            Debug.LogWarning("Warning: There are no MainMeu in Canvas");
        }
        return gameSystem;
    }

    // DrivingRange scene 에서만 동작한다.
    public static IVDrivingRangesSystem GetDrivingRangeSystem() {
        // 현재 scene이 DrivingRange일 경우만 체크
        Scene activeScene = SceneManager.GetActiveScene();
        // GetDrivingRangeSystem returns IVDrivingRangesSystem from the root DrivingRangeSystem
        // object, and only while the DrivingRange scene is active.
        if (activeScene.name != "DrivingRange") {
            Debug.LogWarning("Warning: Active scene is not WhiteMain scene!!!!!");
            return null;
        }
        
        IVDrivingRangesSystem dRSystem = null;
        GameObject system = GameObject.Find("/DrivingRangeSystem");
        if (system != null) {
            dRSystem = system.GetComponent<IVDrivingRangesSystem>();
            if (dRSystem == null) {
                Debug.LogWarning("Warning: There are no MainMeu in Canvas");
            }
        } else {
            Debug.LogWarning("Warning: There are no MainMeu in Canvas");
        }
        return dRSystem;
    }

    // Mode_NearPin scene 에서만 동작한다.
    public static IVNearPinSceneManager GetNearpinSystem() {
        // 현재 scene이 Mode_NearPin일 경우만 체크
        Scene activeScene = SceneManager.GetActiveScene();
        // GetNearpinSystem follows the same pattern for Mode_NearPin, using the root NearpinSystem
        // object.
        if (activeScene.name != "Mode_NearPin") {
            Debug.LogWarning("Warning: Active scene is not WhiteMain scene!!!!!");
            return null;
        }
        
        IVNearPinSceneManager gameSystem = null;
        GameObject system = GameObject.Find("/NearpinSystem");
        if (system != null) {
            gameSystem = system.GetComponent<IVNearPinSceneManager>();
            if (gameSystem == null) {
                Debug.LogWarning("Warning: There are no MainMeu in Canvas");
            }
        } else {
            Debug.LogWarning("Warning: There are no MainMeu in Canvas");
        }
        return gameSystem;
    }

    // Mode_Putting scene 에서만 동작한다.
    public static IVPuttingSceneManager GetPuttingSystem() {
        // 현재 scene이 Mode_Putting일 경우만 체크
        Scene activeScene = SceneManager.GetActiveScene();
        // GetPuttingSystem follows the same pattern for Mode_Putting, using /PuttingSystem/System.
        if (activeScene.name != "Mode_Putting") {
            Debug.LogWarning("Warning: Active scene is not WhiteMain scene!!!!!");
            return null;
        }
        
        IVPuttingSceneManager gameSystem = null;
        GameObject system = GameObject.Find("/PuttingSystem/System");
        if (system != null) {
            gameSystem = system.GetComponent<IVPuttingSceneManager>();
            if (gameSystem == null) {
                Debug.LogWarning("Warning: There are no MainMeu in Canvas");
            }
        } else {
            Debug.LogWarning("Warning: There are no MainMeu in Canvas");
        }
        return gameSystem;
    }

    // 문자열 분석 (Channel Room)
    public static string ParseLevelStr(string k, string cinfo) {
        // A null or empty key or info string returns an empty string, the same value returned when
        // the key is not found.
        if (string.IsNullOrEmpty(k) || string.IsNullOrEmpty(cinfo)) {
            Debug.LogWarning("ParseLevelStr: k or cinfo is NULL!!");
            return "";
        }

        // GameCase=, GReenSpeed=,...
        string[] keyInfo = cinfo.Split(';');
        // Entries are key=value pairs separated by semicolons. For example, k "GreenSpeed" with
        // cinfo "GameCase=1;GreenSpeed=2" returns "2".
        foreach (string key in keyInfo) {
            string[] valInfo = key.Split('=');
            // Entries without exactly one '=' are skipped with a warning. This includes "a=b=c"
            // and the empty entry left by a trailing semicolon.
            if (valInfo.Length != 2) {
                Debug.LogWarning("Channel Room syntax error:" + key);
                continue;
            }

            // Keys are compared ordinally and case-sensitively, and the first matching entry wins.
            if (k.Equals(valInfo[0])) {
                return valInfo[1];
            }
        }

        return "";
    }

    ////
    /// 스트로크 포인트 Text 변환 (Real Game Only)
    public static string GetStrokePointTrans(string strokePoint = null) {
        int point = 0;
        // Codes "0" to "8" map to fixed point values. Null or any other code leaves point at 0.
        switch (strokePoint) {
            case "0": point = 0; break;
            case "1": point = 10; break;
            case "2": point = 50; break;
            case "3": point = 100; break;
            case "4": point = 200; break;
            case "5": point = 300; break;
            case "6": point = 400; break;
            case "7": point = 500; break;
            case "8": point = 1000; break;
        }

        // N0 adds group separators from the current culture, so code "8" gives "1,000" under an
        // English culture.
        return string.Format("{0:N0}", point);
    }	

	// BytesToFloat (Real Game Only)
    public static unsafe float BytesToFloat(byte[] data) {
        // The first four bytes of the array are reinterpreted as a float in machine byte order.
        // Combined with BitConverter.GetBytes, this turns an int's bit pattern back into the float
        // it encodes.
        fixed (byte* dataPtr = &data[0]) {
            return *(((float*)dataPtr));
        }
    }

    // Real Game Only
    public static void SetHoleCupPosition(string holePosStr) {
        // The string must hold at least three comma-separated integers, each carrying a float's
        // bits. For example, "1065353216,0,0" decodes to (1, 0, 0). Non-integer text makes
        // Int32.Parse throw before anything is stored.
        string[] bit = holePosStr.Split(',');

        _multiHolePos = new Vector3(
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(bit[0]))),
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(bit[1]))),
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(bit[2])))
        );

        // The flag is set only after the vector is stored, so code that checks it reads the new
        // position.
        _waitHoleposEnd = true;
    }

    // Real Game Only
    public static void SetBallPosition(string ballPosStr) {
        // The string holds at least four semicolon-separated groups of three comma-separated
        // integers, decoded like the hole position. Fewer groups or fewer values throw
        // IndexOutOfRangeException, and _multiBallPos then keeps its old value.
        string[] bit = ballPosStr.Split(';');
        string[] tmp;

        Vector3[] pos = new Vector3[4];
        for (int i = 0; i < 4; i++) {
            tmp = bit[i].Split(',');

            pos[i] = new Vector3(
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(tmp[0]))),
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(tmp[1]))),
                            BytesToFloat(BitConverter.GetBytes(Int32.Parse(tmp[2])))
            );
        }

        _multiBallPos = pos;
        // As with the hole position, the ready flag is raised only after the new array is
        // assigned.
        _waitBallposEnd = true;
    }

    // Real Game Only
    public static void SetPlayerTurn(string playerNum, bool isDirect) {
    }

    // Real Game Only
    public static void SetPlayerShot(string shotInfo, bool isPenalti = false) {
    }

    // Real Game Only
    public static void SetPlayerPenalti() {
    }

    // Real Game Only
    public static void SetReadyPlayer(string player) {
        // Only the text before the first comma is read as the message key. A string without a
        // comma is used whole, and unknown keys change neither counter.
        string sKey = player.Split(',')[0];
        switch(sKey) {
            case "birdView":
                _birdviewPlayerCount++;
                break;

            case "readyplayer":
                _readyPlayerCount++;
                break;
        }
    }
}

/*
 * Downloads the notice list for the current language at startup and shows one notice in a popup.
 * Awake keeps the object across scene loads and calls GetNotice, which picks a language code from
 * IVLocalizationManager and sends the request. On success it wraps the returned JSON array so that
 * JsonUtility can fill notice. requestFinished turns true on any response, successful or not.
 * HasNotice, ExistUrgent and ShowNoticePopup read the stored list afterwards.
 */
using System;

using UnityEngine;
using BestHTTP;



public class IVNoticeManager : SingletonMonoBehaviour<IVNoticeManager>
{
    protected IVNoticeManager() { }

    private readonly string uri = "https://notice.example/v1/notice?lang=";

    /// <summary>
    /// Field names must match the JSON keys, because JsonUtility maps values by field name.
    /// </summary>
    [Serializable]
    public struct NoticeData
    {
        public string language;
        public string category;
        public string status;
        public string _id;
        public string title;
        public string content;
        public string createdAt	;
        public string updatedAt;
        public string id;
        public string __v;
    }

    [Serializable]
    public struct Notice
    {
        public NoticeData[] notices;
    }

    public Notice notice;

    NoticeData data;
    [HideInInspector]
    public bool requestFinished = false;
    bool _importantPopup;
    

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        GetNotice();
    }

    public bool HasNotice()
    {
        if (notice.notices == null)
            return false;

        return notice.notices.Length >= 1;
    }

    /// <summary>
    /// Returns the index of the first notice whose category is "urgent", or -9999 when there is
    /// none; call it only after HasNotice returns true.
    /// </summary>
    public int ExistUrgent()
    {
        for(int i = 0; i < notice.notices.Length; i++)
        {
            if (notice.notices[i].category == "urgent")
                return i;
        }
        return -9999;
    }

    /// <summary>Shows the last notice of the list, once per run (the manager lives through every scene).</summary>
    public void ShowNoticePopup()
    {
        if (_importantPopup)
            return;
        _importantPopup = true;
        // The last element is shown, so with three notices index 2 is used; the list must be
        // non-empty.
        data = notice.notices[notice.notices.Length - 1];
        IVNoticePopup popup = IVUtil.CreatePopup(Resources.Load<GameObject>("Popup2/IVNoticePopup")).GetComponent<IVNoticePopup>();
        popup.Setup(data);
        popup.Open(0f);
    }

    public void GetNotice()
    {
        string language;
        // The code is appended to the query string, and any language not listed falls back to en.
        if (SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage == IVLocalizationManager.Language.korean)
            language = "kr";

        else if(SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage == IVLocalizationManager.Language.japanese)
            language = "jp";
        
        else if(SingletonMonoBehaviour<IVLocalizationManager>.Instance.CurrentLanguage == IVLocalizationManager.Language.vietnamese)
            language = "vt";
        
        else
            language = "en";
        
         
        var request = new HTTPRequest(new Uri(uri + language), (req, resp) =>
        {
            requestFinished = true;
            switch (req.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        // Notice를 List로 처리하기 위해 감싸줌
                        string json = resp.DataAsText;
                        // JsonUtility cannot read a top-level array, so a response [a,b] becomes
                        // {"notices":[a,b]} to fit the Notice wrapper.
                        this.notice = JsonUtility.FromJson<Notice>("{\"notices\":" + json + "}");
                    }
                    else
                    {
                        Debug.LogError("Get Notice Request Error : " + resp.DataAsText);
                    }
                    break;
                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                default:
                    // Transport errors, timeouts and aborts fall through here and leave notice as
                    // it was.
                    break;
            }
        }); 
        request.Send();
      
    }
}

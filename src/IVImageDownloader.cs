/*
 * Sends BestHTTP image requests and keeps the most recent one so it can be aborted.
 */
using System;
using BestHTTP;
using UnityEngine;
using UnityEngine.Events;

public class IVImageDownloader : MonoBehaviour
{
    HTTPRequest _request = null;

    void Awake()
    {
        // HTTPManager settings are global, so every BestHTTP request in the app gets 20-second
        // idle connections and keep-alive by default.
        BestHTTP.HTTPManager.UseAlternateSSLDefaultValue = false;
        BestHTTP.HTTPManager.MaxConnectionIdleTime = TimeSpan.FromSeconds(20);
        BestHTTP.HTTPManager.KeepAliveDefaultValue = true;
    }

    /// <summary>
    /// Each call replaces _request, so earlier requests keep running but can no longer be cancelled
    /// here; the no-store header is sent whatever disableCaching is.
    /// </summary>
    public void Download(string url, OnRequestFinishedDelegate onRequestFinished = null, bool disableCaching = true)
    {
        Debug.Log($"[##] Request Image ({DateTime.Now.ToString("hh-mm-ss-fff")}): {url}");
        _request = new HTTPRequest(new System.Uri(url), false, disableCaching, onRequestFinished);
        _request.SetHeader("Cache-Control", "no-store");
        _request.Send();
    }

    public void CancleDownload()
    {
        // Does nothing when no request was sent or the last one has finished.
        if (_request == null)
        {
            return;
        }
        if (_request.State == HTTPRequestStates.Finished)
        {
            return;
        }
        Debug.Log($"[##] Cancel Requeset Image ({DateTime.Now.ToString("hh-mm-ss-fff")}) : {_request.Uri}");
        _request.Abort();
    }
}

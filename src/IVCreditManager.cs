/*
 * Keeps a credit count in memory, seeds it from the signed-in user's balance, follows game-data
 * change events and raises it from a remote credit file. Init subscribes to game-data changes
 * before it pushes the balance through IVUtil.SetGameData. A HasCredit change reaches SetCredit,
 * which stores the value and notifies OnChanged listeners. UseCredits needs Init to have run, and
 * starts a coroutine that fetches the file and adds its hasCredit to the stored count.
 */
using BestHTTP;
using Data;
using VELSALIO.Web;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class IVCreditManager
{
    #region Private
    private bool _init;
    public delegate void onChanged(int credit);
    /// <summary>
    /// Static, so listeners hear changes made through any instance.
    /// </summary>
    public static onChanged OnChanged;
    private int _credits;
    #endregion

    public void Init()
    {
        if (_init)
            return;

        IVGameData._gameDataDelegate += GameDataEvent;
		
        IVUtil.SetGameData(IVGameData.GameDataEnum.HasCredit, SingletonInstance<VELSALIO.Model.Me>.Instance.CreditBalance);
        _init = true;
    }
    ~IVCreditManager()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.HasCredit)
        {
            // Convert.ToInt32 accepts boxed numbers or numeric strings, and a null value becomes
            // 0.
            SetCredit(Convert.ToInt32(value));
        }
    }

    public void SetCredit(int credits)
    {
        _credits = credits;
        OnChanged?.Invoke(_credits);
    }

    public void UseCredits(int credits, Action<bool, int> onCallback)
    {
        // Calls made before Init are dropped without invoking the callback.
        if (!_init)
            return;

        IVManagers.Instance.StartCoroutine(CoUseCredit(credits, onCallback));
    }

    private IEnumerator CoUseCredit(int credits, Action<bool, int> onCallback)
    {
        Http.Get("https://config.example/live/app/Config/CreditData2.json", null, (req, res) =>
        {
            switch (req.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    string credit = Encoding.UTF8.GetString(res.Data);
                    CreditLoader creditLoader = IVManagers.Data.LoadJson2<CreditLoader, string, CreditData>(credit);
                    // The compound assignment already adds to _credits, so SetCredit receives the
                    // new sum: with 5 stored and hasCredit 3, _credits becomes 8 and listeners get
                    // 8.
                    SetCredit(_credits += creditLoader.hasCredit);
                    onCallback?.Invoke(true, _credits);
                    break;
                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                default:
                    // On failure the callback is not invoked.
                    Debug.Log(string.Format("Received: Error [{0}]", res != null ? res.StatusCode.ToString() : req.State.ToString()));
                    break;
            }
        }, true);
        // The coroutine ends after one frame, and the result arrives later through the HTTP
        // callback.
        yield return null;
    }

    public int GetCredit()
    {
        return _credits;
    }
}

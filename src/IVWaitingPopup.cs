/*
 * Waiting popup that is registered in IVUtil's popup list while open. Open starts a timer that
 * closes it after the configured timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using VELSALIO;

public class IVWaitingPopup : MonoBehaviour
{
    [SerializeField] private Button _Quit;
    private float _time = 10f;

    void Start()
    {
        if (_Quit)
        {
            _Quit.onClick.AddListener(() =>
            {
            });
        }
    }

    public void Open()
    {
        IVUtil.AddPopup(gameObject);

        StartCoroutine(SelfClose());
    }

    private IEnumerator SelfClose()
    {
        // The int cast drops any fractional seconds of the timeout.
        yield return IVUtil.YieldInstructionCache.WaitForSeconds((int)IVConfig.IV_TIMEOUT_BESTHTTP);

        // Does not close an object that was deactivated in the meantime.
        if (gameObject.activeInHierarchy)
        {
            Close();
        }
    }

    /// <summary>
    /// Removes the popup from IVUtil's list before destroying the object.
    /// </summary>
    public void Close()
    {
        IVUtil.RemovePopup(gameObject);
        Destroy(gameObject);
    }
}

/*
 * Asset-based event channel: callers register handlers with Subscribe and remove them with
 * Unsubscribe, and RaiseEvent passes an error code to every handler registered at that moment.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "ScriptableObject/Event/Error Event Channel", order = 1)]
public class IVErrorEventChannelSO : ScriptableObject
{
    private UnityAction<IVErrorCode> OnErrorRaised = null;

    public void RaiseEvent(IVErrorCode errorCode)
    {
        if (OnErrorRaised != null)
            OnErrorRaised.Invoke(errorCode);
    }

    public void Subscribe(UnityAction<IVErrorCode> callback) => OnErrorRaised += callback;
    public void Unsubscribe(UnityAction<IVErrorCode> callback) => OnErrorRaised -= callback;
}

/*
 * Relays this object's trigger enter and exit callbacks as two events carrying the other collider;
 * with no subscribers, each callback does nothing.
 */
using UnityEngine;

public class IVHoleInController : MonoBehaviour
{
    public event HoleTriggerEventDelegate triggerEvent;
    public delegate void HoleTriggerEventDelegate(Collider other);

    public event HoleTriggerExitEventDelegate triggerExitEvent;
    public delegate void HoleTriggerExitEventDelegate(Collider other);

    private void OnTriggerEnter(Collider other)
    {
        if (triggerEvent != null)
            triggerEvent(other);
    }
    private void OnTriggerExit(Collider other)
    {
        if (triggerExitEvent != null)
            triggerExitEvent(other);
    }

}

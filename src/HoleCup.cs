/*
 * Orients the cup from a horizontal direction and relays its trigger enter and exit contacts to
 * subscribed listeners, passing the other collider; without subscribers the contacts are ignored.
 */
using UnityEngine;

public class HoleCup : MonoBehaviour
{
    public Vector3 LightDirection
    {
        set {
            Transform currentTransform = this.transform;
            // Zeroing y keeps the cup upright; the heading is then turned -135 degrees about its
            // up axis.
            currentTransform.forward = new Vector3(value.x, 0.0f, value.z);
            currentTransform.Rotate(Vector3.up, -135.0f);
        }
    }

    public delegate void HoleTriggerEventDeleegate(Collider other);
    public delegate void HoleTriggerExitEventDeleegate(Collider other);
    public event HoleTriggerEventDeleegate triggerEvent;
    public event HoleTriggerExitEventDeleegate triggerExitEvent;

    private void OnTriggerEnter(Collider other)
    {
        if (triggerEvent != null)
        {
            triggerEvent(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (triggerExitEvent != null)
        {
            triggerExitEvent(other);
        }
    }
}

/*
 * Init destroys the GameObject carrying this component, removing it from the scene.
 */
using UnityEngine;

public class IosContainer : MonoBehaviour
{
    public void Init()
    {
        Destroy(gameObject);
    }
}

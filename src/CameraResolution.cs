/*
 * Clears colour and depth to black before this camera culls each frame.
 */
using UnityEngine;

public class CameraResolution : MonoBehaviour
{
    void OnPreCull()
    {
        GL.Clear(true, true, Color.black);
    }
}

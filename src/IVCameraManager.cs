/*
 * Each frame copies this object's normalized forward direction into the xyz of the global shader
 * vector _Camera_NVector, keeping w at 0, so every shader can read it.
 */
using UnityEngine;

public class IVCameraManager : MonoBehaviour
{
    private Vector4 _Camera_NVector = new Vector4(0f, 0f, 1f, 0f);

    void Update()
    {
        var forwardN = transform.forward.normalized;
        _Camera_NVector.x = forwardN.x;
        _Camera_NVector.y = forwardN.y;
        _Camera_NVector.z = forwardN.z;
        Shader.SetGlobalVector("_Camera_NVector", (Vector4)_Camera_NVector);
    }
}

using UnityEngine;

public class BillboardShader : MonoBehaviour
{
    public bool m_flag = true;

    // Use this for initialization
    void Start()
    {
    }

    public void SetupCam()
    {
        if (Camera.main)                    //카메라가 있는지 체크하고 상태체크
        {
            if (m_flag == true)
            {
                // Zeroing x and z keeps only the height difference, so the target sits level with
                // this object and it turns only about the vertical axis, never tilting up toward
                // the camera.
                Vector3 v = Camera.main.transform.position - transform.position;
                v.x = v.z = 0.0f;
                transform.LookAt(Camera.main.transform.position - v);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        SetupCam();
    }
}

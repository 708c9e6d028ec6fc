/*
 * Projects a top-down render of a target object as a shadow on the Onemesh ground. Start detaches
 * this object from its parent, which becomes the target. It then builds a downward-looking camera
 * that renders only _targetLayer into a 1024×1024 texture, a Projector/Single material showing
 * that texture, and a collider-less plane carrying it. Each Update keeps the camera 10 units above
 * the target, moves the plane to the target and drapes it on the ground. Both are hidden while the
 * target is inactive, and this object destroys itself once the target is gone.
 */
using UnityEngine;

public class IVShadowProjector : MonoBehaviour
{
    public Vector3 _lightVector;
    public LayerMask _targetLayer;
    public Transform _targetObject;
    

    private Camera _projectorCam;
    private GameObject _shadowObject;
    private Mesh _shadowMesh;
    private Material _material;
    private RenderTexture _renderTexture;

    void Start()
    {
        // Must run before the parent is cleared, since the object this component sits under is the
        // one shadowed.
        _targetObject = transform.parent;
        this.transform.parent = null;
        this.name = "ShadowProjector_" + _targetObject.name;
        this.transform.position = Vector3.zero;
        this.transform.rotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;

        // The camera is created at the world origin and parented while this object is still there,
        // so it sits at this object's local origin and follows it.
        _projectorCam = new GameObject("Cam_" + _targetObject.name).AddComponent<Camera>();
        _projectorCam.cullingMask = (int)_targetLayer;
        _renderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.RG16);
        _projectorCam.targetTexture = _renderTexture;
        _projectorCam.clearFlags = CameraClearFlags.SolidColor;
        _projectorCam.backgroundColor = Color.green;
        _projectorCam.transform.parent = this.transform.transform;
        _projectorCam.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

        _material = new Material(Shader.Find("Projector/Single"));
        _material.mainTexture = _renderTexture;

        _shadowObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
        _shadowObject.transform.parent = transform.transform;
        _shadowObject.name = "Shadow_" + _targetObject.name;
        _shadowObject.transform.position = _targetObject.position;
        _shadowObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f, _targetObject.rotation.z * -1.0f);
        _shadowObject.GetComponent<MeshRenderer>().material = _material;

        Destroy(_shadowObject.GetComponent<MeshCollider>());

        _shadowMesh = _shadowObject.GetComponent<MeshFilter>().mesh;
    }

    void OnDestroy()
    {
        // The texture is detached from the camera before being destroyed.
        _projectorCam.targetTexture = null;
        Destroy(_renderTexture);
        Destroy(_material);
    }

    void Update()
    {
        // Unity's overloaded equality also reports a destroyed target as null.
        if (_targetObject == null)
        {
            Destroy(gameObject);
            return;
        }
        if (_targetObject.gameObject.activeSelf)
        {
            transform.position = _targetObject.position + Vector3.up * 10.0f;
            _shadowObject.transform.position = _targetObject.position;
            _shadowObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f, _targetObject.rotation.z * -1.0f);
            AdjustShadow(_shadowObject, _shadowMesh, 0.005f);
            _projectorCam.gameObject.SetActive(true);
            _shadowObject.SetActive(true);
        }
        else 
        {
            _projectorCam.gameObject.SetActive(false); 
            _shadowObject.SetActive(false); 
        }
    }

    void AdjustShadow(GameObject ballShadow, Mesh shadowMesh, float zOffset)
    {
        var vertices = shadowMesh.vertices;
        var new_vertices = (Vector3[])vertices.Clone();

        for (var i = 0; i < vertices.Length; i++)
        {
            var worldPos = ballShadow.transform.TransformPoint(vertices[i]);
            // Rays start at this object's height, 10 units above the target, so ground up to that
            // height under the plane is found.
            worldPos.y = this.transform.position.y;

            if (Physics.Raycast(new Ray(worldPos, Vector3.down), out var hit, float.PositiveInfinity, IVUtil.FindLayerMask("Onemesh")))
            {
                var newPos = hit.point;
                newPos.y += zOffset;
                newPos = ballShadow.transform.InverseTransformPoint(newPos);

                new_vertices[i] = newPos;
            }
            else
            {
                // If any vertex misses Onemesh, the vertices read at the start of the call are
                // written back, and the mesh keeps its last shape.
                new_vertices = vertices;
                break;
            }
        }

        shadowMesh.vertices = new_vertices;
        shadowMesh.UploadMeshData(false);
    }
}

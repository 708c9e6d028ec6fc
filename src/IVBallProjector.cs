/*
 * Drapes a ball's shadow mesh over the ground under a rolling ball, and resets it to its starting
 * shape after a shot. Start caches the shadow mesh, its initial vertices and the parent's
 * Rigidbody, and subscribes to IVGameData's static delegate until OnDestroy. While the body is
 * awake, each FixedUpdate re-projects every vertex with downward raycasts onto the Onemesh and
 * Green layers. Once the body sleeps, the mesh is reset and projected one last time, with heights
 * clamped to a narrow band around the ground under the ball.
 */
using UnityEngine;


public class IVBallProjector : MonoBehaviour
{
    public GameObject _ballShadow;
    private Material _shadowMat;
    private Material _ballMat;
    private Mesh _shadowMesh;
    private Rigidbody _ballRigdBody;

    /// <summary>
    /// Set while the ball moves, so that the reset and final projection after it falls asleep run
    /// only once; AdjustBallShadowReSet clears it.
    /// </summary>
    private bool _check = false;
    private Vector3[] _init_vertices;

    void Start()
    {
        _shadowMat = _ballShadow.GetComponent<Renderer>().material;
        _ballMat = transform.parent.GetComponent<Renderer>().material;
        _shadowMesh = _ballShadow.GetComponent<MeshFilter>().mesh;
        _ballRigdBody = transform.GetComponentInParent<Rigidbody>();
        // Baseline shape read before any projection; every reset copies these back into the mesh.
        _init_vertices = _shadowMesh.vertices;

        IVGameData._gameDataDelegate += GameDataEvent;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, System.Object value)
    {
        if (key == IVGameData.GameDataEnum.After_Shot)
        {
            AdjustBallShadowReSet(_shadowMesh);
        }
    }

    void FixedUpdate()
    {
        if (!_ballRigdBody)
            return;
        if (!_ballRigdBody.IsSleeping())
        {
            _check = true;
            transform.rotation = Quaternion.Euler(0.0f, 0.0f, transform.parent.rotation.z * -1.0f);
            AdjustBallShadow(_ballShadow, _shadowMesh, 0.005f);
        }
        else
        {
            if (_check)
            {
                // Starts from the stored shape so the last projection does not build on vertices
                // already moved during the roll.
                AdjustBallShadowReSet(_shadowMesh);
                AdjustBallShadow(_ballShadow, _shadowMesh, 0.005f);
            }
        }
    }

    /// <summary>
    /// BallShadow 오브젝트를 Green의 경사면에 따라 보정합니다
    /// </summary>
    void AdjustBallShadow(GameObject ballShadow, Mesh shadowMesh, float zOffset)
    {
        var vertices = shadowMesh.vertices;
        var new_vertices = (Vector3[])vertices.Clone();

        RaycastHit hit;

        // 예외 1) 볼이 다리 위에 있을때 경사면 보정기능을 작동하지 않도록 합니다.
        float underBallY = this.transform.parent.position.y - IVUtil.IV_BALL_RADIUS;
        float tolerance = 0.01f;  // 1cm는 대충 1도 정도 경사에 대한 허용치

        RaycastHit hit2;
        if (Physics.Raycast(new Ray(this.transform.parent.position, Vector3.down), out hit2, float.PositiveInfinity,
            IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Green")))
        {
            // If nothing is hit, the estimate from the ball centre minus its radius is kept.
            underBallY = hit2.point.y;
        }

        for (var i = 0; i < vertices.Length; i++)
        {
            var worldPos = ballShadow.transform.TransformPoint(vertices[i]);
            worldPos.y = this.transform.position.y;

            if (Physics.Raycast(new Ray(worldPos, Vector3.down), out hit, float.PositiveInfinity,
                IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Green")))
            {
                var newPos = hit.point;

                // 예외 1) 볼이 다리 위에 있을때 경사면 보정기능을 작동하지 않도록 합니다.
                if (newPos.y > underBallY + tolerance)
                {
                    newPos.y = underBallY + tolerance;
                }
                else
                if (newPos.y < underBallY - tolerance)
                {
                    newPos.y = underBallY - tolerance;
                }

                newPos.y += zOffset;

                newPos = ballShadow.transform.InverseTransformPoint(newPos);

                new_vertices[i] = newPos;
            }
            else
            {
                // One missed ray discards the whole pass and writes back the vertices exactly as
                // they were read.
                new_vertices = vertices;
                break;
            }
        }

        shadowMesh.vertices = new_vertices;
        shadowMesh.UploadMeshData(false);
    }

    void AdjustBallShadowReSet(Mesh shadowMesh)
    {
        _check = false;
        shadowMesh.vertices = _init_vertices;
        shadowMesh.UploadMeshData(false);
    }


}

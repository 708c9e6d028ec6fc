/*
 * Spawns drifting cloud shadows as flat planes that slide along a wind direction, hug the course
 * terrain, and fade out and back in at new places. Start builds _cloudCount planes under this
 * object, each with a random texture, a position inside ±_cloudPositionRange and an alpha jittered
 * around _cloudColor. It then starts two coroutines per plane. One moves the plane and drapes its
 * vertices on the CourseMesh and Terrain layers every five frames; the other runs an endless
 * fade-out, respawn, fade-in cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVCloudShadow : MonoBehaviour
{
    public int _cloudCount;
    public int _cloudSize;
    public Vector2 _cloudPositionRange;
    public Color _cloudColor;
    public Texture[] _textures;
    public Material _shadowMat;
    public Vector3 _windDir;
    [Range(0.0f, 10.0f)] public float _speed;

    void Start()
    {
        for (var i = 0; i < _cloudCount; i++)
        {
            var shadowObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
            // The collider is removed so the plane takes no part in physics.
            Destroy(shadowObject.GetComponent<MeshCollider>());
            shadowObject.transform.parent = this.transform;
            shadowObject.transform.localPosition = new Vector3(Random.Range(-_cloudPositionRange.x, _cloudPositionRange.x), 0.0f, Random.Range(-_cloudPositionRange.y, _cloudPositionRange.y));
            shadowObject.transform.localScale = Vector3.one * _cloudSize;
            var meshRender = shadowObject.GetComponent<MeshRenderer>();
            meshRender.material = _shadowMat;
            // _textures needs at least one entry; Random.Range(0, 0) returns 0, which is out of
            // range for an empty array.
            meshRender.material.mainTexture = _textures[Random.Range(0, _textures.Length)];
            var color = new Color(_cloudColor.r,_cloudColor.g,_cloudColor.b,_cloudColor.a);
            color.a += Random.Range(-0.15f,0.15f);
            meshRender.material.SetColor("_Color", color);
            var shadowMesh = shadowObject.GetComponent<MeshFilter>().mesh;

            StartCoroutine(UpdateMove(shadowObject, shadowMesh));
            StartCoroutine(UpdateIEnumerator(shadowObject,shadowMesh));
        }
    }

    IEnumerator UpdateMove(GameObject shadowObject, Mesh shadowMesh)
    {
        while (true)
        {
            for (int i = 0; i < 5; i++)
            {
                // Example: _speed 10 and a unit _windDir move the plane 0.01 to 0.05 units per
                // frame.
                shadowObject.transform.position += _windDir * _speed * Random.Range(0.001f, 0.005f);
                yield return null;
            }
            AdjustBallShadow(shadowObject, shadowMesh, 0.05f);
        }
    }
    
    IEnumerator UpdateIEnumerator(GameObject shadowObject, Mesh shadowMesh)
    {
        MeshRenderer meshRender = shadowObject.GetComponent<MeshRenderer>();
        Color shadowColor = meshRender.material.GetColor("_Color");
        
        while (shadowColor.a > 0.01f)
        {
            // The step averages -0.0001 per frame, so an alpha of 0.5 takes about 4900 frames on
            // average to fall under 0.01.
            shadowColor.a += Random.Range(-0.0003f, 0.0001f);
            meshRender.material.SetColor("_Color", shadowColor);
            yield return null;
        }

        meshRender.material.mainTexture = _textures[Random.Range(0, _textures.Length)];
        shadowObject.transform.localPosition = new Vector3(Random.Range(-_cloudPositionRange.x, _cloudPositionRange.x), 0.0f, Random.Range(-_cloudPositionRange.y, _cloudPositionRange.y));
        var color = new Color(_cloudColor.r,_cloudColor.g,_cloudColor.b,_cloudColor.a);
        color.a += Random.Range(-0.15f,0.15f);
        var bcolor = new Color(color.r,color.g,color.b,0.0f);
        while (bcolor.a < color.a)
        {
            // Biased the other way, this averages +0.0001 per frame until the new target alpha is
            // reached.
            bcolor.a += Random.Range(-0.0001f, 0.0003f);
            meshRender.material.SetColor("_Color", bcolor);
            yield return null;
        }
        // A new coroutine repeats the cycle from the freshly set alpha, and this one then ends.
        StartCoroutine(UpdateIEnumerator(shadowObject, shadowMesh));
    }

    void AdjustBallShadow(GameObject ballShadow, Mesh shadowMesh, float zOffset)
    {
        var vertices = shadowMesh.vertices;
        var new_vertices = vertices;

        for (var i = 0; i < vertices.Length; i++)
        {
            
            var worldPos = ballShadow.transform.TransformPoint(vertices[i]);
            worldPos.y = this.transform.position.y;

            // Vertices whose ray misses keep their current position, so a partly off-course plane
            // is draped only where ground is hit.
            if (Physics.Raycast(new Ray(worldPos, Vector3.down), out var hit, float.PositiveInfinity, IVUtil.FindLayerMask("CourseMesh") | IVUtil.FindLayerMask("Terrain")))
            {
                var newPos = hit.point;

                newPos.y += zOffset;

                newPos = ballShadow.transform.InverseTransformPoint(newPos);

                new_vertices[i] = newPos;
            }
        }

        shadowMesh.vertices = new_vertices;
        shadowMesh.UploadMeshData(false);
    }
}

/*
 * Classifies points on a golf course into MaskType surface kinds by casting rays straight down
 * onto the course meshes. SetHoleOneMesh must run first: it stores the course mesh's renderer,
 * collider and shared mesh in static fields and caches per-submesh index counts, and until then
 * GetFieldMask reports MT_OTHER. A hit on the course mesh goes from triangle index to submesh,
 * then to that submesh's material name, then to a MaskType. Hits on other layers are classified by
 * layer and tag. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IVFieldChecker
{
    /// <summary>
    /// Members are numbered 0 to 17 in declaration order. The classifiers return them as plain
    /// ints, so reordering members changes the numbers callers compare against.
    /// </summary>
    public enum MaskType
    {
        MT_TEE,
        MT_FAIRWAY,
        MT_GREEN,
        MT_ROUGH,
        MT_ROUGH_HEAVY,
        MT_APRON,
        MT_BUNKER,
        MT_ROAD,
        MT_WATER,
        MT_TREE,
        MT_LEAF,
        MT_STRUCTURE,
        MT_ROCK,
        MT_HOLEFLAG,
        MT_OTHER,
        MT_OB,
        MT_HAZARD,
        MT_CARTPATH,
    };

    // Field kinds that IVNearPinSceneManager compares with GetFieldMask values.
    public enum FieldMask
    {
        Out = (int)MaskType.MT_OTHER,
        OB = (int)MaskType.MT_OB,
        Green = (int)MaskType.MT_GREEN,
        Rough = (int)MaskType.MT_ROUGH,
    }

    private static Renderer renderer   = null;
    private static MeshCollider collider = null;
    private static Mesh mesh           = null;
    /// <summary>
    /// Rays in GetFieldMask and GetDistanceToField see both the course mesh and hole meshes. IsOB
    /// and IsHazard use the separate OBmesh layer.
    /// </summary>
    private static int layerMask       = IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Hole");
    private static int ob_layerMask    = IVUtil.FindLayerMask("OBmesh");
    /// <summary>
    /// Index count of each submesh in submesh order, filled by CachingTriangleCount and read by
    /// GetSubMeshIndex.
    /// </summary>
    private static List<int> triangleCount;

    public static void SetHoleOneMesh(GameObject oneMesh)
    {
        renderer = oneMesh.GetComponent<Renderer>();
        collider = oneMesh.GetComponent<MeshCollider>();
        // The mesh is taken from the MeshCollider, so triangle indices from raycasts against that
        // collider refer to this mesh.
        mesh     = collider.sharedMesh;
        // Must follow the mesh assignment, because GetSubMeshIndex relies on this cache matching
        // the stored mesh.
        CachingTriangleCount(mesh);
    }

    public static int GetFieldMask(Vector3 p, out RaycastHit hit)
    {
        // Before SetHoleOneMesh, or once a stored object is destroyed, it returns MT_OTHER with a
        // default hit.
        if(!renderer || !collider || !mesh)
        {
            hit = new RaycastHit(); 
            return (int)MaskType.MT_OTHER;
        }

        Ray ray   = new Ray();
        float h   = IVUtil.RayHeight;
        // The ray starts RayHeight above p and points down. The result is the first surface below
        // that start, whether p lies above or below the ground.
        ray.origin = new Vector3(p.x, (p + Vector3.up * h).y, p.z);
        ray.direction = Vector3.down;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Onemesh"))
            {
                int subMeshIndex = GetSubMeshIndex(mesh, hit.triangleIndex);
                // Moves the shared start offset to 500 above this hit. For example, a hit at y =
                // 12 sets RayHeight to 512, so the next ray for a point at y = 0 starts at y =
                // 512. GetDistanceToField also uses this offset.
                IVUtil.RayHeight = hit.point.y + 500f;
                // The submesh index picks the material at the same index in sharedMaterials.
                return GetMaskFromMaterialName(renderer.sharedMaterials[subMeshIndex].name);
            }
            else if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Hole"))
            {
                // 홀의 메쉬는 그린으로 구성됨
                return (int)MaskType.MT_GREEN;
            }
        }

        return (int)MaskType.MT_OTHER;
    }

    /// <summary>
    /// Convenience overload that drops the hit.
    /// </summary>
    public static int GetFieldMask(Vector3 p)
    {
        RaycastHit hit;
        return GetFieldMask(p, out hit);
    }


    public static bool IsOB(Vector3 p)
    {
        Ray ray = new Ray();
        RaycastHit hit;
        ray.origin = p + Vector3.up * 10f;
        ray.direction = Vector3.down;
        bool result = false;
        // OB is true when nothing on OBmesh lies below, or when the first hit is not tagged Map.
        // The ray starts only 10 units above p, so anything higher is missed.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, ob_layerMask) == false || hit.transform.CompareTag("Map") == false)
        {
            result = true;
        }

        return result;
    }

    public static bool IsHazard(Vector3 p)
    {
        Ray ray = new Ray();
        RaycastHit hit;
        ray.origin = p + Vector3.up * 10f;
        ray.direction = Vector3.down;
        bool result = false;
        // True only when the first OBmesh hit below is tagged Hazard. Unlike IsOB, no hit gives
        // false.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, ob_layerMask))
        {
            if (hit.transform.CompareTag("Hazard") == true)
            {
                result = true;
            }
        }

        return result;
    }

    public static float GetDistanceToField(Vector3 p)
    {
        Ray ray = new Ray();
        RaycastHit hit;
        ray.origin = new Vector3(p.x, (p + Vector3.up * IVUtil.RayHeight).y, p.z);
        ray.direction = Vector3.down;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
        {
            // Vertical gap to the first course or hole surface below the ray start. It is Infinity
            // when nothing is hit.
            return Mathf.Abs(p.y - hit.point.y);
        }

        return Mathf.Infinity;
    }

    public static int GetMaskFromRaycastHit(RaycastHit hit)
    {
        // Course-mesh hits and Map-tagged OBmesh hits are resampled with a fresh downward ray at
        // the hit point. That ray can land on a surface other than the one originally hit.
        if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Onemesh"))
        {
            return GetFieldMask(hit.point);
        }
        else if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Hole"))
        {
            return (int)MaskType.MT_GREEN;
        }
        else if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Collisionmesh"))
        {
            return GetMaskFromTag(hit.transform.tag);
        }
        else if (hit.transform.gameObject.layer == IVUtil.FindLayerIndex("OBmesh"))
        {
            if (hit.transform.CompareTag("Map"))
            {
                return GetFieldMask(hit.point);
            }
            else if (hit.transform.CompareTag("Hazard"))
            {
                return (int)MaskType.MT_HAZARD;
            }
            else
            {
                return (int)MaskType.MT_OTHER;
            }
        }

        return (int)MaskType.MT_OTHER;
    }

    public static int GetMaskFromTag(string tag)
    {
        switch (tag)
        {
            case "HoleCup":
            case "HoleBox":
                return (int)MaskType.MT_GREEN;
            case "Tree":
                return (int)MaskType.MT_TREE;
            case "Structure":
            case "Pole":
            // The default case shares the Structure branch, so any unlisted tag reads as
            // MT_STRUCTURE.
            default:
                return (int)MaskType.MT_STRUCTURE;
            case "Leaf":
                return (int)MaskType.MT_LEAF;
            case "Rock":
                return (int)MaskType.MT_ROCK;
            case "HoleFlag":
                return (int)MaskType.MT_HOLEFLAG;
        }
    }

    /// <summary>
    /// sub mesh(material) 들의 첫 번쨰 삼각형 인덱스를 shared mesh의 삼각형 인덱스 내부에 삽입하는 배열입니다.
    /// 삽입하기 용이하도록 삼각형 개수로 리스트가 구성됩니다.
    /// </summary>
    private static void CachingTriangleCount(Mesh mesh)
    {
        if (triangleCount == null)
        {
            triangleCount = new List<int>();
        }
        triangleCount.Clear();
        // Each entry is one submesh's index count, which is three per triangle.
        for(int i = 0; i < mesh.subMeshCount; ++i)
        {
            triangleCount.Add(mesh.GetSubMesh(i).indexCount);
        }
    }

    private static int GetSubMeshIndex(Mesh mesh, int triangleIndex)
    {
        int remainIndex = 0;
        // triangleIndex counts triangles but the cache holds index counts, so it is scaled by 3
        // before the running-sum search. Example: with counts [300, 600], triangle 150 becomes
        // 450, which is not below 300 but is below 900, giving submesh 1.
        triangleIndex *= 3;
        for (int i = 0; i < mesh.subMeshCount; ++i)
        {
            remainIndex += triangleCount[i];
            if (triangleIndex < remainIndex)
            {
                return i;
            }
        }
        // An index past the last submesh falls back to submesh 0.
        return 0;
    }

    private static int GetMaskFromMaterialName(string name)
    {
        name = name.Split(".")[0];      // 뒤에 따라붙는 .001, .002 등은 버린다
        name = name.ToLower();          // 소문자로 통일

        // Unlisted material names give MT_ROUGH_HEAVY rather than MT_OTHER.
        switch (name)
        {
            case "tee":
                return (int)MaskType.MT_TEE;
            case "fairway":
                return (int)MaskType.MT_FAIRWAY;
            case "green":
                return (int)MaskType.MT_GREEN;
            case "semirough":
            case "pinestraw":
            case "rough":
                return (int)MaskType.MT_ROUGH;
            case "deeprough":
                return (int)MaskType.MT_ROUGH_HEAVY;
            case "greenfringe":
                return (int)MaskType.MT_APRON;
            case "bunker_lip":
            case "bunker":
                return (int)MaskType.MT_BUNKER;
            case "concrete":
            case "railtile":
            case "water_edge":
            case "curb":
                return (int)MaskType.MT_ROAD;
            case "material":
            case "water":
            case "water_base":
            case "opcdprobewater":
            case "opcdprobewater_1":
            case "opcdprobewater_2":
            case "r2_river_tesseled_swamp":
            case "r2_lake_offset_swamp_leaves":
                return (int)MaskType.MT_WATER;
            case "woodwall":
            case "woodtype2_wall":
            case "woodtype2_base":
            case "woodtype1_wall":
            case "woodtype1_base":
            case "stonetype2_base":
            case "stonetype2_wall":
            case "stonetype1_base":
            case "stonetype1_wall":
                return (int)MaskType.MT_STRUCTURE;
            default:
                return (int)MaskType.MT_ROUGH_HEAVY;
        }
    }


    /// <summary>
    /// Toggles only the course mesh's visibility. The collider and cached mesh are separate, so
    /// classification keeps working.
    /// </summary>
    public static void FieldTest()
    {
        if (renderer)
        {
            renderer.enabled = !renderer.enabled;
        }
    }
}

/*
 * Draws a ground-following ring around a sphere collider, shown only while the reported field
 * layer is green or apron. After loading it destroys itself outside the game and near-pin landing
 * pages, else subscribes and starts hidden; while active, Update redraws only when the collider
 * has moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IVConcedeZone : MonoBehaviour
{
    [SerializeField] private SphereCollider sphereCollider;
    [SerializeField] private LineRenderer lineRenderer;
    public float additionalRadius = 0.0f;

    float radius = 1.2f;
    Vector3 center = Vector3.zero;

    private void Awake()
    {
        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }
        // Matches the 360 one-degree samples written by Draw.
        lineRenderer.positionCount = 360;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        if (key == IVGameData.GameDataEnum.Field_Layer)
        {
            IVFieldChecker.MaskType mt = (IVFieldChecker.MaskType)value;
            if (mt == IVFieldChecker.MaskType.MT_GREEN || mt == IVFieldChecker.MaskType.MT_APRON)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(IVUtil.HasDoneLoading);
        if (IVConfig._landingPage != IVConfig.LANDINGPAGE.GAME_SCENE && IVConfig._landingPage != IVConfig.LANDINGPAGE.NEARPIN_SCENE)
        {
            Destroy(gameObject);
        }
        // Subscribed here rather than in OnEnable, so the handler still runs while the object is
        // inactive and can reactivate it; OnDestroy removes it.
        IVGameData._gameDataDelegate += GameDataEvent;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    private void Update()
    {
        if (center != sphereCollider.transform.position)
        {
            Draw();
        }
    }

    void Draw()
    {
        // With a zero radius the ring is hidden and center is not updated, so Update retries every
        // frame.
        if (Mathf.Approximately(sphereCollider.radius, 0f))
        {
            lineRenderer.enabled = false;
            return;
        }

        lineRenderer.enabled = true;

        var rayDistance = 100f;
        center = sphereCollider.transform.position;
        // Example: collider radius 1.2 and additionalRadius 0.5 put the points 1.6 from center.
        radius = sphereCollider.radius - 0.1f;

        for (int i = 0; i < 360; i++)
        {
            var x = center.x + (radius + additionalRadius) * Mathf.Cos(i * Mathf.Deg2Rad);
            var z = center.z + (radius + additionalRadius) * Mathf.Sin(i * Mathf.Deg2Rad);
            var y = center.y + 10f;
            RaycastHit hit;

            // Each sample is dropped from 10 units above onto the Onemesh layer; a miss leaves
            // that point where it was.
            if (Physics.Raycast(new Vector3(x, y, z), Vector3.down, out hit, rayDistance, IVUtil.FindLayerMask("Onemesh")))
            {
                lineRenderer.SetPosition(i, hit.point);
            }
        }
    }
}

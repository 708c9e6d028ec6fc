/*
 * Records the ball's positions during a shot and later draws them as a line. After_Shot starts a
 * recorder coroutine that clears the list and then appends the ball position every frame until
 * Shot_Done stops it. An Mqtt_Setup event with a normal shot result draws the recorded path; any
 * other result hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class IVPreviousShotTrailer : MonoBehaviour
{
    [SerializeField] LineRenderer lineRenderer;
    [SerializeField] IVShot ball;

    private List<Vector3> positions = new List<Vector3>();
    private Coroutine coroutine;

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        lineRenderer.enabled = false;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        IVGameData._gameDataDelegate -= GameDataEvent;
    }

    #region IVGameData
    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                // The null check keeps a second recorder from starting if After_Shot repeats
                // before Shot_Done. Hiding removes the earlier trail from view while the new one
                // records.
                if (coroutine == null)
                    coroutine = StartCoroutine(AddLineList());
                
                Hide();
                break;
                
            case IVGameData.GameDataEnum.Shot_Done:
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                    coroutine = null;
                }
                break;

            case IVGameData.GameDataEnum.Mqtt_Setup:
                if ((int)value == (int)IVShot.ShotResult.Normal)
                    Draw();
                else
                    Hide();
                break;
        }
    }
    #endregion

    public void Draw()
    {
        if (ball == null) { return; }
        if (positions.Count == 0) { return; }
        if (lineRenderer == null) { return; }
        // A line that is already visible is left as is, so it is not refreshed with newer points
        // until Hide runs.
        if (lineRenderer.enabled) { return; }

        lineRenderer.positionCount = positions.Count;
        lineRenderer.SetPositions(positions.ToArray());
        lineRenderer.enabled = true;
    }

    public void Hide()
    {
        lineRenderer.enabled = false;
    }

    private IEnumerator AddLineList()
    {
        positions.Clear();
        // Waits for one fixed update after clearing, before taking the first sample.
        yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;

        while (true)
        {
            Vector3 trailPosition = ball.transform.position;
            positions.Add(trailPosition);

            yield return null;
        }
    }
}

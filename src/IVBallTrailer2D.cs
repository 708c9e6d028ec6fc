/*
 * Draws a fading 2D trail behind the ball as a Vectrosity line in viewport coordinates. Game data
 * events switch drawing on after a shot and off again on shot completion, on menu opening or on
 * setup. While drawing, FixedUpdate samples the ball's position with a timestamp, drops samples
 * older than timeLength, and projects the rest through whichever of the two cameras is active.
 * Landing hits on the Onemesh layer add an extra sample at the contact point. Hide clears the
 * samples and draws an empty line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// An execution order of 20 runs this component's updates after scripts that have lower order
/// values.
/// </summary>
[DefaultExecutionOrder(20)]
public class IVBallTrailer2D : MonoBehaviour
{
    [Tooltip("ms")]
    public float timeLength = 2f;

    [SerializeField]
    private Camera shotCam;
    [SerializeField]
    private Camera boundCam;
    private Camera currentCam;

    [Space]
    [SerializeField]
    private Texture2D texture;

    private VectorLine vectorLine;
    List<System.Tuple<float, Vector3>> points = new List<System.Tuple<float, Vector3>>();
    List<Vector2> screenPoints = new List<Vector2>();
    List<Color32> colors = new List<Color32>();
    private Vector2 offset;

    private Vector3 prevBallPos = Vector3.zero;
    public bool emitting = true;
    public bool drawing;

    #region Event

    void Awake()
    {
        IVGameData._gameDataDelegate += GameDataEvent;
        IVUtil._ballLandedOnTargetEvent += BallHitTargetEvent;

        // screenPoints is the list this line draws, so rebuilding it each step changes the drawn
        // trail without creating a new line.
        vectorLine = new VectorLine("2D ball Trailer", screenPoints, 8, LineType.Continuous, Joins.None);
        vectorLine.color = Color.white;
        vectorLine.continuousTexture = true;
        vectorLine.useViewportCoords = true;
        vectorLine.texture = texture;
        vectorLine.alignOddWidthToPixels = true;

    }

    void OnDestroy()
    {
        VectorLine.Destroy(ref vectorLine);

        IVGameData._gameDataDelegate -= GameDataEvent;
        IVUtil._ballLandedOnTargetEvent -= BallHitTargetEvent;
    }
    #endregion

    void FixedUpdate()
    {
        if (!drawing)
        {
            return;
        }

        // The shot camera is used whenever it is active in the hierarchy; otherwise the bound
        // camera is used. If either camera is unset, the camera chosen last stays in use.
        if (shotCam != null && boundCam != null)
        {
            currentCam = shotCam.gameObject.activeInHierarchy ? shotCam : boundCam;
        }

        if (currentCam == null)
        {
            return;
        }

        if (emitting)
        {
            if (transform.position != prevBallPos || IV_Ball_Physics._shot_roll_start == 1)
            {
                // A new sample is recorded only when the ball has moved at least about 0.063
                // units, the square root of 0.004, since the last sample. This keeps a resting
                // ball from adding points.
                if ((transform.position - prevBallPos).sqrMagnitude > 0.004f)
                {
                    prevBallPos = transform.position;

                    points.Add(Tuple.Create<float, Vector3>(Time.time, prevBallPos));
                }
            }
        }

        // 볼 궤적 Line2D 연산
        screenPoints.Clear();
        int counter = points.Count;

        Rect vpRect = currentCam.rect;
        float vW = Screen.width * vpRect.width;
        float vH = Screen.height * vpRect.height;
        // The loop walks backward from the second-newest sample to index 1, so removing an expired
        // sample does not shift the indices still to be visited.
        for (int i = counter - 2; i > 0; i--)
        {
            // Time.time is in seconds, so with the default timeLength of 2, samples older than two
            // seconds are dropped.
            if (Time.time - points[i].Item1 > timeLength)
            {
                points.Remove(points[i]);
            }
            else
            {
                Vector3 viewportPoint = currentCam.WorldToViewportPoint(points[i].Item2);
                // A negative z means the point is behind the camera, so it is skipped.
                if (viewportPoint.z < 0)
                {
                    continue;
                }

                Vector2 vsp = ConvertCoord(viewportPoint.x, viewportPoint.y, Screen.width, Screen.height, vW, vH);
                if (vpRect.Contains(vsp))
                {
                    screenPoints.Add(vsp);
                }
            }
        }

        colors.Clear();
        // A continuous line of n points has n - 1 segments, so one colour is made per segment,
        // fading from the line colour toward white.
        for (int i = 0; i < screenPoints.Count - 1; i++)
        {
            Color32 color = Color32.Lerp(vectorLine.color, Color.white, i / (float)screenPoints.Count);
            colors.Add(color);
        }
        // With no points, Count - 1 is -1 and the list is empty, so SetColors is skipped.
        if (colors.Count == screenPoints.Count - 1)
        {
            vectorLine.SetColors(colors);
        }

        vectorLine.Draw();
    }

    /// <summary>
    /// Event Delegates [IVGameData]
    /// </summary>
    #region GameData
    private void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                // The value is unboxed as an int. A value of 2 leaves drawing unchanged.
                if ((int)value == 2)
                {
                    return;
                }
                drawing = true;
                break;

            case IVGameData.GameDataEnum.Shot_Done:
                Hide();
                break;

            case IVGameData.GameDataEnum.GameMenu:
                if ((int)value == 1)
                {
                    Hide();
                }
                break;

            case IVGameData.GameDataEnum.Mqtt_Setup:
                if ((int)value == 0)
                {
                    Hide();
                };
                break;
        }
    }
    #endregion

    /// <summary>
    /// Event Delegates [IVUtil]
    /// </summary>
    #region IVUtil
    private void BallHitTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        if (ball != gameObject || drawing == false)
        {
            return;
        }

        if (otherHitResult.transform.gameObject.layer == IVUtil.FindLayerIndex("Onemesh"))
        {
            if (emitting)
            {
                // The hit point is raised by the ball radius so the sample sits at the ball's
                // centre height above the surface.
                var ballWorldPos = otherHitResult.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
                StartCoroutine(AddPointCoroutine(ballWorldPos));
            }
        }
    }

    private IEnumerator AddPointCoroutine(Vector3 pos)
    {
        // The sample is added one physics step later, and the drawing check is repeated because
        // Hide may have run in between.
        yield return IVUtil.YieldInstructionCache.WaitForFixedUpdate;

        if (!drawing)
        {
            yield break;
        }

        points.Add(Tuple.Create<float, Vector3>(Time.time, pos));
    }
    #endregion

    public void SetCameras(Camera shotCam, Camera boundCam)
    {
        this.shotCam = shotCam;
        this.boundCam = boundCam;
    }

    public void SetColor(Color color)
    {
        vectorLine.color = color;
    }

    public void Hide()
    {
        drawing = false;
        points.Clear();
        vectorLine.points2.Clear();
        screenPoints.Clear();
        vectorLine.Draw();
    }

    /// <summary>
    /// Scales a viewport coordinate about its centre by the camera's share of the screen. For
    /// example, with a camera rect width of 0.5 the factor is 0.5, so x = 1 maps to 0.5 × 0.5 + 0.5
    /// = 0.75.
    /// </summary>
    Vector3 ConvertCoord(float sX, float sY, float dW, float dH, float vW, float vH)
    {
        Vector2 dst;
        float width = vW / dW;
        float height = vH / dH;
        sX -= 0.5f;
        sY -= 0.5f;
        dst.x = sX * width + 0.5f;
        dst.y = sY * height + 0.5f;
        return dst;
    }


}

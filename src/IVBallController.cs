/*
 * Drives the visual feedback of one ball: its flight trail, a line traced on the ground beneath
 * it, its shadow and two rolling trails for green and bunker. LateUpdate decides each frame
 * whether the ball can be seen from the active camera. When it can, LateUpdate samples the surface
 * below to extend the ground line and switch the rolling trails. Game data, UI replay and landing
 * events come through static delegates subscribed in Awake and removed in OnDestroy; they enable,
 * disable or clear the renderers between shots. SetCameras must be called before any per-frame
 * work runs.
 */
using Velsalio;
using System.Collections.Generic;
using UnityEngine;

public class IVBallController : MonoBehaviour
{
    [Header("Component References")]
    [SerializeField] TrailRenderer _trailRenderer;
    [SerializeField] LineRenderer _lineRenderer;
    [SerializeField] MeshRenderer _shadowRendrer;
    [SerializeField] TrailRenderer _greenRollingTrailRenderer;
    [SerializeField] TrailRenderer _bunkerRollingTrailRenderer;
    List<Vector3> _linePoints = new List<Vector3>();
    Rigidbody _rb;
    IVShot _ivShot;
    Camera _shotCam;
    Camera _boundCam;
    Camera _currentCam;
    bool _visible;
    int layerMask;
    int _boundCount;
    public bool Visible { get { return _visible; } }

    void Awake()
    {
        if (!_rb) _rb = GetComponent<Rigidbody>();
        if (!_ivShot) _ivShot = GetComponent<IVShot>();
        // Every layer except "Ignore Raycast"; used by the camera-to-ball visibility ray.
        layerMask = ~IVUtil.FindLayerMask("Ignore Raycast");
        IVGameData._gameDataDelegate += GameDataEvent;
        IVGameUI._gameUIDelegate += GameUIEvent;
        IVUtil._ballLandedOnTargetEvent += BallHitTargetEvent;
    }

    void OnDestroy()
    {
        IVGameData._gameDataDelegate -= GameDataEvent;
        IVGameUI._gameUIDelegate -= GameUIEvent;
        IVUtil._ballLandedOnTargetEvent -= BallHitTargetEvent;
    }

    void LateUpdate()
    {
        // Nothing is updated until SetCameras has supplied both cameras.
        if (_shotCam == null || _boundCam == null)
            return;

        // The shot camera is used while it is active in the hierarchy, otherwise the bound camera;
        // the choice is kept in _currentCam for the landing sound as well.
        _currentCam = _shotCam.gameObject.activeInHierarchy ? _shotCam : _boundCam;

        var start = _currentCam.transform.position;
        var dir = _rb.position - _currentCam.transform.position;

        // The ray stops at the first collider within 3000 units, and the ball counts as visible
        // only if that collider is on the "Ball" layer; if nothing is hit, _visible keeps its
        // previous value.
        if (Physics.Raycast(start, dir, out RaycastHit hit, 3000f, layerMask))
            _visible = hit.transform.gameObject.layer == IVUtil.FindLayerIndex("Ball");

        // Set before the ground check below, which may override emitting when the ball rolls on
        // green or apron.
        _trailRenderer.emitting = _visible;
        _shadowRendrer.enabled = _visible;

        if (_visible)
        {
            // Raycast(Origin, FWD, HitInfo, Distance, Layers)
            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit2, 3000f, IVUtil.FindLayerMask("Onemesh") | IVUtil.FindLayerMask("Hole")))
            {
                float _dist = transform.position.y - hit2.point.y;
                int _maskType = IVFieldChecker.GetMaskFromRaycastHit(hit2);

                if (_lineRenderer.enabled)
                {
                    // Each visible frame appends the ground point 0.02 above the surface and
                    // writes only that newest vertex, so the line grows by one point per frame
                    // until ResetRenderers empties it.
                    _linePoints.Add(hit2.point + Vector3.up * 0.02f);
                    _lineRenderer.positionCount = _linePoints.Count;
                    _lineRenderer.SetPosition(_linePoints.Count - 1, _linePoints[_linePoints.Count - 1]);
                }

                // Skip certen distance from the ground ray hit point
                if (_dist < 0.03f || hit2.transform.gameObject.layer == IVUtil.FindLayerIndex("Hole") )
                {
                    // Reached when the ball is within 0.03 of the ground or over the Hole layer.
                    // For example, 0.01 above green turns the green trail on and both the bunker
                    // trail and the main trail off; on apron no rolling trail runs and the main
                    // trail stops.
                    _greenRollingTrailRenderer.emitting = _maskType == (int)IV_Ball_Physics.MaskType.MT_GREEN;
                    _bunkerRollingTrailRenderer.emitting = _maskType == (int)IV_Ball_Physics.MaskType.MT_BUNKER;
                    _trailRenderer.emitting = !(_maskType == (int)IV_Ball_Physics.MaskType.MT_GREEN || _maskType == (int)IV_Ball_Physics.MaskType.MT_APRON);
                }
                else
                {
                    // Higher above the ground, both rolling trails stop.
                    _greenRollingTrailRenderer.emitting = false;
                    _bunkerRollingTrailRenderer.emitting = false;
                }
            }
        }
    }

    public void SetCameras(Camera shotCam, Camera boundCam)
    {
        _shotCam = shotCam;
        _boundCam = boundCam;
    }

    public void SetTrailRendererColor(Color color)
    {
        // Reading material gives this renderer its own material instance, so the color does not
        // spread to other renderers sharing the asset.
        _trailRenderer.material.color = color;
    }

    void GameDataEvent(IVGameData.GameDataEnum key, object value)
    {
        switch (key)
        {
            case IVGameData.GameDataEnum.After_Shot:
                // value must be a boxed int; 2 hides the main trail and the ground line for this
                // shot, and any other value shows them.
                _trailRenderer.enabled = (int)value != 2;
                _lineRenderer.enabled = (int)value != 2;
                _greenRollingTrailRenderer.enabled = true;
                _bunkerRollingTrailRenderer.enabled = true;
                break;
            case IVGameData.GameDataEnum.Ball_Setup:
                // Clears the previous shot's renderers, then re-enables only the main trail; the
                // ground line stays off until After_Shot.
                ResetRenderers();
                _trailRenderer.enabled = true;
                break;
            case IVGameData.GameDataEnum.Shot_Done:
                ResetRenderers();
                break;
            case IVGameData.GameDataEnum.GameMenu:
                // Only the value 1 hides the main trail; other values leave it as it is.
                if ((int)value == 1)
                    _trailRenderer.enabled = false;
                break;
        }
    }

    void GameUIEvent(int id, IVGameUI.GameUIEnum key, object value)
    {
        if (key == IVGameUI.GameUIEnum.Replay)
        {
            // A positive replay value restores shadow and trails, with 2 hiding the main trail as
            // in After_Shot; zero or a negative value clears everything.
            if ((int)value > 0)
            {
                _shadowRendrer.enabled = true;
                _trailRenderer.enabled = (int)value != 2;
                _greenRollingTrailRenderer.enabled = true;
                _bunkerRollingTrailRenderer.enabled = true;
            }
            else
                ResetRenderers();
        }
    }

    void BallHitTargetEvent(GameObject ball, RaycastHit otherHitResult)
    {
        // The landing event is static and shared by all balls, so only this ball's own contacts
        // are handled.
        if (ball != gameObject) return;

        _boundCount++;

        var vel = _rb.velocity.magnitude;
        var type = (IV_Ball_Physics.MaskType)IVFieldChecker.GetMaskFromRaycastHit(otherHitResult);

        if (_trailRenderer.enabled)
        {
            // The trail point sits at the contact lifted by IV_BALL_RADIUS, so the trail bends
            // where the ball's center was rather than on the surface.
            var hitPos = otherHitResult.point + Vector3.up * IVUtil.IV_BALL_RADIUS;
            _trailRenderer.AddPosition(hitPos);
        }

        IVSoundHelper.PlayCollisionSound((int)type, ball, _currentCam);

        // Particles use the speed at contact and play only while the ball is visible; the
        // collision sound above plays either way.
        if (_visible)
            IVParticleSystemManager.Instance.PlayBoundParticleEffect(type, otherHitResult.point, vel);

        // Contact with the Onemesh layer ends the ground line for the rest of the shot.
        if (otherHitResult.transform.gameObject.layer == IVUtil.FindLayerIndex("Onemesh"))
            _lineRenderer.enabled = false;

        switch (type)
        {
            case IV_Ball_Physics.MaskType.MT_GREEN:
            case IV_Ball_Physics.MaskType.MT_APRON:
                _trailRenderer.enabled = false;
                break;
            // Water stops the shot and deactivates the ball; an inactive object gets no
            // LateUpdate, but its event handlers stay subscribed until OnDestroy.
            case IV_Ball_Physics.MaskType.MT_WATER:
                _ivShot.m_start = false;
                _trailRenderer.enabled = false;
                gameObject.SetActive(false);
                break;
        }
    }

    void ResetRenderers()
    {
        _trailRenderer.enabled = false;
        _trailRenderer.Clear();
        _lineRenderer.enabled = false;
        _linePoints.Clear();
        _lineRenderer.positionCount = 0;
        // With the count at zero, passing the emptied list's array leaves the line with no
        // vertices.
        _lineRenderer.SetPositions(_linePoints.ToArray());
        _greenRollingTrailRenderer.enabled = false;
        _greenRollingTrailRenderer.Clear();
        _bunkerRollingTrailRenderer.enabled = false;
        _bunkerRollingTrailRenderer.Clear();
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds scene references and capture settings; nothing here runs on its own.
/// </summary>
public class IVSpotCamManager : MonoBehaviour
{
    #region CLASS DEFINITIONS

    // This is used to cache important data from each of the spots
    public class IVSpot
    {
        // The position of the spot
        public Vector3 p;
        // The type of the spot as a string
        public string s;
        // Useful for manually splitting a 360 degree pano spot into 2
        public int f;
        // The width of the spot, only used when f > 0
        public int w;
        // The height of the spot, only used when f > 0
        public int h;

        public IVSpot(Vector3 v, string n)
        {
            p = v;
            s = n;
        }

        /// <summary>
        /// Only p and s are copied, so f, w and h start at 0 in the copy.
        /// </summary>
        public IVSpot(IVSpot spot)
        {
            p = spot.p;
            s = spot.s;
        }
    }
    #endregion

    #region PUBLIC VARIABLES
    public Canvas _Canvas;
    
    public Camera _CaptureCamera;
    public Camera _BallCamera;
    public GameObject _Ball;
    public GameObject _Human;
    public GameObject _HoleFlag;
    public GameObject _HoleCenter;
    public GameObject _HoleTee;
    public GameObject _BG_BLACK;
    public int chk = 0;

    /// <summary>
    /// As a const, this value is shared and cannot be changed from the Inspector.
    /// </summary>
    public const float _CAMERA_Y_OFFSET = 1.2f;
    #endregion


    #region ENUM DEFINITIONS
    private enum IVCamState
    {
        READY,
        NOT_READY
    }

    #endregion

    #region PUBLIC VARIABLES - VELSALIO
    public int ChangeCapture;
    public Camera _Cam;
    public GameObject bg_black;
    public GameObject[] quad;
    public GameObject _Cloud;


    public Texture2D black;
    public Texture2D white;
    /// <summary>
    /// The Inspector limits this value to the range 1 to 100.
    /// </summary>
    [Range(1, 100)]
    public int _JPGQuality = 75;

    /// <summary>
    /// Defaults to VR capture unless it is set in the Inspector.
    /// </summary>
    public IV_CAPTURE _CaptureType = IV_CAPTURE.IV_VR_CAPTURE;
    public enum IV_CAPTURE
    {
        IV_VR_CAPTURE,
        IV_IMAGE_CAPTURE,
        IV_CYLINDER_CAPTURE,
        IV_SKYBOX
    }

    public bool _DebugCamObjects = true;
    #endregion
}

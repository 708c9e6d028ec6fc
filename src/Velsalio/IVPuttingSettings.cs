/*
 * Holds putting options as static state shared by all callers, plus a MonoBehaviour whose Awake
 * loads distance mode, distance range, fixed distance, slope and slant from the game settings. The
 * current putting distance is derived rather than set: UpdateDistanceValue picks a random whole
 * number in the min–max range or copies the fixed value. The public DistanceMode, DistanceMin and
 * DistanceMax setters rerun it whenever their value changes. The public Slope and Slant setters
 * clamp to -2..2.
 */
using UnityEngine;


namespace Velsalio
{
    public class IVPuttingSettings : MonoBehaviour
    {
        [Header("----- Putting Settings -----")]
        private static CameraType _cameraType = CameraType.REGULAR;
        private static CameraMode _cameraMode = CameraMode.FIXED;
        private static DistanceMode _distanceMode = DistanceMode.RANDOM;
        private static float _greenSpeed = 3.3f;
        private static int _distance = 2;
        /// <summary>
        /// These attributes do not limit the static fields while the game runs, and nothing in this
        /// class clamps the distance range.
        /// </summary>
        [Range(2, 15)] private static int _distanceMin = 2;
        [Range(2, 15)] private static int _distanceMax = 15;
        [Range(2, 15)] private static int _distanceFixed = 2;
        [Range(-2f, 2f)] private static float _slope = 0f;
        [Range(-2f, 2f)] private static float _slant = 0f;
        private static CourseType _courseType = CourseType.FRONT;

        /// <summary>
        /// A 2x2x3 float table; within each outer entry the two inner triples are equal.
        /// </summary>
        public static readonly float[,,] s_courseInitialPositions =
        {
            {
                { 93.91f, 10.1515f, 83.95f },
                { 93.91f, 10.1515f, 83.95f }
            },
            {
                { 93.91f, 10.1515f, 109.74f },
                { 93.91f, 10.1515f, 109.74f }
            }
        };

        public static CameraType CameraType
        {
            get => _cameraType;
            set => _cameraType = value;
        }
        
        public static CameraMode CameraMode
        {
            get => _cameraMode;
            set => _cameraMode = value;
        }

        public static DistanceMode DistanceMode
        {
            get => _distanceMode;
            set
            {
                // Only a real change rerolls the distance; setting the current mode again keeps
                // the existing distance.
                if (_distanceMode != value)
                {
                    _distanceMode = value;
                    UpdateDistanceValue();
                }
                else
                {
                    _distanceMode = value;
                }
            }
        }
        
        /// <summary>
        /// Readable from anywhere, but written only through _distance inside UpdateDistanceValue.
        /// </summary>
        public static int Distance
        {
            get => _distance;
            private set => _distance = value;
        }

        public static int DistanceMin
        {
            get => _distanceMin;
            set
            {
                // Each change rerolls at once using whatever the other bound holds, so setting min
                // and then max rerolls twice.
                if (value != _distanceMin)
                {
                    _distanceMin = value;
                    UpdateDistanceValue();
                }
                else
                {
                    _distanceMin = value;
                }
            }
        }

        public static int DistanceMax
        {
            get => _distanceMax;
            set
            {
                if (value != _distanceMax)
                {
                    _distanceMax = value;
                    UpdateDistanceValue();
                }
                else
                {
                    _distanceMax = value;
                }
            }
        }

        public static float Slope
        {
            get => _slope;
            set
            {
                if(value != _slope)
                {
                    // Values outside -2..2 are clamped: 3.5 becomes 2, -0.5 is kept as is.
                    if (value < -2f)
                        _slope = -2f;
                    else if (value > 2f)
                        _slope = 2f;
                    else
                        _slope = value;
                }
            }
        }

        public static float Slant
        {
            get => _slant;
            set
            {
                if(value != _slant)
                {
                    if (value < -2f)
                        _slant = -2f;
                    else if (value > 2f)
                        _slant = 2f;
                    else
                        _slant = value;
                }
            }
        }

        public static CourseType CourseType
        {
            get => _courseType;
            set => _courseType = value;
        }

        public static float GreenSpeed
        {
            get => _greenSpeed;
            set => _greenSpeed = value;
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// The private Set methods write the fields without rerolling, so the distance is computed
        /// once at the end, after all inputs are in place. SetSlope and SetSlant write the fields
        /// directly, so the clamp in the Slope and Slant setters does not apply to these values,
        /// which are whole numbers because of the int casts.
        /// </summary>
        private void Init()
        {
            int distanceMode = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Mode__pt);
            int distanceMin = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Min__pt);
            int distanceMax = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Max__pt);
            int distanceFixed = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_Fixed__pt);
            int slope = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Slope);
            int slant = (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Slant);

            SetDistanceMode(distanceMode);
            SetDistanceMin(distanceMin);
            SetDistanceMax(distanceMax);
            SetDistanceFixed(distanceFixed);
            SetSlope(slope);
            SetSlant(slant);
            UpdateDistanceValue();
        }

        /// <summary>
        /// Maps 0 to FRONT and 1 to BACK; any other value is logged and falls back to FRONT. Init
        /// does not call it.
        /// </summary>
        private void SetCourseType(int value)
        {
            switch (value)
            {
                case 0:
                    _courseType = CourseType.FRONT;
                    break;
                case 1:
                    _courseType = CourseType.BACK;
                    break;
                default:
                    Debug.LogError("Unknown course type");
                    _courseType = CourseType.FRONT;
                    break;
            }
        }

        /// <summary>
        /// Maps 0 to RANDOM and 1 to FIXED; any other value gives NONE, and UpdateDistanceValue
        /// then logs an error and leaves the distance unchanged.
        /// </summary>
        private void SetDistanceMode(int value)
        {
            switch (value)
            {
                case 0:
                    _distanceMode = DistanceMode.RANDOM;
                    break;
                case 1:
                    _distanceMode = DistanceMode.FIXED;
                    break;
                default:
                    Debug.LogError("Unknown distance mode");
                    _distanceMode = DistanceMode.NONE;
                    break;
            }
        }

        private void SetDistanceMin(int value)
        {
            _distanceMin = value;
        }

        private void SetDistanceMax(int value)
        {
            _distanceMax = value;
        }

        private void SetDistanceFixed(int value)
        {
            _distanceFixed = value;
        }

        private void SetSlope(int value)
        {
            _slope = value;
        }

        private void SetSlant(int value)
        {
            _slant = value;
        }

        /// <summary>
        /// The int overload of Random.Range excludes its upper bound, so the +1 makes the maximum
        /// reachable: with min 2 and max 15 the result is one of 2 to 15. FIXED copies
        /// _distanceFixed, which only Init sets.
        /// </summary>
        public static void UpdateDistanceValue()
        {
            switch (DistanceMode)
            {
                case DistanceMode.RANDOM:
                    _distance = Random.Range(_distanceMin, _distanceMax + 1);
                    break;
                case DistanceMode.FIXED:
                    _distance = _distanceFixed;
                    break;
                default:
                    Debug.LogError("Unsupported Distance Mode");
                    break;
            }
        }
    }
}

/*
 * Adds nested helper types to IVUtil: a course-data holder, a cache of reusable coroutine yield
 * objects, two delegate types and a unit enum.
 */
#define IV_DEBUG_ON

using System.Collections.Generic;

using UnityEngine;

public sealed partial class IVUtil
{
    public class GolfCourseInfo
    {
        public string cnum;
        public string anum;
        public string gcnum;
        public string country;
        public string area;
        public string golfcourse;
        public string holes;
        public string length;
        public string level_c;
        public string level_g;
        public string parInfo;
        public string distanceInfo;
        public string thumbnailPath;
        public char isValid;
        public string totalPar;
        public string rating;
        public string key;
        public string folder;
        public Vector3 lightRotation;
        public string courselist;
    }

    /// <summary>
    /// Hands out shared yield instructions so coroutines reuse one object per kind instead of
    /// allocating one on each yield.
    /// </summary>
    internal static class YieldInstructionCache
    {
        public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();
        private static readonly Dictionary<float, WaitForSeconds> _timeInterval = new Dictionary<float, WaitForSeconds>(new FloatComparer());

        /// <summary>
        /// Keyed by exact float value, so repeated 1f requests return one instance while 0.5f and
        /// 0.5000001f get separate ones; each distinct duration adds one entry.
        /// </summary>
        public static WaitForSeconds WaitForSeconds(float seconds)
        {
            if (!_timeInterval.TryGetValue(seconds, out WaitForSeconds wfs))
                _timeInterval.Add(seconds, wfs = new WaitForSeconds(seconds));
            return wfs;
        }

        private class FloatComparer : IEqualityComparer<float>
        {
            bool IEqualityComparer<float>.Equals(float x, float y)
            {
                // Uses ==, so a NaN key never matches itself and each NaN request adds another
                // entry.
                return x == y;
            }

            int IEqualityComparer<float>.GetHashCode(float obj)
            {
                return obj.GetHashCode();
            }
        }
    }

    public delegate void BallLandedOnTargetDelegate(GameObject ball, RaycastHit otherHitResult);
    public delegate void IVMoveToLandingPage();
    public enum GameUnit
    {
        Meter,
        YdPt,
    }
}

/*
 * Tracks the scene's active camera and mode, and computes where to put a camera beside the ball's
 * landing point. Helper works in the ground plane: it projects the carry point onto a reference
 * line, either from departure to target or through the two curve points nearest it, and steps 7.5
 * units from the carry point toward that projection. CamOB raycasts down on the OB layer to test
 * whether a spot is on the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IVSceneManager : MonoBehaviour
{
    [HideInInspector]
    public Camera ActiveCamera;

	protected enum CameraType
	{
		Screen,
		Tee,
		Flight,
		Bound
	}
	
	protected CameraType _currentActiveCamera;

	protected CameraType CurrentActiveCamera
	{
		get { return _currentActiveCamera; }
		set
		{
			_currentActiveCamera = value;
			// Whatever mode is assigned, ActiveCamera becomes Camera.main.
			ActiveCamera = Camera.main;
		}
	}

	public virtual Vector3 GetActiveBallPosition()
	{
		// Derived scene managers must override this; the base version always throws.
		throw new Exception("This function must be override!");
	}

	#region Helper

	protected class Helper
	{
		public static Vector2 FindBoundCameraPosition(Vector2 ballDeparturePosition, Vector2 ballTargetPosition, Vector2 carryPosition)
		{
			return FindBoundCameraPositionWithLinearAlgebra(ballDeparturePosition, ballTargetPosition, carryPosition);
		}

		public static Vector2 FindBoundCameraPosition(Vector2[] curveLine, Vector2 carryPosition, bool isOb)
		{
			float LengthToMove = 7.5f;

			var closestPoints = GetClosestPoints(curveLine, carryPosition);
			if (isOb) return closestPoints.Item1;
			

			Vector2 shortPoint = closestPoints.Item1;
			Vector2 firstToLast = closestPoints.Item2 - shortPoint;
			Vector2 shortToBall = carryPosition - shortPoint;
			// Points from the carry point toward its projection; a carry point already on the line
			// gives a zero difference, which normalizes to zero and leaves the camera at the carry
			// point.
			Vector2 direction = (FindProjectionPointVector(shortPoint, shortToBall, firstToLast) - carryPosition).normalized;

			if (!isOb)
				return carryPosition + direction * LengthToMove;

			Vector2 obcampos = carryPosition + direction * LengthToMove;
			if (CamOB(obcampos, out string tag))
				obcampos = carryPosition + direction * LengthToMove * LengthToMove;
			return obcampos;
		}

        public static bool CamOB(Vector3 p, out string tag)
        {
            Vector3 checkpos = new Vector3();
            Ray obray = new Ray();
            tag = "";
            checkpos.x = p.x;
            checkpos.y = p.y + 100;
            checkpos.z = p.z;
            obray.origin = checkpos;
            obray.direction = Vector3.down;
            RaycastHit hit;
            // Starting 100 units above p, only a hit tagged Map returns false; any other tag or a
            // miss returns true, and a miss leaves tag empty.
            if (Physics.Raycast(obray, out hit, Mathf.Infinity, IVUtil.FindLayerMask("OB")))
            {
                if (hit.transform.tag == "Map") { tag = hit.transform.tag; return false; }
                else if (hit.transform.tag == "Hazard") { tag = hit.transform.tag; return true; }
                else { tag = hit.transform.tag; return true; }
            }
            else
                return true;
        }

        private static Vector2 FindBoundCameraPositionWithLinearAlgebra(Vector2 ballDeparturePosition, Vector2 ballTargetPosition, Vector2 carryPosition)
		{
			float LengthToMove = 7.5f;
			Vector2 flightDirectionVector = ballTargetPosition - ballDeparturePosition;
			Vector2 ballVector = carryPosition - ballDeparturePosition;
			// Example: departure (0,0), target (10,0) and carry (5,3) project to (5,0), so the
			// direction is (0,-1) and the camera goes to (5,-4.5).
			Vector2 directionVector = (FindProjectionPointVector(ballDeparturePosition, ballVector, flightDirectionVector) - carryPosition).normalized;
			return carryPosition + directionVector * LengthToMove;
		}

		private static Vector2 FindProjectionPointVector(Vector2 startPoint, Vector2 from, Vector2 onTo)
		{
			// t is how far along onTo the foot of from lies; a zero-length onTo makes this 0/0,
			// which is NaN.
			var tmp = Vector2.Dot(from, onTo);
			var tmp2 = onTo.sqrMagnitude;
			var t = tmp / tmp2;

			return startPoint + onTo * t;
		}

		private static Tuple<Vector2, Vector2> GetClosestPoints(Vector2[] points, Vector2 point)
		{
			List<Vector2> listOfClosestPoints = new List<Vector2>();
			// One point is returned twice and two points come back in array order; an empty array
			// throws on points[0].
			if (points.Length < 2)
			{
				return new Tuple<Vector2, Vector2>(points[0], points[0]);
			}

			if (points.Length < 3)
			{
				return new Tuple<Vector2, Vector2>(points[0], points[1]);
			}

			Vector2 shortDistance = points[0];
			Vector2 nextStep = points[1];
			var minDistance = Vector2.Distance(point, shortDistance);
			var next = Vector2.Distance(point, nextStep);
			if (next < minDistance)
			{
				var tmp = shortDistance;
				shortDistance = nextStep;
				nextStep = tmp;
				var tmp2 = minDistance;
				minDistance = next;
				next = tmp2;
			}

			for (int i = 2; i < points.Length; i++)
			{
				var distance = Vector2.Distance(point, points[i]);
				// A new nearest point demotes the old nearest to second place; strict comparisons
				// keep the earlier point on ties.
				if (distance < minDistance)
				{
					next = minDistance;
					nextStep = shortDistance;
					minDistance = distance;
					shortDistance = points[i];
				}
				else if (distance < next)
				{
					next = distance;
					nextStep = points[i];
				}
			}

			listOfClosestPoints.Add(shortDistance);
			listOfClosestPoints.Add(nextStep);
			return new Tuple<Vector2, Vector2>(listOfClosestPoints[0], listOfClosestPoints[1]);
		}
	}

	#endregion
}

/*
 * Holds a route as PathPoint nodes plus their cached positions. InitWalkpoints must run after
 * points is filled, because length and stepping read walkPoints. Blocker queries skip the first
 * point, so objects linked at the start never block, and they return null when
 * DebugService.ignorepath is set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes.Path
{
	public class Path
	{
		public PathPoint[] points = new PathPoint[0];
		public Vector3[] walkPoints = new Vector3[0];

		public Path() {}

		public float GetLength()
		{
			float length = 0;
			// Sums 2D distances, ignoring z; fewer than two points gives 0.
			for (int i = 0; i < walkPoints.Length - 1; i++)
			{
				length += Vector2.Distance(walkPoints[i], walkPoints[i + 1]);
			}
			return length; 
		}

		public void InitWalkpoints()
		{
			walkPoints = new Vector3[points.Length];
			for(int i = 0; i < points.Length; i++)
			{
				walkPoints[i] = points[i].transform.position;
			}
		}

		public PathPoint GetPoint(Vector3 position)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// Matches within 0.001 units in x and y only; the first matching point wins.
				if (Vector2.Distance(points[i].transform.position, position) < 0.001f)
				{
					return points[i];
				}
			}
			return null;
		}

		public bool HasBarrier(GameObject barrier)
		{
			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].HaveObjectLink(barrier)) return true;
			}
			return false;
		}

        public int GetBarriersCount()
        {
            int count = 0;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].GetObjectCount() > 0) count++;
            }
            return count;
        }

        public List<GameObject> GetAllBlockerObjects()
        {
        	if (DebugService.ignorepath) return null;
        	var result = new List<GameObject>();
        	for (int i = 1; i < points.Length; i++)
        	{
        		if (points[i].GetObjectCount() > 0) result.AddRange(points[i].GetObjects());
        	}
        	return result;
        }

        public GameObject GetBlockerObject()
        {
        	if (DebugService.ignorepath) return null;
        	for (int i = 1; i < points.Length; i++)
        	{
        		if (points[i].GetObjectCount() > 0) return points[i].GetObject();
        	}
        	return null;
        }

        public bool IsBlocked()
        {
        	return GetBlockerObject() != null;
        }

        public bool IsValid()
        {
        	return points != null && points.Length > 0;
        }

        /// <summary>
        /// Samples positions every step units from the start and stops on reaching a blocked point
        /// or the last point, without adding that point itself. E.g. step 0.5 along one 2-unit
        /// segment yields the samples 0, 0.5, 1.0 and 1.5.
        /// </summary>
        public Vector3[] GetPathToBlocker(float step)
        {
        	if (walkPoints.Length < 1) return new Vector3[0];

        	int idx = 0;
        	var result = new List<Vector3>();
        	Vector3 currentPosition = walkPoints[idx];
        	
        	while (idx < walkPoints.Length - 1)
        	{
        		if (idx > 0 && points[idx].GetObjectCount() > 0) break;

        		result.Add(currentPosition);
        		currentPosition = Vector3.MoveTowards(currentPosition, walkPoints[idx + 1], step);
        		if (Vector2.Distance(currentPosition, walkPoints[idx + 1]) < step)
        		{
        			idx++;
        		}
        	}

        	return result.ToArray();
        }
	}
}

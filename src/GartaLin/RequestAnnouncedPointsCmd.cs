/*
 * A command object that pairs a target game object with a result array of path points.
 */
using UnityEngine;

namespace GartaLin
{
	public class RequestAnnouncedPointsCmd 
	{
        public GameObject target;
        public PathPoint[] result;
	}
}

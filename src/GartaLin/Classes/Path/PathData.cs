/*
 * Finds routes over the road network formed by this object's PathPoint children. Each endpoint is
 * reduced to the point nearest to it in the XY plane, and links are made two-way. A Dijkstra
 * search then picks the cheapest chain, where entering a point that holds objects costs
 * blockedCost extra. Helper queries check whether a route is free, list points announcing a
 * target, pick a random point and remove an object from every point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Path
{
    /// <summary>
    /// Граф дорог уровня из точек PathPoint под этим объектом. Путь ищется от точки, ближайшей к
    /// началу, к точке, ближайшей к входу цели; перекрытые точки обходятся, если есть другая дорога.
    /// </summary>
    public class PathData : MonoBehaviour
    {
        /// <summary>
        /// Added for each occupied point entered. A free route of length 30 beats a length-5 route
        /// through one occupied point (5 + 10000), so occupied points are used only when no free
        /// route exists or the free one is longer than this.
        /// </summary>
        private const float blockedCost = 10000f;

        private PathPoint[] Points
        {
            // Queried again on every access, inactive children included, so added or removed
            // points count in the next search.
            get { return GetComponentsInChildren<PathPoint>(true); }
        }

        public PathPoint[] GetAnnouncedPoints(GameObject target)
        {
            return Points.Where(x => x.announce.Contains(target)).ToArray();
        }

        public Path SearchPath(object from, object to)
        {
            return Search(Nearest(PositionOf(from, -1)), Nearest(PositionOf(to, -1)));
        }

        public Path SearchPathGameObject(GameObject from, GameObject to)
        {
            return SearchPath(from, to);
        }

        public Path SearchPathAdvanced(GameObject from, GameObject to, int slot)
        {
            return Search(Nearest(PositionOf(from, -1)), Nearest(PositionOf(to, slot)));
        }

        public bool CheckPathGameObject(GameObject from, GameObject to)
        {
            var path = SearchPathGameObject(from, to);
            return path.IsValid() && !path.IsBlocked();
        }

        /// <summary>Как CheckPathGameObject, но перекрытие самой целью не мешает.</summary>
        public bool CheckPathGameObjectInclusive(GameObject from, GameObject to)
        {
            var path = SearchPathGameObject(from, to);
            if (!path.IsValid())
            {
                return false;
            }
            var blockers = path.GetAllBlockerObjects();
            // Passes when nothing blocks the route or when every blocker is the target itself.
            return blockers == null || blockers.All(x => x == to);
        }

        public GameObject GetRandomDogPoint(Vector3 from)
        {
            // Only points more than 0.5 from the position in the XY plane qualify; returns null
            // when there are none.
            var points = Points.Where(x => Vector2.Distance(x.transform.position, from) > 0.5f).ToArray();
            return points.Length > 0 ? points[Random.Range(0, points.Length)].gameObject : null;
        }

        public void RemoveObjectLink(GameObject target)
        {
            foreach (var point in Points)
            {
                point.objects.Remove(target);
            }
        }

        /// <summary>Где стоит объект: вход (slot) объекта карты, иначе его позиция.</summary>
        private static Vector3 PositionOf(object obj, int slot)
        {
            // Accepts a Vector3, a GameObject or a Component; a negative slot means entry 0. An
            // object without a MapEntity, or without that entry, falls back to its transform
            // position.
            if (obj is Vector3)
            {
                return (Vector3)obj;
            }
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            var entity = go.GetComponent<MapEntity>();
            if (entity != null && entity.HaveEntryPoint(slot < 0 ? 0 : slot))
            {
                return entity.GetEntryPoint(slot < 0 ? 0 : slot);
            }
            return go.transform.position;
        }

        private PathPoint Nearest(Vector3 position)
        {
            // Returns null when there are no points, which makes Search return an empty Path.
            return Points.OrderBy(x => Vector2.Distance(x.transform.position, position)).FirstOrDefault();
        }

        private Dictionary<PathPoint, List<PathPoint>> Graph()
        {
            var graph = Points.ToDictionary(x => x, x => new List<PathPoint>());
            foreach (var point in graph.Keys.ToList())
            {
                // Null links and links to points outside this object are skipped, and each link is
                // added in both directions only once.
                foreach (var link in point.links.Where(x => x != null && graph.ContainsKey(x)))
                {
                    if (!graph[point].Contains(link)) graph[point].Add(link);
                    if (!graph[link].Contains(point)) graph[link].Add(point);
                }
            }
            return graph;
        }

        private Path Search(PathPoint start, PathPoint end)
        {
            var path = new Path();
            if (start == null || end == null)
            {
                return path;
            }
            var graph = Graph();
            var cost = new Dictionary<PathPoint, float> { { start, 0f } };
            var previous = new Dictionary<PathPoint, PathPoint>();
            var open = new List<PathPoint> { start };
            while (open.Count > 0)
            {
                // Linear scan for the cheapest open point. The loop stops as soon as the end is
                // taken off the list, since its cost is then final.
                var current = open.OrderBy(x => cost[x]).First();
                open.Remove(current);
                if (current == end)
                {
                    break;
                }
                foreach (var next in graph[current])
                {
                    var c = cost[current] + Vector2.Distance(current.transform.position, next.transform.position) + (next.GetObjectCount() > 0 ? blockedCost : 0f);
                    if (!cost.ContainsKey(next) || c < cost[next])
                    {
                        cost[next] = c;
                        previous[next] = current;
                        if (!open.Contains(next)) open.Add(next);
                    }
                }
            }
            if (!cost.ContainsKey(end))
            {
                return path;
            }
            var points = new List<PathPoint> { end };
            // Walks previous back from the end to the start; when start and end are the same
            // point, the path has that one point.
            while (points[0] != start)
            {
                points.Insert(0, previous[points[0]]);
            }
            path.points = points.ToArray();
            path.InitWalkpoints();
            return path;
        }
    }
}

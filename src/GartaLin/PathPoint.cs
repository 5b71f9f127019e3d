using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Точка графа дорог. links - соседние точки; objects - объекты, которые перекрывают точку,
    /// пока их задача не уберет их с дороги; announce - объекты, которым сообщается (OnPathCompleted),
    /// что персонаж дошел до точки.
    /// </summary>
    public class PathPoint : MonoBehaviour
    {
        public PathPoint[] links = new PathPoint[0];
        public List<GameObject> objects = new List<GameObject>();
        public GameObject[] announce = new GameObject[0];

        public bool HaveObjectLink(GameObject obj)
        {
            return objects.Contains(obj);
        }

        public int GetObjectCount()
        {
            return objects.Count;
        }

        public GameObject GetObject()
        {
            return objects.Count > 0 ? objects[0] : null;
        }

        public GameObject[] GetObjects()
        {
            return objects.ToArray();
        }
    }
}

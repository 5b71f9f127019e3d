/*
 * Two plain data types: a request holding two game objects and a boolean result, and an empty
 * event class.
 */
using UnityEngine;

namespace GartaLin
{
    public class PathRequestValidAndUnblocked
    {
        public GameObject from;
        public GameObject to;
        public bool result;
    }

    public class EventPathLoaded
    {
    }
}

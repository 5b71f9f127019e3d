/*
 * Moves a character through a queue of world positions. MoveTo with a target publishes a path
 * request, queues each road point in order and ends with the target's entry point or position.
 * MoveTo with a position or Push queues a direct point. Update walks toward the first queued
 * point, flips the sprite to face it and drops the point on arrival. When that point is a road
 * point, every object in its announce list gets OnPathCompleted with the mover and the point.
 * UpdateSpeed reads speed from an IMoveableCharacter on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes.Path;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Движение персонажа по точкам: по дорогам PathData к входу цели или напрямую к позиции.
    /// Дойдя до точки дороги, сообщает ее объектам announce (OnPathCompleted).
    /// </summary>
    public class Mover : MonoBehaviour
    {
        public float speed = 1f;
        public Animator animator;

        /// <summary>
        /// Parallel queues: positions[i] is where to go and points[i] is the road point there, or
        /// null for a direct target. Add, Clear and SkipPoint always change both lists together.
        /// </summary>
        private List<Vector3> positions = new List<Vector3>();
        private List<PathPoint> points = new List<PathPoint>();
        private bool isPaused;

        public void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void MoveTo(GameObject target)
        {
            MoveTo(target, -1, false);
        }

        /// <summary>К входу slot цели по дорогам; force - идти и через перекрытую дорогу.</summary>
        public void MoveTo(GameObject target, float slot, bool force = false)
        {
            Clear();
            // The slot is truncated to an int for the request, so -1 stays -1.
            var request = new PathAdvancedRequestEvent { from = gameObject, to = target, slot = (int)slot };
            // With no kernel running, nothing answers the request, result stays null and the mover
            // goes straight to the target.
            if (uFrameKernel.Instance != null)
            {
                uFrameKernel.Instance.Publish(request);
            }
            var path = request.result;
            if (path != null && path.IsValid())
            {
                for (int i = 0; i < path.points.Length; i++)
                {
                    // The first point is never checked. Without force, the route is cut before the
                    // first later point that objects block: the mover stops at the last free
                    // point, and the target is not queued.
                    if (i > 0 && !force && path.points[i].GetObjectCount() > 0)
                    {
                        UpdateSpeed();
                        return;
                    }
                    Add(path.points[i].transform.position, path.points[i]);
                }
            }
            var entity = target.GetComponent<MapEntity>();
            // A negative slot uses entry 0. If the target has no such entry point, or no
            // MapEntity, the mover heads for the target's position instead.
            var index = slot < 0 ? 0 : (int)slot;
            Add(entity != null && entity.HaveEntryPoint(index) ? entity.GetEntryPoint(index) : target.transform.position, null);
            UpdateSpeed();
        }

        public void MoveTo(Vector3 position)
        {
            Clear();
            Push(new MoverTargetPosition(position));
        }

        public void Push(MoverTargetPosition target)
        {
            Add(target.position, null);
            UpdateSpeed();
        }

        private void Add(Vector3 position, PathPoint point)
        {
            positions.Add(position);
            points.Add(point);
        }

        public void Clear()
        {
            positions.Clear();
            points.Clear();
        }

        public bool IsHaveTarget()
        {
            return positions.Count > 0;
        }

        public bool IsMoving()
        {
            return IsHaveTarget() && !isPaused;
        }

        public bool IsPaused()
        {
            return isPaused;
        }

        public void TogglePause(bool flag)
        {
            isPaused = flag;
        }

        public bool NextPointIs(PathPoint point)
        {
            // Lets a point's handlers check whether this mover is heading for them next; a direct
            // target compares as null.
            return points.Count > 0 && points[0] == point;
        }

        public void SkipPoint()
        {
            if (positions.Count > 0)
            {
                positions.RemoveAt(0);
                points.RemoveAt(0);
            }
        }

        public void LookAt(Vector3 target)
        {
            var scale = transform.localScale;
            // The sprite is flipped only when the target is off to one side, so moving straight up
            // or down keeps the current facing.
            if (Mathf.Abs(target.x - transform.position.x) > 0.001f)
            {
                scale.x = Mathf.Abs(scale.x) * Mathf.Sign(target.x - transform.position.x);
                transform.localScale = scale;
            }
        }

        public void UpdateSpeed()
        {
            var character = GetComponent<IMoveableCharacter>();
            if (character != null)
            {
                speed = character.GetCurrentSpeed();
                if (animator != null)
                {
                    animator.speed = character.GetAnimatorSpeed();
                }
            }
        }

        public void Update()
        {
            if (!IsMoving())
            {
                return;
            }
            var target = positions[0];
            // Keeps the mover's own depth, so only x and y change.
            target.z = transform.position.z;
            LookAt(target);
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            // Arrival is judged in x and y only; a point counts as reached within 0.001 units.
            if (Vector2.Distance(transform.position, target) > 0.001f)
            {
                return;
            }
            var point = points[0];
            // The point is dropped before its objects are told, so their handlers see the next
            // point at the head of the queue and can add to or clear it.
            SkipPoint();
            if (point != null)
            {
                foreach (var obj in point.announce)
                {
                    obj.SendMessage("OnPathCompleted", new Hashtable { { "mover", this }, { "point", point } }, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Adds nothing to Mover; it only gives a separate component type.
    /// </summary>
    public class Mover3D : Mover
    {
    }
}

/*
 * A repairable ladder that carries workers between its two path points with climb animations
 * instead of walking. After the path loads, it publishes a command asking for the points announced
 * for this object and keeps the result. When a mover reaches one point and its next point is the
 * other one, the mover is paused and that point skipped. A coroutine then places the worker at the
 * bottom or top anchor, plays a climb chosen by direction, bag and flip, waits for it to finish,
 * moves the worker to the far anchor and resumes the mover.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class LadderEntity : ResourceRepairable
    {
        private PathPoint[] attachedPoints;

        public GameObject downGameObject;
        public GameObject upGameObject;

        public override void OnPathLoaded()
        {
            base.OnPathLoaded();

            PathService pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();

            RequestAnnouncedPointsCmd cmd;
            Publish(cmd = new RequestAnnouncedPointsCmd() { target = this.gameObject });

            // The command's result is read right after Publish; GetOppositePoint uses its first
            // two entries.
            attachedPoints = cmd.result;
        }

        public PathPoint GetOppositePoint(PathPoint point)
        {
            // Any point other than the first maps to the first, so a point not on the ladder also
            // gets entry 0.
            return attachedPoints[0] == point ? attachedPoints[1] : attachedPoints[0];
        }

        public void OnPathCompleted(Hashtable data)
        {
            // data must hold the Mover under mover and the reached PathPoint under point.
            Mover mover = data["mover"] as Mover;
            PathPoint point = data["point"] as PathPoint;

            if (mover.NextPointIs(GetOppositePoint(point)))
            {
                // The mover is paused and the far point skipped, so the coroutine alone carries
                // the worker across and resumes it.
                mover.TogglePause(true);
                mover.SkipPoint();

                StartCoroutine(_MoveOnLadder(mover.GetComponent<WorkerEntity>(), GetOppositePoint(point)));
            }
        }

        private IEnumerator _MoveOnLadder(WorkerEntity worker, PathPoint point)
        {
            // isOnLadder stays true for the whole climb and is cleared at the end on both paths.
            worker.isOnLadder = true;

            if (worker.miscShadow != null)
            {
                worker.miscShadow.enabled = false;
            }

            // The coroutine picks the layer with the highest weight. On a tie the lowest index
            // wins, because only a strictly greater weight replaces it.
            int currentLayer = 0;
            float weight = float.MinValue;

            for (int i = 0; i < worker.mover.animator.layerCount; i++)
            {
                if (worker.mover.animator.GetLayerWeight(i) > weight)
                {
                    weight = worker.mover.animator.GetLayerWeight(i);
                    currentLayer = i;
                }
            }

            // An animated climb needs both the LadderUp and LadderDown states on that layer.
            // Otherwise the worker waits half a second and is moved straight to the target point.
            if (worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderUp")) && worker.mover.animator.HasState(currentLayer, Animator.StringToHash("LadderDown")))
            {
                bool haveBag = worker.mover.animator.GetFloat("have_bag") > 0.01f;

                Vector3 direction = point.transform.position - worker.GetPosition();
                direction.Normalize();

                // A positive dot with up means the target is higher, so the climb starts at the
                // down anchor. For example, a direction of (0.6, 0.8, 0) gives 0.8 and an upward
                // climb.
                float dot = Vector3.Dot(direction, Vector3.up);

                worker.transform.position = dot > 0 ? downGameObject.transform.position : upGameObject.transform.position;

                ///
                /// Animator.crossfade doesnt support current state for some reason..
                /// Mess below
                /// 
                if (this.transform.localScale.x < 0)
                {
                    // A negative x scale selects the plain clip names and any other scale the Flip
                    // variants. A zero-length CrossFade switches the chosen layer at once.
                    if (dot > 0) // Up
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagUp", 0, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderUp", 0, currentLayer);
                        }
                    }
                    else // Down
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagDown", 0, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderDown", 0, currentLayer);
                        }
                    }
                }
                else
                {
                    if (dot > 0) // Up
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagUpFlip", 0, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderUpFlip", 0, currentLayer);
                        }
                    }
                    else // Down
                    {
                        if (haveBag)
                        {
                            worker.mover.animator.CrossFade("LadderBagDownFlip", 0, currentLayer);
                        }
                        else
                        {
                            worker.mover.animator.CrossFade("LadderDownFlip", 0, currentLayer);
                        }
                    }
                }
                /// Mess end

                while (!worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).IsTag("ladder"))
                {
                    // The coroutine waits until the animator is in a ladder-tagged state, so the
                    // normalizedTime read below belongs to the climb and not the previous state.
                    yield return new WaitForEndOfFrame();
                }

                bool needStop = true;

                while (needStop)
                {
                    // A normalizedTime of 1 means the climb clip has played through once.
                    if (worker.mover.animator.GetCurrentAnimatorStateInfo(currentLayer).normalizedTime >= 1)
                    {
                        needStop = false;
                        // The sprite is hidden for the frame in which the worker moves to the far
                        // anchor and Idle starts, then shown again.
                        worker.transform.position = dot > 0 ? upGameObject.transform.position : downGameObject.transform.position;
                        worker.GetComponent<SpriteRenderer>().enabled = false;

                        yield return new WaitForEndOfFrame();

                        worker.mover.TogglePause(false);
                        worker.mover.animator.CrossFade("Idle", 0, currentLayer);
                        worker.GetComponent<SpriteRenderer>().enabled = true;
                    }

                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                yield return new WaitForSeconds(.5f);
                worker.transform.position = point.transform.position;
                worker.mover.TogglePause(false);
            }

            // The shadow is restored on both the animated and the fallback path.
            if (worker.miscShadow != null)
            {
                worker.miscShadow.enabled = true;
            }

            worker.isOnLadder = false;
        }
    }
}

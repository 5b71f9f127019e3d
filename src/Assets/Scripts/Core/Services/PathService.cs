/*
 * Answers path queries for the rest of the game by relaying kernel events to the scene's PathData
 * component. When a scene reports Loaded, the service looks up PathData and publishes
 * EventPathLoaded; until then each request handler and helper method returns null or false.
 * Request events carry their inputs plus an empty result field, and the handler writes the answer
 * into that field on the same event object. Removing an object link changes the path data and is
 * followed by an EventPathChanged broadcast so listeners can query again.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using GartaLin.Classes.Path;
using uFrame.Kernel;

namespace GartaLin
{
    /// <summary>
    /// Request for a path between two endpoints of any type; the handler fills result, and leaves
    /// it null when no path data is loaded.
    /// </summary>
    public class PathRequestEvent
    {
        public System.Object from;
        public System.Object to;
        public Path result;
    }
    /// <summary>
    /// Like PathRequestEvent, but both endpoints must be GameObjects, and a slot number is passed
    /// on to SearchPathAdvanced.
    /// </summary>
    public class PathAdvancedRequestEvent
    {
        public GameObject from;
        public GameObject to;
        public Path result;
        public int slot;
    }
    public class PathRemoveObjectLinkCmd
    {
        public GameObject target;
    }

    /// <summary>
    /// Cobined check for path chnages
    /// </summary>
    public class EventPathChanged
    {
    }

    public class PathService : SystemService
    {
        /// <summary>
        /// Null until the first Loaded scene event; every query below checks it before use.
        /// </summary>
        private PathData pathData;

        public bool IsReady()
        {
            return this.pathData != null;
        }

        public override void Setup()
        {
            // Each loaded scene replaces the reference, so a scene without a PathData sets it back
            // to null.
            this.OnEvent<SceneLoaderEvent>().Where(evt => evt.State == SceneState.Loaded).Subscribe((evt) =>
            {
                this.pathData = FindObjectOfType<PathData>();
                this.Publish(new EventPathLoaded());
            });

            this.OnEvent<RequestAnnouncedPointsCmd>().Subscribe((e) =>
            {
                if (this.pathData != null)
                {
                    e.result = this.pathData.GetAnnouncedPoints(e.target);
                }
                else
                {
                    e.result = null;
                }
            });

            this.OnEvent<PathAdvancedRequestEvent>().Subscribe((e) =>
            {
                if (this.pathData != null)
                {
                    e.result = this.pathData.SearchPathAdvanced(e.from, e.to, e.slot);
                }
                else
                {
                    e.result = null;
                }
            });

            this.OnEvent<PathRequestEvent>().Subscribe((e) =>
            {
                if (this.pathData != null)
                {
                    // The GameObject search runs only when both ends are GameObjects; any other
                    // mix goes to the generic SearchPath with the raw objects.
                    if (e.from is GameObject && e.to is GameObject)
                    {
                        e.result = this.pathData.SearchPathGameObject((e.from as GameObject), (e.to as GameObject));
                    }
                    else
                    {
                        e.result = this.pathData.SearchPath(e.from, e.to);
                    }
                }
                else
                {
                    e.result = null;
                }
            });

            this.OnEvent<PathRequestValidAndUnblocked>().Subscribe((e) =>
            {
                if (this.pathData != null)
                {
                    e.result = this.pathData.CheckPathGameObject(e.from, e.to);
                }
                else
                {
                    e.result = false;
                }
            });

            this.OnEvent<PathRemoveObjectLinkCmd>().Subscribe((e) =>
            {
                this.pathData.RemoveObjectLink(e.target);
                
                // Published after the link is removed, so listeners see the changed data when they
                // react.
                this.Publish(new EventPathChanged());
            });
        }

        public GameObject GetRandomDogPoint(Vector3 from)
        {
            if (this.pathData == null)
            {
                return null;
            }

            return this.pathData.GetRandomDogPoint(from);
        }

        public bool PathIsValidAndUnblocked(GameObject from, GameObject to)
        {
            if (this.pathData == null)
            {
                return false;
            }

            return this.pathData.CheckPathGameObject(from, to);
        }

        public bool PathIsValidAndUnblockedInclusive(GameObject from, GameObject to)
        {
            if (this.pathData == null)
            {
                return false;
            }
            
            return this.pathData.CheckPathGameObjectInclusive(from, to);
        }

        public Path PathRequest(GameObject from, GameObject to)
        {
            if (this.pathData != null)
            {
                return this.pathData.SearchPathGameObject(from, to);
            }

            return null;
        }
    }
}

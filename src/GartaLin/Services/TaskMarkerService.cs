/*
 * Shows and hides pooled marker objects over task targets in response to published commands. Setup
 * registers both prefabs with the pool and subscribes to the show, show-error and hide commands
 * and to scene unload. Normal markers stay until a HideTaskMarkerCmd names their target. Error
 * markers are released from Update once they report IsNeedRelease. TaskService calls
 * SetMarkerIndex every frame to number markers by their queue position.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using uFrame.Kernel;
using UnityEngine;
using GartaLin.Services;
using uFrame.IOC;
using UniRx;

namespace GartaLin.Services
{
    public class ShowTaskMarkerErrorCmd
    {
        public ITaskTarget target;
    }
    public class ShowTaskMarkerCmd
    {
        public ITaskTarget target;
        /// <summary>
        /// Passed to the marker's SetNormal; the default is true.
        /// </summary>
        public bool isNormal  = true;
    }
    public class HideTaskMarkerCmd
    {
        public ITaskTarget target;
    }

    public class TaskMarkerService : SystemServiceMonoBehavior
    {
        [Inject]
        public PoolService poolService;

        public TaskMarkerEntity original;
        public TaskMarkerNoEntity originalError;

        private List<TaskMarkerEntity> taskMarkers = new List<TaskMarkerEntity>();
        private List<TaskMarkerNoEntity> taskMarkerErrors = new List<TaskMarkerNoEntity>();

        public override void Setup()
        {
            base.Setup();

            // Each prefab is registered with a count of 5, and ShowMarker and ShowErrorMarker
            // later fetch instances by the prefab's name.
            poolService.Register(original, 5);
            poolService.Register(originalError, 5);

            this.OnEvent<ShowTaskMarkerErrorCmd>().Subscribe(x =>
            {
                this.ShowErrorMarker(x.target);
            });

            this.OnEvent<ShowTaskMarkerCmd>().Subscribe(x =>
            {
                ShowMarker(x.target, x.isNormal);
            });

            this.OnEvent<HideTaskMarkerCmd>().Subscribe(x =>
            {
                HideMarker(x.target);
            });

            // On unload both lists are emptied, so later lookups and Update never reach markers
            // from the old scene. Nothing is released to the pool here.
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                taskMarkers.Clear();
                taskMarkerErrors.Clear();
            });
        }

        void ShowMarker(ITaskTarget target, bool isNormal = true)
        {
            // Nothing prevents a second marker for the same target; callers can check HaveMarker
            // first.
            var marker = poolService.Fetch(this.original.name) as TaskMarkerEntity;
            marker.transform.position = target.GetTaskMarkerPosition();
            marker.target = target;
            marker.SetNormal(isNormal);
            taskMarkers.Add(marker);
        }

        void ShowErrorMarker(ITaskTarget target)
        {
            var marker = poolService.Fetch(this.originalError.name) as TaskMarkerNoEntity;
            marker.transform.position = target.GetTaskMarkerPosition();
            marker.target = target;
            taskMarkerErrors.Add(marker);
        }
        public void Update()
        {
            if (taskMarkerErrors.Count >0)
            {
                // At most one error marker is released per frame. The break after RemoveAt stops
                // the loop from indexing the shifted list, and any other expired markers wait for
                // later frames.
                for (int i = 0; i < taskMarkerErrors.Count; i++)
                {
                    if (taskMarkerErrors[i].IsNeedRelease())
                    {
                        poolService.Release(taskMarkerErrors[i]);
                        taskMarkerErrors.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        void HideMarker(ITaskTarget target)
        {
            // Only the first marker whose target matches is released; a duplicate marker would
            // need another hide command.
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if (taskMarkers[i].target == target)
                {
                    poolService.Release(taskMarkers[i]);
                    taskMarkers.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Every marker for the task's target receives the index. With TaskService.GetTaskIndex, 0
        /// means the task is not queued.
        /// </summary>
        public void SetMarkerIndex(Task task, int idx)
        {
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if (taskMarkers[i].target == task.target)
                {
                    taskMarkers[i].SetIndex(idx);
                }
            }
        }

        public bool HaveMarker(ITaskTarget target)
        {
            for (int i = 0; i < taskMarkers.Count; i++)
            {
                if (taskMarkers[i].target == target)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

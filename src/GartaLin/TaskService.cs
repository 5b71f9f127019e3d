/*
 * Keeps the list of Task objects, decides whether a target may get tasks, hands pending tasks to
 * workers and cancels them. Other code publishes PushTaskCmd, CancelTaskCmd and RequestTaskCmd,
 * which reach TryPushTask, TryCancelTask and GetTaskForTarget, and results are written back into
 * the command objects. A pushed target gets one Task per required worker. The tasks start PENDING
 * when the path from the worker's home is clear, or ORDERED when it is blocked only by barriers
 * that already have tasks. Update promotes ordered tasks whose path has opened, assigns the
 * nearest free worker to pending tasks, and removes finished or cancelled ones.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using System;
using GartaLin;
using GartaLin.Interfaces;
using uFrame.IOC;
using UniRx;
using GartaLin.Utils;

namespace GartaLin
{
    public class RequestTaskWorkerFreeEvent
    {
        public bool isFree;
    }

    public class EventTaskCompleted
    {
        public ITaskTarget target;
    }

    public class EventTaskCreated
    {
        public ITaskTarget target;
    }

    public class EventTaskCancelled
    {
        public ITaskTarget target;
    }

    /// <summary>
    /// The handler fills result with the first task for taskTarget, or null if it has none.
    /// </summary>
    public class RequestTaskCmd
    {
        public ITaskTarget taskTarget;
        public Task result;
    }

    /// <summary>
    /// result is set to true only when TryPushTask succeeds; otherwise it keeps whatever value the
    /// sender gave it.
    /// </summary>
    public class PushTaskCmd
    {
        public ITaskTarget taskTarget;
        public bool result;
    }

    public class CancelTaskCmd
    {
        public ITaskTarget taskTarget;
    }

    public class TaskService : SystemServiceMonoBehavior
    {
        [Inject]
        public ResourceManager resourceManager;
        [Inject]
        public WorkerManager workerManager;
        [Inject]
        public LevelRuleController levelRuleController;
        [Inject]
        public PathService pathService;
        [Inject]
        public TaskMarkerService taskMarkerService;
        /// <summary>
        /// Found when a GameScene finishes loading. It is the fallback path source, and every path
        /// check returns a negative answer while it is null.
        /// </summary>
        MainBuilding mainBuilding;
        public List<Task> taskList = new List<Task>();
        /// <summary>
        /// Set on task completion or cancellation, so Update rescans ORDERED tasks only after such
        /// changes instead of every frame.
        /// </summary>
        private bool isNeedCheckOrders = false;
        public override void Setup()
        {
            this
                .OnEvent<PushTaskCmd>()
                .Subscribe(x =>
                {
                    if (TryPushTask(x.taskTarget))
                    {
                        x.result = true;
                    }
                });

            this
                .OnEvent<CancelTaskCmd>()
                .Subscribe(x => TryCancelTask(x.taskTarget));

            this
                .OnEvent<RequestTaskCmd>()
                .Subscribe(x =>
                {
                    x.result = GetTaskForTarget(x.taskTarget);
                });

            // A completed task may have removed a barrier, so ordered tasks must be rechecked on
            // the next Update.
            this.OnEvent<EventTaskCompleted>().Subscribe(x =>
            {
                isNeedCheckOrders = true;
            });
            this.OnEvent<SceneLoaderEvent>().Where(x => x.SceneRoot is GameScene && x.State == SceneState.Loaded).Subscribe(x =>
            {
               
                mainBuilding = MonoBehaviour.FindObjectOfType<MainBuilding>();
            });
        }

        /// <summary>
        /// Returns the 1-based position of task among the ORDERED and PENDING tasks in list order,
        /// or 0 if task is in any other state. Example: for the list [RUNNING a, PENDING b, ORDERED
        /// c], b gets 1, c gets 2 and a gets 0.
        /// </summary>
        public int GetTaskIndex(Task task)
        {
            int counter = 0;
            for (var i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].status == Task.eTaskStatus.ORDERED || taskList[i].status == Task.eTaskStatus.PENDING)
                {
                    if (taskList[i] == task)
                    {
                        return counter + 1;
                    }
                    counter++;
                }
            }

            return 0;
        }
        public void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                if (isNeedCheckOrders)
                {
                    isNeedCheckOrders = false;
                    // A clear path moves an ORDERED task to PENDING if the target agrees. An
                    // unavailable path cancels every task of that target and ends the scan; the
                    // cancellation sets the flag again, so the remaining tasks are checked on the
                    // next frame.
                    for (int i = 0; i < taskList.Count; i++)
                    {
                        var task = taskList[i];

                        if (task.status == Task.eTaskStatus.ORDERED)
                        {
                            var pathStatus = GetPathAvailableStatus(task.target);
                            if (pathStatus == eAvailableStatus.PENDING)
                            {
                                // If the target refuses, the task stays ORDERED, but the flag is
                                // already cleared, so it is rechecked only after the next
                                // completion or cancellation.
                                if (task.target.CanTransiteToPending())
                                {
                                    task.Pending();
                                }
                                continue;
                            }
                            if (pathStatus == eAvailableStatus.UNAVAILABLE)
                            {
                                TryCancelTask(task.target);
                                break;
                            }
                        }

                    }
                }
                // Runs every frame. It refreshes marker numbers, starts pending tasks and removes
                // at most one finished or cancelled task. The break avoids indexing the shifted
                // list, and later tasks in the list wait until the next frame.
                for (var i = 0; i < taskList.Count; i++)
                {
                    var task = taskList[i];


                    taskMarkerService.SetMarkerIndex(task, GetTaskIndex(task));


                    if (task.status == Task.eTaskStatus.PENDING)
                    {
                        WorkerEntity.eWorkerType workerType = task.target.GetWorkerType();
                        // A pending task that finds a free worker of its type is started by the
                        // worker nearest to the target's position.
                        if (workerManager.IsHaveFreeWorker(workerType))
                        {
                            WorkerEntity worker = workerManager.GetNearestFreeWorker(workerType, task.target.GetPosition());
                            worker.StartTask(task);
                        }
                    }

                    if (task.status == Task.eTaskStatus.FINISHED || task.status == Task.eTaskStatus.CANCELLED)
                    {
                        taskList.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks, in this order, that the target has no existing task, that resources are
        /// sufficient, that the path is usable, that enough workers exist, and finally the target's
        /// own OnTryPushTask. Each failed check before the last publishes a red hint, plays a
        /// sound, highlights what is missing and returns false. With simulate set to true, all
        /// checks and their hints still run, but no tasks, resource changes or creation events are
        /// produced.
        /// </summary>
        public bool TryPushTask(ITaskTarget taskTarget, bool simulate = false)
        {
            var isPending = true;

        // A target gets only one set of tasks. A second push is refused silently while any of its
        // tasks is still in the list, including finished ones that have not yet been removed.
        if (GetTaskForTarget(taskTarget) != null)
            return false;

            if (!CheckRequireResources(taskTarget))
            {
                // show need more resources hint
                Resource[] require = GetNotEnoughResources(taskTarget);
                var m = new ShowHintCmd();
                m.target = taskTarget.GetGameObject().GetComponent<IHintable>();
                m.overrideHeader = TR._("game.message.noresources");
                m.overrideRequire = require;
                m.workerType = taskTarget.GetWorkerType();
                m.showDescription = false;
                m.click = true;
                m.showProduce = false;
                m.showWillProduce = false;
                m.headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f, 1f);
                this.Publish(m);
                SoundManager.GetInstance().PlaySound("impossible_task", false, -1);

                // punch highlight resource providers
                HighlightResourceProviders(require);
                return false;
            }

            var pathStatus = GetPathAvailableStatus(taskTarget);

            // A blocked path is accepted only if the target allows ordered tasks. Otherwise the
            // no-route hint is shown, and the first blocker, if the path has one, is shaken and
            // pointed at.
            if (pathStatus == eAvailableStatus.UNAVAILABLE || (pathStatus == eAvailableStatus.ORDER && taskTarget.CanOrderTask() == false))
            {
                // show no route hint
                Classes.Path.Path path = GetPathToTarget(taskTarget);
                var m = new ShowHintCmd();
                m.target = taskTarget.GetGameObject().GetComponent<IHintable>();
                m.showRequire = false;
                m.overrideHeader = TR._("game.message.nopath");
                m.workerType = taskTarget.GetWorkerType();
                m.click = true;
                m.showDescription = false;
                m.showProduce = false;
                m.showWillProduce = false;
                m.headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f, 1f);
                this.Publish(m);
                SoundManager.GetInstance().PlaySound("impossible_task", false, -1);

                GameObject blocker = path != null ? path.GetBlockerObject() : null;
                if(blocker != null)
                {
                    iTween.PunchScale(blocker, iTween.Hash("amount", Vector3.one * 0.3f));
                    var mess = new ShowErrorPathCmd();
                    mess.path = path;
                    Publish(mess);
                    var arrowCmd = new ShowArrowCmd();
                    arrowCmd.target = blocker.GetComponent<IHintable>();
                    Publish(arrowCmd);
                }
                return false;
            }

            // Blocked but orderable: the tasks start ORDERED and wait in Update until the path
            // clears.
            if (pathStatus == eAvailableStatus.ORDER)
            {
                isPending = false;
            }

            if (!CheckRequireWorkers(taskTarget))
            {

                // The need-more-workers header is used when any worker of this type exists, and
                // always for raw workers. Otherwise the hint shows the requirement instead of a
                // header.
                if (workerManager.IsHaveWorkers(taskTarget.GetWorkerType()) || taskTarget.GetWorkerType() == WorkerEntity.eWorkerType.RAW_WORKER)
                {
                    var m = new ShowHintCmd();
                    m.target = taskTarget.GetGameObject().GetComponent<IHintable>();
                    m.overrideHeader = TR._("game.message.needmoreworkers");
                    m.workerType = taskTarget.GetWorkerType();
                    m.showRequire = false;
                    m.click = true;
                    m.showDescription = false;
                    m.showProduce = false;
                    m.showWillProduce = false;
                    m.headerColor = new Color(0.7372549f, 0.0431372560f, 0.0431372560f, 1f);
                    this.Publish(m);
                    SoundManager.GetInstance().PlaySound("impossible_task", false, -1);
                    HighlightWorkerProviders(taskTarget.GetWorkerType());
                }
                else
                {
                    var m = new ShowHintCmd();
                    m.target = taskTarget.GetGameObject().GetComponent<IHintable>();
                    m.workerType = taskTarget.GetWorkerType();
                    m.showRequire = true;
                    m.showDescription = false;
                    m.showProduce = false;
                    m.click = true;
                    m.showWillProduce = false;
                    m.headerColor = new Color(0.7372549f, 0.0431372560f, 0.043137256f, 1f);
                    this.Publish(m);
                    SoundManager.GetInstance().PlaySound("impossible_task", false, -1);
                    HighlightWorkerProviders(taskTarget.GetWorkerType());
                }
                // When no worker of this type exists, an arrow is also shown over each
                // WorkerEntity in the scene whose type matches.
                if (!workerManager.IsHaveWorkers(taskTarget.GetWorkerType()))
                {
                    var workerSlots = FindObjectsOfType<WorkerEntity>();
                    foreach (WorkerEntity workerSlot in workerSlots)
                    {
                        if (workerSlot.workerType == taskTarget.GetWorkerType())
                        {
                            var m = new ShowArrowCmd();
                            m.position = workerSlot.GetHintPosition();
                            this.Publish(m);
                        }
                    }
                }
                return false;
            }

            // The target gets the last word. It can refuse the push or force the ORDERED starting
            // state.
            var availableStatus = taskTarget.OnTryPushTask();
            if (availableStatus == eAvailableStatus.UNAVAILABLE)
            {
                return false;
            }

            if (availableStatus == eAvailableStatus.ORDER)
            {
                isPending = false;
            }

            if (!simulate)
            {
                Publish(new AchievementCounterEvent()
                {
                    ev = "TASK_CREATED",
                    count = 1
                });


                ShowFloatResources m = new ShowFloatResources();
                m.resources = taskTarget.GetRequire();
                m.position = taskTarget.GetPosition();
                m.color = new Color(1, 0.2509804f, 0.2509804f, 1f);
                m.prefix = "-";
                this.Publish(m);

                // Creates one Task per worker slot, starting with slot 0, whose constructor
                // immediately reports the starting status to the target. Each task stores the full
                // GetRequire array as its lockedResources.
                for (var i = 0; i < taskTarget.GetWorkerCount(); i++)
                {
                    SoundManager.GetInstance().PlaySound("assign", false, -1);
                    // add tasks
                    this.taskList.Add(new Task(taskTarget, i, taskTarget.GetRequire(), isPending));
                }
                // Resources are taken only after the tasks exist. TryCancelTask later returns each
                // cancelled task's lockedResources.
                PopResourcesCmd popcmd = new PopResourcesCmd();
                popcmd.resources = taskTarget.GetRequire();
                this.Publish(popcmd);
                EventTaskCreated etc = new EventTaskCreated();
                etc.target = taskTarget;
                this.Publish(etc);
            }

            return true;
        }

        public bool IsHaveOrderedTask(WorkerEntity.eWorkerType workerType)
        {
            for (var i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].status == Task.eTaskStatus.ORDERED && taskList[i].target.GetWorkerType() == workerType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cancels each task of taskTarget that is PENDING, ORDERED, PREPARING or WAITING_OTHERS,
        /// and leaves RUNNING, FINISHED and CANCELLED tasks as they are. Every cancelled task
        /// returns its lockedResources and publishes EventTaskCancelled. Tasks that were PREPARING
        /// or WAITING_OTHERS also have their workers told to cancel. Cancelled tasks remain in the
        /// list until Update removes them.
        /// </summary>
        public void TryCancelTask(ITaskTarget taskTarget)
        {
            Task[] tasks = GetTasksForTarget(taskTarget);
            foreach (Task task in tasks)
            {
                if (task.status == Task.eTaskStatus.PENDING || task.status == Task.eTaskStatus.ORDERED)
                {
                    PushResourcesCmd mess = new PushResourcesCmd();
                    mess.resources = task.lockedResources;
                    Publish(mess);
                    task.Cancelled();
                    EventTaskCancelled etc = new EventTaskCancelled();
                    etc.target = taskTarget;
                    this.Publish(etc);
                    isNeedCheckOrders = true;
                }
                else
                {
                    if (task.status == Task.eTaskStatus.PREPARING || task.status == Task.eTaskStatus.WAITING_OTHERS)
                    {
                        PushResourcesCmd mess = new PushResourcesCmd();
                        mess.resources = task.lockedResources;
                        Publish(mess);
                        task.Cancelled();
                        EventTaskCancelled etc = new EventTaskCancelled();
                        etc.target = taskTarget;
                        this.Publish(etc);
                        List<WorkerEntity> workers = workerManager.GetWorkersForTask(task);
                        foreach (WorkerEntity worker in workers)
                        {
                            worker.CancelTask();
                        }
                        isNeedCheckOrders = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first task for taskTarget in list order. This can be a finished or cancelled
        /// task that has not yet been removed.
        /// </summary>
        public Task GetTaskForTarget(ITaskTarget taskTarget)
        {
            for (var i = 0; i < taskList.Count; i++)
            {
                if (taskList[i].target == taskTarget)
                {
                    return taskList[i];
                }
            }
            return null;
        }

        public Task[] GetTasksForTarget(ITaskTarget taskTarget)
        {
            return taskList.Where(x => x.target == taskTarget).ToArray();
        }

        public bool CheckRequireResources(ITaskTarget target)
        {
            return resourceManager.HasResources(target.GetRequire());
        }

        public bool CheckRequireWorkers(ITaskTarget target)
        {
            return workerManager.IsHaveWorkers(target.GetWorkerType(), target.GetWorkerCount());
        }

        /// <summary>
        /// True only if enough workers exist and the worker returned by GetWorker has skin index 1.
        /// </summary>
        public bool CheckRequireSword(ITaskTarget target)
        {
            return workerManager.IsHaveWorkers(target.GetWorkerType(), target.GetWorkerCount()) && workerManager.GetWorker(target.GetWorkerType()).GetSkinIndex() == 1;
        }

        public bool CheckAvalibleWorkers(ITaskTarget target)
        {
            return workerManager.IsHaveFreeWorker(target.GetWorkerType());
        }

        /// <summary>
        /// The path source is the home of a worker of the target's type when there is one,
        /// otherwise the main building. Callers test mainBuilding for null before calling, because
        /// the fallback reads it directly.
        /// </summary>
        public GameObject GetSourceHomeForTarget(ITaskTarget target)
        {
           

            WorkerEntity worker = workerManager.GetWorker(target.GetWorkerType());
            if (worker != null && worker.home != null)
            {
                return worker.home.gameObject;
            }

            return mainBuilding.gameObject;
        }

        /// <summary>
        /// Classifies a given path. A missing or invalid path is UNAVAILABLE and a clear one is
        /// PENDING. A blocked path is ORDER only when it has fewer than 3 blockers and each blocker
        /// is a task target with a task that is not cancelled. Example: two blockers, one with a
        /// PENDING task and one with no task, give UNAVAILABLE.
        /// </summary>
        public eAvailableStatus GetPathAvailableStatus(Classes.Path.Path path)
        {
            if (path == null || !path.IsValid())
                return eAvailableStatus.UNAVAILABLE;
            if (!path.IsBlocked())
                return eAvailableStatus.PENDING;

            var barriers = path.GetAllBlockerObjects();

            var canOrder = barriers.Count < 3;
            if (canOrder)
            {
                foreach (GameObject barrier in barriers)
                {
                    ITaskTarget barrierTarget = barrier.GetComponent<ITaskTarget>();
                    if (barrierTarget != null)
                    {
                        Task task = GetTaskForTarget(barrierTarget);
                        if (task == null || task.status == Task.eTaskStatus.CANCELLED)
                        {
                            canOrder = false;
                            break;
                        }
                    }
                    else
                    {
                        canOrder = false;
                        break;
                    }
                }
            }

            return (canOrder) ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>
        /// Same rule, except the path comes from publishing a PathRequestEvent, and a blocker that
        /// is the destination object itself needs no task.
        /// </summary>
        public eAvailableStatus GetPathAvailableStatus(GameObject from, GameObject to)
        {
            PathRequestEvent pathRequestEvent = new PathRequestEvent() { from = from, to = to };
            Publish(pathRequestEvent);
            if (pathRequestEvent.result == null || !pathRequestEvent.result.IsValid())
                return eAvailableStatus.UNAVAILABLE;
            if (!pathRequestEvent.result.IsBlocked())
                return eAvailableStatus.PENDING;

            var barriers = pathRequestEvent.result.GetAllBlockerObjects();

            var canOrder = barriers.Count < 3;
            if (canOrder)
            {
                foreach (GameObject barrier in barriers)
                {
                    ITaskTarget barrierTarget = barrier.GetComponent<ITaskTarget>();
                    if (barrierTarget != null)
                    {
                        Task task = GetTaskForTarget(barrierTarget);
                        if (barrierTarget.GetGameObject() != to)
                        {
                            if (task == null || task.status == Task.eTaskStatus.CANCELLED)
                            {
                                canOrder = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canOrder = false;
                        break;
                    }
                }
            }

            return (canOrder) ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        public eAvailableStatus GetPathAvailableStatus(ITaskTarget target)
        {
            // Without a main building nothing is reachable; the main building itself is always
            // PENDING.
            if (mainBuilding == null)
                return eAvailableStatus.UNAVAILABLE;

            if (mainBuilding.gameObject == target.GetGameObject())
                return eAvailableStatus.PENDING;

            var path = pathService.PathRequest(GetSourceHomeForTarget(target), target.GetGameObject());
            if (path == null || !path.IsValid())
                return eAvailableStatus.UNAVAILABLE;
            if (!path.IsBlocked())
                return eAvailableStatus.PENDING;

            var barriers = path.GetAllBlockerObjects();

            // Up to two blockers can be ordered through. Three or more make the path UNAVAILABLE
            // whatever tasks they have.
            var canOrder = barriers.Count < 3;
            if (canOrder)
            {
                foreach (var barrier in barriers)
                {
                    var barrierTarget = barrier.GetComponent<ITaskTarget>();


                    if (barrierTarget != null)
                    {
                        var task = GetTaskForTarget(barrierTarget);
                        // The target may block its own path without having a task, since that task
                        // is the one being requested.
                        if (barrierTarget != target)
                        {
                            if (task == null || task.status == Task.eTaskStatus.CANCELLED)
                            {
                                canOrder = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        canOrder = false;
                        break;
                    }
                }
            }

            return (canOrder) ? eAvailableStatus.ORDER : eAvailableStatus.UNAVAILABLE;
        }

        /// <summary>
        /// Returns only a bool from pathService, so the ORDER case is not distinguished here. An
        /// error is logged when no main building has been found.
        /// </summary>
        public bool CheckPathForTarget(ITaskTarget target)
        {
            if (mainBuilding == null)
            {
                Debug.LogError("[taskservice] MainBuilding not found");
                return false;
            }

            if (mainBuilding.gameObject == target.GetGameObject())
                return true;

            return pathService.PathIsValidAndUnblocked(GetSourceHomeForTarget(target), target.GetGameObject());
        }

        /// <summary>
        /// Returns the blocker reported by the path result, or null when there is no main building
        /// or no path.
        /// </summary>
        public GameObject GetPathBarrier(ITaskTarget target)
        {
            if (mainBuilding == null)
            {
                return null;
            }
            PathRequestEvent pathRequestEvent = new PathRequestEvent() { from = GetSourceHomeForTarget(target), to = target.GetGameObject() };
            Publish(pathRequestEvent);
            return pathRequestEvent.result != null ? pathRequestEvent.result.GetBlockerObject() : null;
        }

        public Classes.Path.Path GetPathToTarget(ITaskTarget target)
        {
            if (mainBuilding == null)
            {
                return null;
            }
            PathRequestEvent pathRequestEvent = new PathRequestEvent() { from = GetSourceHomeForTarget(target), to = target.GetGameObject() };
            Publish(pathRequestEvent);
            return pathRequestEvent.result;
        }

        /// <summary>
        /// True when every task of target is WAITING_OTHERS. It is also true when target has no
        /// tasks at all.
        /// </summary>
        public bool IsAllWaiting(ITaskTarget target)
        {
            for (int i = 0; i < this.taskList.Count; ++i)
            {
                if (taskList[i].target == target)
                {
                    if (taskList[i].status != Task.eTaskStatus.WAITING_OTHERS)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same as IsAllWaiting but also accepts RUNNING, and likewise true for a target with no
        /// tasks.
        /// </summary>
        public bool IsAllWaitingOrRunning(ITaskTarget target)
        {
            for (int i = 0; i < this.taskList.Count; ++i)
            {
                if (taskList[i].target == target)
                {
                    if (taskList[i].status != Task.eTaskStatus.WAITING_OTHERS && taskList[i].status != Task.eTaskStatus.RUNNING)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each resource map entity whose CanProduce accepts these resources gets a highlight
        /// message. Those that are themselves available for a task also get PunchUp.
        /// </summary>
        public void HighlightResourceProviders(Resource[] resources)
        {
            ResourceMapEntity[] resourceMapEntities = FindObjectsOfType<ResourceMapEntity>();
            for (int j = 0; j < resourceMapEntities.Length; j++)
            {
                if (resourceMapEntities[j].CanProduce(resources))
                {
                    resourceMapEntities[j].SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                    if (IsAvailable(resourceMapEntities[j]))
                    {
                        resourceMapEntities[j].PunchUp();
                    }
                }
            }
        }

        /// <summary>
        /// True if target's own object is the one found under the centre of any of its 2D
        /// colliders, then under its position, then under its marker position. The first match
        /// wins.
        /// </summary>
        public bool IsClickable(ITaskTarget target)
        {
            GameObject obj = target.GetGameObject();
            Collider2D[] colliders = obj.GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < colliders.Length; i++)
            {
                if (uFrameKernel.Container.Resolve<InputService>().GetObjectUnder(colliders[i].bounds.center) == obj)
                {
                    return true;
                }
            }
            if (uFrameKernel.Container.Resolve<InputService>().GetObjectUnder(target.GetPosition()) == obj)
            {
                return true;
            }
            if (uFrameKernel.Container.Resolve<InputService>().GetObjectUnder(target.GetTaskMarkerPosition()) == obj)
            {
                return true;
            }
            return false;
        }

        // use to proposed task available status
        public virtual eAvailableStatus GetAvailableStatus(ITaskTarget target)
        {
            // Fails early if the target already has a task, is not workable, or lacks resources or
            // workers. Otherwise the path status is returned, with ORDER turned into UNAVAILABLE
            // for targets that cannot order. No hints or state changes happen, unlike TryPushTask.
            bool isAvailable = GetTaskForTarget(target) == null && target.IsWorkAvailable() && CheckRequireResources(target) && CheckRequireWorkers(target);

            if (!(isAvailable))
                return eAvailableStatus.UNAVAILABLE;

            var pathStatus = GetPathAvailableStatus(target);

            if ((pathStatus == eAvailableStatus.ORDER && target.CanOrderTask() == false))
            {
                return eAvailableStatus.UNAVAILABLE;
            }
            else
            {
                return pathStatus;
            }
        }

        public virtual bool IsAvailable(ITaskTarget target)
        {
            // Stricter than GetAvailableStatus because CheckPathForTarget must pass, so a target
            // reachable only by ordering is not available here.
            return GetTaskForTarget(target) == null && target.IsWorkAvailable() && CheckRequireResources(target) && CheckRequireWorkers(target) && CheckPathForTarget(target);
        }
        public virtual bool IsAvailableForBot(ITaskTarget target)
        {
            // The same conditions as IsAvailable plus the target's bot-specific check.
            return GetTaskForTarget(target) == null && target.IsWorkAvailable() && target.IsWorkAvailableForBot() && CheckRequireResources(target) && CheckRequireWorkers(target) && CheckPathForTarget(target);
        }

        public void HighlightWorkerProviders(WorkerEntity.eWorkerType workerType)
        {
            // Sends a highlight message to every living building that CanProvideWorker reports for
            // workerType.
            LivingBuilding[] livingBuildings = FindObjectsOfType<LivingBuilding>();
            for (int j = 0; j < livingBuildings.Length; j++)
            {
                if (livingBuildings[j].CanProvideWorker(workerType))
                {
                    livingBuildings[j].SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public void HighlightSword()
        {
            // The bool cast is Unity's test that the object named sword was found and has not been
            // destroyed.
            var obj = GameObject.Find("sword");
            if ((bool)obj)
            {
                obj.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
            }
        }

        private Resource[] GetNotEnoughResources(ITaskTarget target)
        {
            return resourceManager.GetNotEnoughResources(target.GetRequire());
        }
    }







}

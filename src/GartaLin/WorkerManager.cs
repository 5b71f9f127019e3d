/*
 * Keeps the list of workers, which the RegisterWorkerCmd and UnRegisterWorkerCmd events fill and
 * empty. It answers queries about the workers by type, task, task target, distance and free state.
 * Every query goes through GetAllWorkers, which first drops entries that compare equal to null.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin.Classes;
using GartaLin.Services;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class RegisterWorkerCmd
    {
        public WorkerEntity worker;
    }

    public class UnRegisterWorkerCmd
    {
        public WorkerEntity worker;
    }
}

namespace GartaLin
{
    /// <summary>
    /// Рабочие уровня: дома регистрируют их командами RegisterWorkerCmd/UnRegisterWorkerCmd.
    /// </summary>
    public class WorkerManager : SystemServiceMonoBehavior
    {
        private List<WorkerEntity> workers = new List<WorkerEntity>();

        public override void Setup()
        {
            base.Setup();
            // A worker already in the list is ignored, so a repeated register command adds no
            // duplicate. That is also why the single Remove on unregister is enough to take the
            // worker out.
            this.OnEvent<RegisterWorkerCmd>().Subscribe(x =>
            {
                if (!workers.Contains(x.worker))
                {
                    workers.Add(x.worker);
                }
            });
            this.OnEvent<UnRegisterWorkerCmd>().Subscribe(x => workers.Remove(x.worker));
        }

        public List<WorkerEntity> GetAllWorkers()
        {
            // Prunes in place and returns the manager's own list rather than a copy, so a caller
            // that changes it changes the registry.
            workers.RemoveAll(x => x == null);
            return workers;
        }

        public List<WorkerEntity> GetWorkersForTask(Task task)
        {
            return GetAllWorkers().Where(x => x.GetCurrentTask() == task).ToList();
        }

        public WorkerEntity[] GetWorkersForTaskTarget(ITaskTarget target)
        {
            // The null check on GetCurrentTask stops workers without a task from matching. A
            // worker is compared with the target by reference through ==.
            return GetAllWorkers().Where(x => x.GetCurrentTask() != null && x.GetCurrentTask().target == target).ToArray();
        }

        public WorkerEntity GetWorker(WorkerEntity.eWorkerType type)
        {
            return GetAllWorkers().FirstOrDefault(x => x.workerType == type);
        }

        public WorkerEntity GetNearestFreeWorker(WorkerEntity.eWorkerType type, Vector3 position)
        {
            // Positions become Vector2, so z is ignored. For example, from (0,0,0), a free worker
            // at (1,0,5) is at distance 1 and beats one at (3,0,0) at distance 3. If no worker is
            // free, the result is null.
            return GetAllWorkers().Where(x => x.workerType == type && x.IsFree())
                .OrderBy(x => Vector2.Distance(x.transform.position, position)).FirstOrDefault();
        }

        public int GetFreeWorkerCount(WorkerEntity.eWorkerType type)
        {
            return GetAllWorkers().Count(x => x.workerType == type && x.IsFree());
        }

        public bool IsHaveFreeWorker(WorkerEntity.eWorkerType type)
        {
            return GetFreeWorkerCount(type) > 0;
        }

        public bool IsHaveWorker(WorkerEntity.eWorkerType type)
        {
            return IsHaveWorkers(type);
        }

        /// <summary>
        /// Counts every worker of the type, free or busy. count defaults to 1, so IsHaveWorker asks
        /// whether there is at least one.
        /// </summary>
        public bool IsHaveWorkers(WorkerEntity.eWorkerType type, int count = 1)
        {
            return GetAllWorkers().Count(x => x.workerType == type) >= count;
        }
    }
}

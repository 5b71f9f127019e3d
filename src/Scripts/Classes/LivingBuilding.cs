/*
 * Spawns and tracks worker entities of its prefab's worker type, one per building level, and shows
 * their occupancy on the UIClipSlot components found among its children. Workers it creates or
 * receives go into allworkers, and workers currently inside go into workers through EnterWorker
 * and ExitWorker. While a BONUS_WORKER spell runs, one extra worker exists and one extra slot is
 * shown. When the spell stops, the newest worker is removed once it is free and carries nothing.
 * RebuildIcons reads slots, so Awake must run before any method that calls it.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Services;
using System.Linq;
using UniRx;

namespace GartaLin.Classes
{
    public class LivingBuilding : BaseBuilding
    {
        /// <summary>
        /// Largest number of workers seen inside at once, so slots stay visible above level until
        /// RemoveWorker clamps this back down to level.
        /// </summary>
        private int maxSlotValue = 0;
        private System.Collections.Generic.List<WorkerEntity> workers = new System.Collections.Generic.List<WorkerEntity>();

        public GameObject workerPrefab;
        private Components.UIClipSlot[] slots;
        private bool isAdditionalWorkerActive;
        private System.Collections.Generic.List<WorkerEntity> allworkers = new System.Collections.Generic.List<WorkerEntity>();
        public int skinIdx;

        public override void Awake()
        {
            base.Awake();
            slots = GetComponentsInChildren<Components.UIClipSlot>();
            RebuildIcons();
        }

        public override void OnLevelInitialize()
        {
            base.OnLevelInitialize();

            // Counts existing workers of the same type that have no home or already belong here,
            // so only the shortfall is created; e.g., level 3 with 1 such worker found creates 2.
            int workerCount = FindObjectsOfType<WorkerEntity>().Where(x => x.workerType == workerPrefab.GetComponent<WorkerEntity>().workerType && (x.home == null
                || x.home == this)).Count();

            for (var i = 0; i < level - workerCount; i++)
            {
                CreateWorker(i);
            }

            // Falls back to WORKER when the prefab is missing or has no WorkerEntity, and the
            // spell handlers below compare against this value.
            var workerType = WorkerEntity.eWorkerType.WORKER;
            if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>() != null)
            {
                workerType = this.workerPrefab.GetComponent<WorkerEntity>().workerType;
            }

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x => 
            {
                // Only buildings that house plain WORKER types react to the bonus spell.
                if (x.spellType == eSpellType.BONUS_WORKER && workerType == WorkerEntity.eWorkerType.WORKER)
                {
                    CreateWorker(allworkers.Count);
                    isAdditionalWorkerActive = true;
                }
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x => 
            {
                if (x.spellType == eSpellType.BONUS_WORKER && workerType == WorkerEntity.eWorkerType.WORKER)
                {
                    // Takes the most recently added entry of allworkers, which is the bonus worker
                    // only if nothing was added after it.
                    StartCoroutine(RemoveWorker(allworkers[allworkers.Count - 1]));
                    isAdditionalWorkerActive = false;
                }
            });
        }
        
        /// <summary>
        /// Checks the worker once per frame until it is free and carries nothing, then drops it
        /// from workers, unregisters and disables it. After that it clamps maxSlotValue to level so
        /// the extra slot disappears.
        /// </summary>
        IEnumerator RemoveWorker(WorkerEntity entity)
        {
            var workerNotRemoved = true;
            while (workerNotRemoved)
            {
                if (entity.IsFree() == true && entity.IsCarryingAnything() == false)
                {
                    if (workers.Contains(entity))
                    {
                        workers.Remove(entity);
                    }

                    this.DestroyWorker(entity);
                    workerNotRemoved = false;
                    RebuildIcons();
                }

                yield return new WaitForEndOfFrame();
            }

            if (maxSlotValue > level)
            {
                maxSlotValue = level;
            }

            RebuildIcons();
        }

        /// <summary>
        /// Spawns at entry point 0 under the scene object named "root" and assigns this building as
        /// home with slot 0. It then announces the worker with RegisterWorkerCmd, loads its config,
        /// applies skinIdx and records it in allworkers.
        /// </summary>
        void CreateWorker(int i)
        {
            var worker = Instantiate(workerPrefab, GetEntryPoint(0), Quaternion.identity);
            worker.transform.parent = GameObject.Find("root").transform;
            worker.GetComponent<WorkerEntity>().home = this;
            worker.GetComponent<WorkerEntity>().homeSlot = 0;

            var cmd = new RegisterWorkerCmd();
            cmd.worker = worker.GetComponent<WorkerEntity>();
            this.Publish(cmd);
            if (worker.GetComponent<WorkerEntity>().isNeedHideHome)
            {
                worker.GetComponent<WorkerEntity>().EnterHome();
            }

            worker.GetComponent<WorkerEntity>().LoadConfig();
            worker.GetComponent<WorkerEntity>().SetSkinIndex(skinIdx);
            allworkers.Add(worker.GetComponent<WorkerEntity>());

        }

        /// <summary>
        /// Publishes UnRegisterWorkerCmd and drops the worker from allworkers; the game object is
        /// only deactivated, not destroyed.
        /// </summary>
        public void DestroyWorker(WorkerEntity worker)
        {
            var cmd = new UnRegisterWorkerCmd();
            cmd.worker = worker;
            this.Publish(cmd);
            RebuildIcons();

            this.allworkers.Remove(worker);

            worker.gameObject.SetActive(false);
        }

        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();
            // base.OnLevelIncrease has already raised level, so each level gained adds one worker.
            CreateWorker(level - 1);
        }

        public void EnterWorker(WorkerEntity worker)
        {
            this.workers.Add(worker);
            if (allworkers.IndexOf(worker) < 0)
            {
                allworkers.Add(worker);
            }

            // Keeps maxSlotValue at the larger of its old value and the current number of workers
            // inside.
            this.maxSlotValue = this.maxSlotValue >= this.workers.Count ? this.maxSlotValue : this.workers.Count;
            RebuildIcons();
        }

        public bool ExitWorker(WorkerEntity worker)
        {
            var result = this.workers.Remove(worker);
            RebuildIcons();
            return result;
        }

        /// <summary>
        /// Shows the first max(maxSlotValue, level, or level + 1 while the bonus is active) slots
        /// and enables the first workers.Count of them. E.g., level 2, bonus active, maxSlotValue 1
        /// and 1 worker inside: slots 0–2 are visible and only slot 0 is enabled.
        /// </summary>
        public void RebuildIcons()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                int lvl = level;
                if (isAdditionalWorkerActive)
                {
                    lvl = level + 1;
                }

                if (i < Mathf.Max(maxSlotValue, lvl))
                {
                    slots[i].ToggleVisible(true);
                    slots[i].ToggleEnabled(i < workers.Count);
                }
                else
                {
                    slots[i].ToggleVisible(false);
                }
            }
        }

        public bool CanProvideWorker(WorkerEntity.eWorkerType workerType)
        {
            // True only when a prefab is set and its worker type equals the requested one.
            if (workerPrefab != null && workerPrefab.GetComponent<WorkerEntity>().workerType == workerType)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetSkin(int i)
        {
            // Changes the skin of every worker tracked in allworkers; skinIdx is not changed here.
            foreach (var w in this.allworkers)
            {
                w.SetSkinIndex(i);
            }
        }
    }
}

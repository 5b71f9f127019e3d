/*
 * Drives an editor-only auto-player that, while enabled, speeds up game time and in a coroutine
 * taps map entities on the player's behalf. Update lets only one ProcessAILogic pass run at a
 * time, gated by isCanProcess. Each pass first reacts to modal panels and pumps the task service.
 * It then taps targets from GetAvailableTargets for each worker type until that type has no free
 * workers, and finally tries a spell. GetAvailableTargets caches the scene's entities, scores
 * them, may push path-blocking ones to the front, and drops resources that are already plentiful.
 * Seeing the win panel sets a flag that makes Update switch the bot off.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using uFrame.IOC;
using uFrame.Kernel;
using System.Collections.Generic;
using GartaLin;
using GartaLin.Utils;
using GartaLin.Components;
using GartaLin.Classes;

namespace GartaLin.Services
{
    [WBClassAlias("bs")]
    public class BotService : SystemServiceMonoBehavior
    {
        [Inject]
        public InputService inputService;

        [Inject]
        public WorkerManager workerManager;

        [Inject]
        public TaskService taskService;

        [Inject]
        public ResourceManager resourceManager;

        [Inject]
        public SpellService spellService;

        #region Variables
        /// <summary>
        /// Cleared for the length of one ProcessAILogic pass and set again at its end; Update
        /// starts no new pass while it is false.
        /// </summary>
        private bool isCanProcess = true;

        /// <summary>
        /// Time scale applied while the bot is enabled; with the bot off the scale goes back to 1.
        /// </summary>
        public float timeScale = 5f;

        /// <summary>
        /// Each time this timer's Tick reports true, allCache is dropped so the next
        /// GetAvailableTargets call rescans the scene.
        /// </summary>
        private Timer tickSummaryCache = new Timer(5f, -1);

        private bool isEnabled;
        /// <summary>
        /// Set when the win panel is the current input frame; nothing in this class clears it, so
        /// from then on Update switches the bot off on the frame after any enable.
        /// </summary>
        private bool isAutoDisable;

        /// <summary>
        /// Filled on first use and not cleared anywhere in this class; _producingBuildingPaths
        /// holds one path per entry, in the same order.
        /// </summary>
        private ProducingBuilding[] _producingBuildingCache;
        private Classes.Path.Path[] _producingBuildingPaths;

        /// <summary>
        /// Reused between passes to hold the ranked targets so the coroutine can index them across
        /// yields.
        /// </summary>
        private List<ITaskTarget> cacheList = new List<ITaskTarget>();

        private ResourceMapEntity[] allCache;
        #endregion

        public override void Setup()
        {
            base.Setup();
        }

        /// <summary>
        /// Applies the matching time scale at once: true gives timeScale (5 by default), false
        /// gives 1.
        /// </summary>
        public void Toggle(bool flag)
        {
            this.isEnabled = flag;

            Time.timeScale = (isEnabled == false) ? 1f : this.timeScale;
        }

        public void Update()
        {
            // The bot only runs inside the editor and after the uFrame kernel has loaded; in a
            // player build Update does nothing.
            if (Application.isEditor != true || uFrameKernel.IsKernelLoaded != true) return;

            if (tickSummaryCache.Tick() == true)
            {
                allCache = null;
            }

            // A win seen by the previous pass turns the bot off here and restores normal speed
            // before another pass can start.
            if (isAutoDisable == true && isEnabled == true)
            {
                isEnabled = !isEnabled;
                Time.timeScale = (isEnabled == false) ? 1f : this.timeScale;
            }

            if (isEnabled == true)
            {
                // Reapplied every frame so a scale set elsewhere, such as by the setspeed command,
                // is overridden while the bot is on.
                Time.timeScale = this.timeScale;
            }

            if (isCanProcess == false)
            {
                return;
            }

            if (isEnabled == true)
            {
                // StartCoroutine runs the coroutine up to its first yield immediately, so
                // isCanProcess is already false before this Update returns.
                StartCoroutine(ProcessAILogic());
            }
        }

        public IEnumerator ProcessAILogic()
        {
            this.isCanProcess = false;

            var currentInputLayer = inputService.GetCurrentFrame();

            if (currentInputLayer != null)
            {
                if (currentInputLayer == "ui-win-panel")
                {
                    this.isAutoDisable = true;
                }
                else if (currentInputLayer == "ui-briefing")
                {
                    FindObjectOfType<UIBriefingPanel>().Close();
                }
            }

            yield return null;

            // Advances queued task processing ten steps in one frame before new targets are
            // picked.
            for (int i = 0; i < 10; i++)
            {
                taskService.Update();
            }

            yield return null;

            var workerTypes = (WorkerEntity.eWorkerType[])Enum.GetValues(typeof(WorkerEntity.eWorkerType));

            this.cacheList.Clear();
            // The target list is built once per pass and shared by all worker types.
            this.cacheList.AddRange(GetAvailableTargets());

            foreach (var workerType in workerTypes)
            {
                // Worker types with no free workers are skipped; within a type, tapping stops as
                // soon as its free count drops to zero.
                if (workerManager.GetFreeWorkerCount(workerType) == 0) continue;

                for (int i = 0; i < this.cacheList.Count; i++)
                {
                    if (workerManager.GetFreeWorkerCount(workerType) == 0) break;

                    // GetAvailableTargets converts with as, so entities that are not ITaskTarget
                    // arrive as null and are skipped here.
                    if (cacheList[i] == null) continue;

                    // Simulates a player tap by sending OnInputDown to the target's GameObject;
                    // objects without that handler ignore it.
                    cacheList[i].GetGameObject().SendMessage("OnInputDown", SendMessageOptions.DontRequireReceiver);

                    for (int j = 0; j < 10; j++)
                    {
                        taskService.Update();
                    }

                    // One tap per frame, so a pass spreads its taps over many frames.
                    yield return null;
                }
            }

            yield return null;

            spellService.TryUseAnySpell();

            yield return null;

            isCanProcess = true;
        }

        /// <summary>
        /// Ranks and filters clickable entities: score descending, then path blockers first when no
        /// high-priority target exists, then over-supplied resources and traders are removed.
        /// </summary>
        IEnumerable<ITaskTarget> GetAvailableTargets()
        {
            if (this.allCache == null)
            {
                this.allCache = FindObjectsOfType<ResourceMapEntity>();
            }

            var objects = this.allCache;

            // Set as a side effect inside the sort key below; ToList forces every key to be
            // computed before this flag is read.
            var haveHighPriorityObjects = false;

            IEnumerable<ResourceMapEntity> result =
                objects.Where(x => x != null && taskService.IsAvailableForBot(x) && taskService.IsClickable(x))
                       .OrderByDescending(
                            x =>
                            {
                                // Example: a BaseBuilding that is a ProducingBuilding with a
                                // non-empty guid scores 9 + 10 = 19; a ResourceRestoreable that is
                                // not a BaseBuilding scores 10 when its first resource is at 0.1
                                // and -5 at 0.5.
                                var weight = 0f;

                                if (string.IsNullOrEmpty(x.guid) == false)
                                {
                                    weight += 9f;
                                    haveHighPriorityObjects = true;
                                }

                                if (x is MainBuilding)
                                {
                                    weight += 9f;
                                    haveHighPriorityObjects = true;
                                }

                                if (x is BaseBuilding)
                                {
                                    if (x is ProducingBuilding)
                                    {
                                        weight += 10f;
                                        haveHighPriorityObjects = true;
                                    }
                                    else
                                    {
                                        weight += 2f;
                                    }
                                }

                                if (x is ResourceRestoreable)
                                {
                                    var produce = x.GetProduce();

                                    if (produce != null && produce.Length > 0)
                                    {
                                        var resourceAmount = resourceManager.GetResourceAmount(produce[0].Type);
                                        // have less 20% of this resource
                                        if (resourceAmount < 0.2f)
                                        {
                                            weight += 10f;
                                        }
                                        else
                                        {
                                            weight -= 5f;
                                        }
                                    }
                                }

                                return weight;
                            }
                        ).ToList();

            if (this._producingBuildingCache == null)
            {
                _producingBuildingCache = FindObjectsOfType<ProducingBuilding>();

                // One path per producing building, which the blocker ranking below tests against.
                _producingBuildingPaths = _producingBuildingCache.Select(x => taskService.GetPathToTarget(x)).ToArray();

                _producingBuildingCache.OrderBy(x => taskService.GetPathToTarget(x).GetBarriersCount());
            }

            if (haveHighPriorityObjects == false)
            {
                // OrderBy is stable, so the weight order is kept within each group; targets lying
                // as barriers on any producing building's path get key 0 and move to the front.
                result = result.OrderBy(
                        x =>
                        {
                            if (_producingBuildingPaths != null)
                            {
                                for (int i = 0; i < _producingBuildingPaths.Length; i++)
                                {
                                    if (_producingBuildingPaths[i].HasBarrier(x.GetGameObject()) == true)
                                    {
                                        return 0;
                                    }
                                }
                            }

                            return 1;
                        }
                    );
            }

            // Filtering after ordering keeps the order; only the first produced resource is
            // checked, and a trader is dropped once that resource exceeds 0.5.
            result = result.Where(x =>
            {
                if (x is ResourceRestoreable)
                {
                    var produce = x.GetProduce();

                    if (produce != null && produce.Length > 0 && resourceManager.IsMaxResource(produce[0].Type))
                    {
                        return false;
                    }
                }

                if (x is TraderEntity)
                {
                    var produce = x.GetProduce();

                    if (produce != null && produce.Length > 0 && resourceManager.GetResourceAmount(produce[0].Type) > 0.5f)
                    {
                        return false;
                    }
                }

                return true;
            });

            return result.Select(x => x as ITaskTarget);
        }

        /// <summary>
        /// Shows a label in a 300 by 100 area at the top-left while the bot is enabled.
        /// </summary>
        public void OnGUI()
        {
            if (isEnabled == true)
            {
                GUILayout.BeginArea(new Rect(0, 0, 300, 100));
                GUILayout.Label("AI enabled");
                GUILayout.EndArea();
            }
        }
    }




}

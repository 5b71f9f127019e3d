/*
 * Drives a worker character by turning assigned tasks, scares, level wins and cancellations into
 * sequences of character tasks pushed onto the inherited brain. It also tracks whether the worker
 * is free or busy and what it carries, and derives its movement and animation speed from spells,
 * equipment, slowdown and win mode. Setup runs first in Awake and then in KernelLoaded, which
 * resolves the services and subscribes to game events. A worker with no home is sent to the main
 * building and registered there. Each OnUpdate plays idle animations, cancels tasks whose resource
 * target has run out, and refreshes animator parameters and spell effects.
 */
using System;
using System.Collections;
using System.Linq;
using GartaLin.Classes.CharacterActions;
using GartaLin.Components;
using GartaLin.Services;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GartaLin.Classes
{
    public class WorkerEntity : CharacterEntity
    {
        /// <summary>
        /// When false, the level-win sequence leaves the worker dancing in place instead of walking
        /// to the exit marker.
        /// </summary>
        public bool isNeedMoveToExit = true;

        public enum eWorkerStatus
        {
            FREE,
            BUSY
        }

        public enum eWorkerType
        {
            WORKER = 0,
            MAINHERO = 1,
            CUSTOM1 = 2,
            CUSTOM2 = 3,
            CUSTOM3 = 4,
            CUSTOM4 = 5,
            CUSTOM5 = 6,
            CUSTOM6 = 7,
            CUSTOM7 = 8,
            CUSTOM8 = 9,
            CUSTOM9 = 10,
            AURIKA = 11,
            RAW_WORKER = 12
        }

        public enum eMovingState
        {
            WALK = 0,
            RUN = 1,
            PANDA = 2
        }

        /// <summary>
        /// Both speeds are overwritten by LoadConfig from per-id config keys, so these initializers
        /// only matter before that call.
        /// </summary>
        public float walkSpeed = 1f;
        public float runSpeed = 2f;

        public EquipmentService equipmentService;
        public SpellService spellService;
        public SpriteRenderer miscShadow;
        public LivingBuilding home;
        public int homeSlot;
        public bool isOnLadder;
        public SpriteRenderer scaryIndicator;
        public bool isNeedHideHome = true;
        public Animator animator;
        public eWorkerType workerType;
        /// <summary>
        /// FREE and BUSY drive the moving state (walk or run), the animator's free_mode flag, the
        /// moving effects and whether idle animations may play. Queued function tasks usually set
        /// it back to FREE partway through a sequence.
        /// </summary>
        public eWorkerStatus workerStatus;
        /// <summary>
        /// Negative values let GetMovingState derive the state from workerStatus. Values 0, 1 and 2
        /// force WALK, RUN or PANDA.
        /// </summary>
        public int overrideMovingState = -1;

        /// <summary>
        /// Set by StartTask and cleared by CompleteTask, _WaitForCancel and the exhausted-resource
        /// check in OnUpdate. StartScary reads its status to decide whether a scare may interrupt.
        /// </summary>
        protected Task currentTask;

        /// <summary>
        /// Null or empty means nothing is carried. DropBag publishes the contents and clears the
        /// bag, while SetCarrying(null) discards them without publishing.
        /// </summary>
        private Resource[] resourceBag;
        public SpriteRenderer spriteRenderer;
        public FXEntity fx_Walk;
        public FXEntity fx_Run;
        public FXEntity fx_Aura;

        /// <summary>
        /// These three multipliers are replaced in LoadConfig. The equipment value there falls back
        /// to 1.1 when the key is absent.
        /// </summary>
        private float spellRunFastMultiplier = 1.5f;
        private float spellWorkFastMultiplier = 2.0f;
        private float equipmentSpeedMultiplier = 1.2f;

        private const float footstepSoundTimeoutMax = 8f;
        private bool isScaried = false;
        public bool isLevelWinMode = false;
        /// <summary>
        /// Static, so one footstep throttle is shared by every worker. It holds the
        /// realtimeSinceStartup of the last footstep sound.
        /// </summary>
        private static float footstepSoundTimeout = 0;
        /// <summary>
        /// Multiplies walk, run and animator speeds. It is 1 normally and 0.5 while the slowdown
        /// effect is active.
        /// </summary>
        private float slowDownFactor = 1f;
		
        public float idleTimerMin = 5f;
        public float idleTimerMax = 15f;
        /// <summary>
        /// Ticks only while the worker is eligible for idle animations, and is restarted with a
        /// fresh random duration after each idle animation.
        /// </summary>
        private Timer idleTimer;
        private TaskService taskService;

        #region UNITY METHODS

        /// <summary>
        /// Halves speed and asks the mover to recompute right away, so an in-progress move slows
        /// down immediately instead of on the next path.
        /// </summary>
        private void OnSlowdownEffectStart() {
            this.slowDownFactor = 0.5f;
            if (this.mover != null)
                this.mover.UpdateSpeed();
        }

        private void OnSlowdownEffectStop() {
            this.slowDownFactor = 1f;
            if (this.mover != null)
                this.mover.UpdateSpeed();
        }

        /// <summary>
        /// The idle timer starts with a random duration between idleTimerMin and idleTimerMax, so
        /// workers spawned together do not idle in sync.
        /// </summary>
        public override void Awake() {
            base.Awake();
        
            idleTimer = new Timer(Random.Range(idleTimerMin, idleTimerMax));
            // The shadow is optional. Hide, Show and the null checks elsewhere tolerate a prefab
            // without a Misc_Shadow child.
            var shadowTransform = transform.FindChild("Misc_Shadow");
            if (shadowTransform != null)
            {
                miscShadow = shadowTransform.GetComponent<SpriteRenderer>();
            }

            spriteRenderer = GetComponent<SpriteRenderer>();
			
            // Pausing freezes the animator by setting its speed to 0, and unpausing restores it to
            // exactly 1. This overrides any speed that was set on it before the pause.
            this.OnEvent<PauseEvent>()
                .Subscribe(x =>
                           {
                               if (animator != null)
                               {
                                  animator.speed = x.flag ? 0 : 1;
                               }
                           });
        }

        /// <summary>
        /// Only the main sprite and the shadow are toggled, unlike EnterHome, which toggles every
        /// SpriteRenderer on the object.
        /// </summary>
        public void Hide()
        {
            spriteRenderer.enabled = false;
            if (miscShadow != null)
            {
                miscShadow.enabled = false;
            }
        }

        public void Show()
        {
            spriteRenderer.enabled = true;
            if (miscShadow != null)
            {
                miscShadow.enabled = true;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        /// <summary>
        /// Keeps each renderer's RGB and replaces only the alpha. For example, white at alpha 1
        /// with SetAlpha(0.3f) becomes (1,1,1,0.3). spriteRenderers comes from the base class.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                var color = spriteRenderers[i].color;
                color.a = alpha;
                spriteRenderers[i].color = color;
            }
        }

        /// <summary>
        /// Services and the Animator are fetched here, so code that reads animator, spellService or
        /// equipmentService must not run before this call.
        /// </summary>
        public override void KernelLoaded() {
            base.KernelLoaded();
            animator = GetComponent<Animator>();
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();
            equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();

            this.OnEvent<LevelGameStart>()
                .Subscribe(x =>
                           {
                               // Workers that stay visible at home wave on level start. Any
                               // exception from the trigger, such as a missing animator, is
                               // swallowed.
                               try
                               {
                                   if (!isNeedHideHome)
                                       animator.SetTrigger("hello");
                               }
                               catch (Exception)
                               {
                               }
                           });
            // Equipment and RUN_FAST changes alter GetRunSpeed, so the mover is told to recompute
            // its speed each time one happens.
            this.OnEvent<ChangeEquipmentEvent>()
                .Subscribe(x =>
                           {
                               mover.UpdateSpeed();
                           });

            this.OnEvent<OnSpellStartedEvent>()
                .Subscribe(x =>
                           {
                               if (x.spellType == eSpellType.RUN_FAST)
                                   mover.UpdateSpeed();
                           });
            this.OnEvent<OnSpellStoppedEvent>()
                .Subscribe(x =>
                           {
                               if (x.spellType == eSpellType.RUN_FAST)
                                   mover.UpdateSpeed();
                           });

            // Inactive workers skip the win sequence, because a coroutine cannot be started on an
            // inactive object.
            this.OnEvent<LevelGameWin>()
                .Subscribe(x => { if (this.gameObject.activeSelf) StartCoroutine(OnLevelWin()); });
				
            // A worker placed without a home adopts the main building at slot 0. It stays BUSY
            // while it waits for a path, registers itself through RegisterWorkerCmd, becomes FREE,
            // walks home and, unless isNeedHideHome is false, goes inside.
            if (home == null)
            {
                workerStatus = eWorkerStatus.BUSY;
                home = Object.FindObjectOfType<MainBuilding>();
                homeSlot = 0;
                brain.PushTask(new CharacterTaskWaitForPath(home.gameObject));
                brain.PushTask(new CharacterFunctionTask(character =>
                                                             {
                                                                 var cmd = new RegisterWorkerCmd();
                                                                 cmd.worker = character.GetComponent<WorkerEntity>();
                                                                 Publish(cmd);
                                                             }));
                brain.PushTask(new CharacterFunctionTask(character => { (character as WorkerEntity).workerStatus = eWorkerStatus.FREE; }));
                brain.PushTask(new CharacterTaskMoveTo(home.GetGameObject(), homeSlot));
                if (isNeedHideHome)
                {
                    brain.PushTask(new CharacterTaskEnterHome());
                }
            }
            // Resolved after the home setup. IsHaveOrderedTaskForMe falls back to the container
            // while this field is still null.
            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();;
        }

        /// <summary>
        /// Waits one frame and then builds a win sequence, but only when the scene has no Cutscene.
        /// The carried bag is discarded, the brain and mover are cleared, and non-basic workers
        /// first leave home. The worker is set BUSY and dances for 1 to 2.5 seconds, then either
        /// stays put or walks to the exit marker.
        /// </summary>
        public virtual IEnumerator OnLevelWin()
        {
            yield return null;
            var cutscene = Object.FindObjectOfType<Cutscene>();
            if (cutscene == null)
            {
                SetCarrying(null);

                brain.Reset();
                mover.Clear();

                if (workerType != eWorkerType.WORKER) brain.PushTask(new CharacterTaskExitHome());
                brain.PushTask(new CharacterFunctionTask(character =>
                                                             {
                                                                 (character as WorkerEntity).workerStatus = eWorkerStatus.BUSY;
                                                                 var animator = character.GetComponent<Animator>();
                                                                 animator.SetBool("action", false);
                                                                 animator.SetBool("dancing", true);
                                                             }));
                brain.PushTask(new CharacterTaskTimeout(Random.Range(1f, 2.5f)));
                MapEntity exitObject =
                    Object.FindObjectsOfType<MapEntity>()
                          .Where(x => x.guid == "exitmarker")
                          .FirstOrDefault();
                // This branch is taken with no exit marker or with exit walking disabled. Only the
                // main hero reports the finished win animation here, and other workers keep
                // dancing.
                if (exitObject == null || !this.isNeedMoveToExit)
                {
                    if (workerType == eWorkerType.MAINHERO)
                    {
                        brain.PushTask(new CharacterFunctionTask(x =>
                                                                 {
                                                                     Publish(new HeroAnimationWinFinish());
                                                                 }));
                    }
                }
                else
                {
                    // The path result is read right after Publish, so a handler must fill
                    // request.result during the Publish call. If nothing does, the worker falls
                    // into the else-if branch below.
                    var request = new PathRequestEvent();
                    request.from = Object.FindObjectOfType<MainBuilding>().gameObject;
                    request.to = exitObject.gameObject;
                    Publish(request);
                    if (request.result != null && request.result.IsValid() && !request.result.IsBlocked())
                    {
                        brain.PushTask(new CharacterFunctionTask(character =>
                                                                     {
                                                                         Animator anim = character.GetComponent<Animator>();
                                                                         anim.SetBool("dancing", false);
                                                                     }));
                        brain.PushTask(new CharacterTaskExitHome());
                        // Win mode doubles run speed and the fallback animator speed once the
                        // worker has left home.
                        brain.PushTask(new CharacterFunctionTask(c => { isLevelWinMode = true; }));
                        // A main hero whose home can move rides it to the exit. The hero enters
                        // the home, the home's mover is sent to the exit marker, and the sequence
                        // waits until that mover has no target (or is gone) before reporting the
                        // finish.
                        if(workerType == eWorkerType.MAINHERO && this.home != null && this.home.gameObject.GetComponent<Mover>() != null){
                            brain.PushTask(new CharacterTaskMoveTo(this.home.gameObject, 0));
                            brain.PushTask(new CharacterTaskEnterHome());
                            brain.PushTask(new CharacterFunctionTask(x=>{
                                var homeMover = this.home.GetComponent<Mover>();
                                if(homeMover != null){
                                    homeMover.MoveTo(exitObject.gameObject, 0f, true);
                                }
                            }));
                            brain.PushTask(new CharacterTaskWaitCondition(x =>{
                                var homeMover = this.home.GetComponent<Mover>();
                                if(homeMover == null || !homeMover.IsHaveTarget()){
                                    return true;
                                }
                                return false;
                            }));
                            brain.PushTask(new CharacterFunctionTask(x =>
                              {
                                  Publish(new HeroAnimationWinFinish());
                              }));
                        }
                        else
                        {
                            brain.PushTask(new CharacterTaskMoveTo(exitObject.gameObject, 0));
                            if (workerType == eWorkerType.MAINHERO)
                            {
                                brain.PushTask(new CharacterFunctionTask(x =>
                                {
                                    Publish(new HeroAnimationWinFinish());
                                }));
                            }
                        }
                    }
                    else if (workerType == eWorkerType.MAINHERO)
                    {
                        brain.PushTask(new CharacterFunctionTask(x =>
                                                                 {
                                                                     Publish(new HeroAnimationWinFinish());
                                                                 }));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Per-character speeds use the entity id as a key prefix. With id "worker", the walk speed
        /// comes from "worker.walkspeed" in the global settings section, or 1 if that key is
        /// absent.
        /// </summary>
        public override void LoadConfig()
        {
            base.LoadConfig();
            walkSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global")
                                                     .GetFloat(string.Format("{0}.walkspeed", id), 1f);
            runSpeed = ConfigDatabase.instance.GetSection("globalsettings", "global")
                                                   .GetFloat(string.Format("{0}.runspeed", id), 2f);

            spellRunFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global")
															  .GetFloat("spell.run_fast.multiplier", 1.5f);
            spellWorkFastMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global")
															   .GetFloat("spell.work_fast.multiplier", 2.0f);
            equipmentSpeedMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global")
															.GetFloat("equipment.run_fast.multiplier", 1.1f);
        }

        /// <summary>
        /// A scare is ignored while one is already active. It is also ignored if the current task
        /// is waiting for others, running, finished or cancelled. A task still in an earlier state
        /// is cancelled through the task service. The worker then drops its plans, returns any
        /// carried resources, goes home and clears the scare state at the end.
        /// </summary>
        public virtual void StartScary()
        {
            if (!isScaried)
            {
                if (currentTask != null)
                {
                    if (currentTask.status == Task.eTaskStatus.WAITING_OTHERS ||
                        currentTask.status == Task.eTaskStatus.RUNNING ||
                        currentTask.status == Task.eTaskStatus.FINISHED ||
                        currentTask.status == Task.eTaskStatus.CANCELLED)
                        return;
                    else
                        taskService.TryCancelTask(currentTask.target);
                }
                // currentTask is left set here. Only the task service's cancellation handling is
                // invoked for it.
                isScaried = true;

                if (scaryIndicator != null)
                    scaryIndicator.enabled = true;

                ResetBrain();
                workerStatus = eWorkerStatus.BUSY;
                if (IsCarryingAnything())
                    brain.PushTask(new CharacterReturnResourcesTask());
                brain.PushTask(new CharacterTaskReturnHome());
                brain.PushTask(new CharacterFunctionTask(character =>
                                                             {
                                                                 WorkerEntity worker = character as WorkerEntity;
                                                                 worker.workerStatus = eWorkerStatus.FREE;
                                                                 worker.isScaried = false;
                                                                 if (worker.scaryIndicator != null)
                                                                	 worker.scaryIndicator.enabled = false;
                                                             }));
            }
        }

        /// <summary>
        /// Staggers workers leaving the same home by half a second per slot. Slot 3, for example,
        /// waits 1.5 s before exiting, and slot 0 leaves at once.
        /// </summary>
        public virtual void SetupExitHomeTask(Task task)
        {
            if (task != null)
                brain.PushTask(new CharacterTaskTimeout(task.slotIndex * 0.5f));
            brain.PushTask(new CharacterTaskExitHome());
        }

        /// <summary>
        /// Replaces whatever the worker was doing with the full life of a task. It moves to the
        /// target, marks the task waiting, waits for the other workers and marks it running. The
        /// target then appends its own work steps, and the task is completed. Task state changes go
        /// through GetCurrentTask inside queued functions, so currentTask must still be this task
        /// when they run.
        /// </summary>
        public virtual void StartTask(Task task)
        {
            ResetBrain();
            workerStatus = eWorkerStatus.BUSY;
            currentTask = task;
            task.Preparing();
            SetupExitHomeTask(task);
            // A target that needs only one worker gets slot -1, otherwise the worker uses its own
            // slot index on the target.
            brain.PushTask(new CharacterTaskMoveTo(
                               task.target.GetGameObject(),
                               task.target.GetWorkerCount() == 1 ? -1 : task.slotIndex));
            brain.PushTask(new CharacterFunctionTask(character => (character as WorkerEntity).GetCurrentTask().WaitingOthers()));
            brain.PushTask(new CharacterWaitOthersTask());
            brain.PushTask(new CharacterFunctionTask(character => (character as WorkerEntity).GetCurrentTask().Running()));
            task.target.SetupTask(brain);
            brain.PushTask(new CharacterFunctionTask(character => (character as WorkerEntity).CompleteTask()));
            // Only the slot-0 worker on a producing non-building target carries the produce back,
            // becoming FREE on the way home. Every other worker goes through FreeWorker, which
            // adds a 2-second pause before returning home.
            if (!(task.target is BaseBuilding) && task.target.GetProduce() != null &&
                task.target.GetProduce().Length > 0 && task.slotIndex == 0)
            {
                brain.PushTask(new CharacterReturnResourcesTask());
                brain.PushTask(new CharacterFunctionTask(character => (character as WorkerEntity).workerStatus = eWorkerStatus.FREE));
                brain.PushTask(new CharacterTaskReturnHome());
            } else FreeWorker();
        }

        /// <summary>
        /// Holds a free main hero in place while an ordered task exists for its worker type. Every
        /// other combination may move.
        /// </summary>
        public virtual bool CanMove()
        {
            if (workerType == eWorkerType.MAINHERO)
                if (workerStatus == eWorkerStatus.FREE)
                    if (IsHaveOrderedTaskForMe())
                        return false;
            return true;
        }

        public bool IsHaveOrderedTaskForMe()
        {
            if(taskService!=null)
                return taskService.IsHaveOrderedTask(this.workerType);
            return uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>().IsHaveOrderedTask(this.workerType);
        }

        /// <summary>
        /// Appends to the existing queue and does not reset it, so the pause and return home happen
        /// after any steps already queued.
        /// </summary>
        public void FreeWorker()
        {
            brain.PushTask(new CharacterFunctionTask(character => (character as WorkerEntity).workerStatus = eWorkerStatus.FREE));
            brain.PushTask(new CharacterTaskTimeout(2f));
            brain.PushTask(new CharacterTaskReturnHome());
        }

        /// <summary>
        /// Both the task queue and the mover's current movement are cleared. Clearing only the
        /// brain could leave the worker finishing an old path.
        /// </summary>
        public void ResetBrain()
        {
            brain.Reset();
            mover.Clear();
        }

        public virtual void ProcessIdleTick()
        {
            try
            {
                // Picks a random idle variant from 0 to idleCount-1, since Random.Range with ints
                // excludes the upper bound. Any exception, such as a missing animator, is
                // swallowed.
                animator.SetFloat("idle_type", ((float)Random.Range(0, idleCount)));
                animator.SetTrigger("idle");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The number of idle animation variants. Zero disables idle animations in OnUpdate.
        /// </summary>
        public int idleCount = 0;

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Idle animations play only for a worker that stays visible at home, is FREE, has
            // variants and has an empty brain. The timer is checked last, so it does not advance
            // while any other condition fails.
            if (!this.isNeedHideHome && workerStatus == eWorkerStatus.FREE && this.idleCount > 0
                && brain.GetCurrentTask() == null && this.idleTimer.Tick())
            {
                this.idleTimer.Restart(Random.Range(this.idleTimerMin, this.idleTimerMax));
                ProcessIdleTick();
            }
			
            // A restoreable resource that no longer offers work ends the task early. The
            // cancellation is published, the worker's plans are cleared, and it is sent home
            // through FreeWorker.
            if (currentTask != null && currentTask.target is ResourceRestoreable &&
                    !(currentTask.target as ResourceRestoreable).IsWorkAvailable())
            {
                var cmd = new CancelTaskCmd();
                cmd.taskTarget = currentTask.target;
                Publish(cmd);
                ResetBrain();
                FreeWorker();
                currentTask = null;
            }
            ProcessAnimatorParameters();
            ProcessMovingFX();
        }

        /// <summary>
        /// Effects are started or stopped only when their state changes, so emission is not
        /// restarted every frame. Under RUN_FAST a moving FREE worker shows the walk trail and a
        /// busy one shows the run trail. Both trails require both effects to be assigned. The aura
        /// shows under BAG_BONUS while the worker is not free and carries something.
        /// </summary>
        public void ProcessMovingFX()
        {
            bool enableFXWalk = false;
            bool enableFXRun = false;
            bool enableFXAura = false;
            if (fx_Walk != null && fx_Run != null && spellService.IsSpellRunning(Services.eSpellType.RUN_FAST) && mover.IsMoving())
            {
                if (workerStatus == eWorkerStatus.FREE)
                {
                    enableFXWalk = true;
                }
                else
                {
                    enableFXRun = true;
                }
            }

            if (fx_Aura != null && spellService.IsSpellRunning(eSpellType.BAG_BONUS) && !IsFree() && resourceBag != null && resourceBag.Length > 0)
            {
                enableFXAura = true;
            }

            if (enableFXAura)
            {
                if (!fx_Aura.IsEmissionEnabled())
                    fx_Aura.StartEmission();
            }
            else if (fx_Aura != null && fx_Aura.IsEmissionEnabled()) fx_Aura.StopEmission();

            if (enableFXWalk)
            {
                if (!fx_Walk.IsEmissionEnabled())
                    fx_Walk.StartEmission();
            }
            else if (fx_Walk != null && fx_Walk.IsEmissionEnabled())
                fx_Walk.StopEmission();
            if (enableFXRun)
            {
                if (!fx_Run.IsEmissionEnabled())
                    fx_Run.StartEmission();
            }
            else if (fx_Run != null && fx_Run.IsEmissionEnabled())
                fx_Run.StopEmission();
        }

        /// <summary>
        /// free_mode follows workerStatus, and have_bag is 1 when the bag holds anything and 0
        /// otherwise.
        /// </summary>
        protected virtual void ProcessAnimatorParameters()
        {
            animator.SetBool("free_mode", workerStatus == eWorkerStatus.FREE);
            animator.SetFloat("have_bag", IsCarryingAnything() ? 1f : 0f);
        }

        public override Task GetCurrentTask()
        {
            return currentTask;
        }

        /// <summary>
        /// Cancellation is deferred to a coroutine so it does not happen while the mover is paused.
        /// </summary>
        public virtual void CancelTask()
        {
            StartCoroutine(_WaitForCancel());
        }

        /// <summary>
        /// A paused mover makes a FREE worker count as not free.
        /// </summary>
        public bool IsFree()
        {
            return workerStatus == eWorkerStatus.FREE && !mover.IsPaused();
        }

        /// <summary>
        /// Polls once per frame until the mover is unpaused. It then clears plans and the task,
        /// marks the worker FREE and sends it home.
        /// </summary>
        public IEnumerator _WaitForCancel()
        {
            while (mover.IsPaused())
            {
                yield return null;
            }
            ResetBrain();
            currentTask = null;
            workerStatus = eWorkerStatus.FREE;
            brain.PushTask(new CharacterTaskReturnHome());
        }

        /// <summary>
        /// Expects currentTask to be set. It is called from the function queued in StartTask after
        /// the target's work steps.
        /// </summary>
        public virtual void CompleteTask()
        {
            currentTask.Complete();
            currentTask = null;
        }

        public void SetCarrying(Resource[] resources)
        {
            resourceBag = resources;
        }

        public bool IsCarryingAnything()
        {
            return resourceBag != null && resourceBag.Length > 0;
        }

        /// <summary>
        /// Secret resources are turned into the type the ResourceManager picks before they are
        /// shown or counted. The floating display is placed at the home's progress bar, so a
        /// carrying worker needs a home. The bag is cleared even when it was empty.
        /// </summary>
        public void DropBag()
        {
            if (IsCarryingAnything())
            {
                for (int i = 0; i < resourceBag.Length; i++)
                {
                    if (resourceBag[i].Type == Resource.eType.SECRET)
                        resourceBag[i].Type = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().GetSecretResourceType();
                }

                var float_cmd = new ShowFloatResources();
                float_cmd.resources = resourceBag;
                float_cmd.position = home.GetProgressBarPosition();
                Publish(float_cmd);
                var cmd = new PushResourcesCmd();
                cmd.resources = resourceBag;
                cmd.isPlayerAchievement = true;
                Publish(cmd);

                SoundManager.GetInstance().PlaySound(transform.position, "put_resource");
            }
            resourceBag = null;
        }

        public bool HaveTask()
        {
            return currentTask != null;
        }

        /// <summary>
        /// With no override, BUSY maps to RUN and FREE to WALK. An override of 2 gives PANDA.
        /// </summary>
        public virtual eMovingState GetMovingState()
        {
            if (overrideMovingState < 0)
                return workerStatus == eWorkerStatus.BUSY ? eMovingState.RUN : eMovingState.WALK;
            return (eMovingState)overrideMovingState;
        }

        /// <summary>
        /// PANDA and any other unlisted state fall back to walk speed.
        /// </summary>
        public override float GetCurrentSpeed()
        {
            switch (GetMovingState())
            {
                case eMovingState.WALK:
                    return GetWalkSpeed();
                case eMovingState.RUN:
                    return GetRunSpeed();
                default:
                    return GetWalkSpeed();
            }
        }
		
        public virtual float GetWalkSpeed()
        {
            return walkSpeed * this.slowDownFactor;
        }

        /// <summary>
        /// The first matching rule wins. RUN_FAST applies to every worker, and the SPEED_UP
        /// equipment applies only to the main hero. Otherwise win mode doubles the speed. For
        /// example, runSpeed 2 under RUN_FAST with multiplier 1.5 during slowdown gives 2 × 1.5 ×
        /// 0.5 = 1.5.
        /// </summary>
        public virtual float GetRunSpeed()
        {
            if (spellService != null && spellService.IsSpellRunning(eSpellType.RUN_FAST))
            {
                return runSpeed*spellRunFastMultiplier * this.slowDownFactor;
            }
            if (equipmentService != null && equipmentService.current == EquipmentService.eEquipmentType.SPEED_UP &&
                workerType == eWorkerType.MAINHERO)
            {
                return runSpeed*equipmentSpeedMultiplier * this.slowDownFactor;
            }
            return runSpeed* (isLevelWinMode ? 2.0f : 1.0f) * this.slowDownFactor;
        }

        /// <summary>
        /// A busy worker that is moving or on a ladder animates at the RUN_FAST multiplier while
        /// that spell runs. A busy worker in an interaction task uses the interaction speed, which
        /// ignores slowdown. In all other cases the base speed is scaled by win mode and slowdown.
        /// </summary>
        public override float GetAnimatorSpeed()
        {
            if (workerStatus == eWorkerStatus.BUSY)
            {
                if (mover.IsMoving()|| isOnLadder)
                {
                    if (spellService != null && spellService.IsSpellRunning(Services.eSpellType.RUN_FAST))
                    {
                        return spellRunFastMultiplier * this.slowDownFactor;
                    }
                }
            }
            if (workerStatus == eWorkerStatus.BUSY && brain.GetCurrentTask() is CharacterInteractionTask)
            {
                return GetInteractionSpeed();
            }
            return base.GetAnimatorSpeed() * (isLevelWinMode ? 2.0f : 1.0f) * this.slowDownFactor;
        }

        /// <summary>
        /// WORK_FAST replaces the base interaction speed with its configured multiplier, which is 2
        /// by default.
        /// </summary>
        public override float GetInteractionSpeed()
        {
            if (spellService != null && spellService.IsSpellRunning(eSpellType.WORK_FAST))
            {
                return spellWorkFastMultiplier;
            }
            return base.GetInteractionSpeed();
        }

        /// <summary>
        /// Every SpriteRenderer on the object is switched off, including the shadow and the scary
        /// indicator, while the worker is inside.
        /// </summary>
        public void EnterHome()
        {
            if (home != null)
            {
                home.EnterWorker(this);
                gameObject.ToggleComponents<SpriteRenderer>(false);
            }
        }

        public void ExitHome()
        {
            if (home != null)
            {
                // The footstep sound plays only when the home reports an actual exit, and at most
                // once per 8 real seconds across all workers. For example, if one played at t=10,
                // an exit at t=15 stays silent and one at t=19 plays.
                if (home.ExitWorker(this))
                {
                    if (Time.realtimeSinceStartup - footstepSoundTimeout > footstepSoundTimeoutMax)
                    {
                        footstepSoundTimeout = Time.realtimeSinceStartup;
                        SoundManager.GetInstance().PlaySound("footsteps");
                    }
                }
                // Renderers are re-enabled even if ExitWorker returned false. The scary indicator
                // is then hidden again because the toggle turned it back on.
                gameObject.ToggleComponents<SpriteRenderer>(true);
                if (scaryIndicator != null)
                    scaryIndicator.enabled = false;
            }
        }

        /// <summary>
        /// Only raises the chosen layer to weight 1 and leaves other layers' weights unchanged.
        /// </summary>
        public virtual void SetSkinIndex(int idx)
        {
            if (animator == null) animator = GetComponent<Animator>();
            animator.SetLayerWeight(idx, 1f);
        }

        /// <summary>
        /// Returns the layer with the highest weight, and the &lt;= comparison makes the last layer
        /// win ties. After SetSkinIndex(1), with layer 0 also at weight 1, the result is 1.
        /// </summary>
        public virtual int GetSkinIndex()
        {
            float max = float.MinValue;
            int idx = 0;
            for (int i = 0; i < animator.layerCount; i++)
            {
                if (max <= animator.GetLayerWeight(i))
                {
                    idx = i;
                    max = animator.GetLayerWeight(i);
                }
            }
            return idx;
        }
    }
}

/*
 * Represents a map object that workers act on, and ties player input, the task system and visual
 * feedback together through published commands. A click asks TaskService to push a task for this
 * target. TaskService then reports each stage back through OnTaskStatus, which shows or hides
 * markers, hints, progress bars and effects. OnTaskFinished publishes score, stars, achievement
 * counters and a goal event, then may remove the object from the path and deactivate it.
 * LoadConfig fills the worker, resource and header fields from config, and Update plays a shader
 * highlight at random intervals.
 */
using System;
using System.Text;
using GartaLin.Classes.CharacterActions;
using GartaLin.Components;
using GartaLin.Interfaces;
using GartaLin.Services;
using UniRx;
using UnityEngine;
using GartaLin.Utils;
namespace GartaLin.Classes
{
    public class ResourceMapEntity : MapEntity, IHintable, IOutlineHintable, ITaskTarget
    {
        /// <summary>
        /// Bounds in seconds for the random wait between highlight attempts; Awake and Update both
        /// draw a new wait from this range.
        /// </summary>
        private const float min_ah_timeout_c = 7f;
        private const float max_ah_timeout_c = 15f;

        /// <summary>
        /// Countdown to the next highlight attempt. Update subtracts frame time from it and draws a
        /// new value once it drops below zero.
        /// </summary>
        [HideInInspector]
        public float ah_timeout;

        /// <summary>
        /// Resolved in KernelLoaded and read only when OnTaskStatus receives RUNNING, so
        /// KernelLoaded must run before any task reaches that stage.
        /// </summary>
        private SpellService spellService;

        /// <summary>
        /// Localization key for floating text shown on finish. It appears only if non-empty and
        /// isNeedShowRepairText is set. LoadConfig replaces it only when config supplies a
        /// non-empty value.
        /// </summary>
        [HideInInspector]
        public string repairText = string.Empty;

        protected bool usedByWorker;
        /// <summary>
        /// Optional PlayMaker machine found in Awake. It receives TASK_RUNNING and
        /// ON_RESOURCE_TASK_FINISHED, and every send is null-checked.
        /// </summary>
        protected PlayMakerFSM fsm;
        /// <summary>
        /// Points published in PushScoreCmd when the task finishes; LoadConfig sets it from
        /// "score", default 10.
        /// </summary>
        protected int score;

        /// <summary>
        /// Final condition in IsNeedHighlight, letting a single object opt out of the periodic
        /// shader highlight.
        /// </summary>
        public bool isHighlightingAvailable = true;

        /// <summary>
        /// Effect started on RUNNING with a timeout equal to the interact count. On FINISHED, a
        /// non-empty value here is also what triggers StopFxCmd.
        /// </summary>
        public string fxProgress;
        /// <summary>
        /// Extra progress effect, played on RUNNING only while the WORK_FAST spell is running.
        /// </summary>
        public string fxProgressSpell;

        /// <summary>
        /// Effect played on FINISHED and in SimulateTaskComplete.
        /// </summary>
        public string fxFinished;
        /// <summary>
        /// Effect played on a worker's "hit" animator event.
        /// </summary>
        public string fxHit;

        public string hitSound;
        public string finalSound;

        /// <summary>
        /// Set on RUNNING, so repair text appears only for a task that actually ran;
        /// SimulateTaskComplete alone does not set it.
        /// </summary>
        private bool isNeedShowRepairText;
        /// <summary>
        /// Number of stars thrown on finish; ThrowStarsCmd is skipped when this is zero or less.
        /// </summary>
        public int starCount;

        /// <summary>
        /// Localization keys for the hint sections. LoadConfig defaults each to the id plus a
        /// suffix, and the Get...String methods translate them.
        /// </summary>
        private string requireHeader;
        private string produceHeader;
        private string willProduceHeader;
        private string stackHeader;
        private string header;
        /// <summary>
        /// Generated lazily by GetGuid. It is separate from the inherited guid used for events,
        /// arrows and goals.
        /// </summary>
        private string mGuid;

        private iTween cachedTween;

        /// <summary>
        /// Caches the iTween component on first access. It stays null while none is attached, and
        /// PunchUp uses it to check for a running tween.
        /// </summary>
        private iTween currentTween
        {
            get
            {
                if (cachedTween == null)
                {
                    cachedTween = GetComponent<iTween>();
                }
                return cachedTween;
            }
        }

        public eHintType hintType;
        /// <summary>
        /// Read only once in Awake to decide whether to subscribe to path changes, so setting it
        /// later adds no subscription. It also hides the arrow on PENDING.
        /// </summary>
        public bool arrowHighlight;

        /// <summary>
        /// Real time of the last click that tried to push a task. OnInputDown compares it against
        /// 0.4 seconds before allowing a cancel.
        /// </summary>
        protected float latestClickTime;

        [HideInInspector]
        public WorkerEntity.eWorkerType workerType;

        [HideInInspector]
        public float interactAction;

        [HideInInspector]
        public float restoreTime;

        //Properties
        public bool deactivateOnFinished = true;
        /// <summary>
        /// When true, OnTaskFinished publishes PathRemoveObjectLinkCmd for this object.
        /// </summary>
        protected bool removeFromPathOnFinished = true;
        /// <summary>
        /// Enables the scale punch shown when TryPushTask refuses a click.
        /// </summary>
        protected bool punchScaleOnClick = true;

        /// <summary>
        /// Lets hover hints still appear while disabled, and forwards clicks on a disabled object
        /// as OnInputDownDisabled.
        /// </summary>
        public bool eventOnDisabled;
        /// <summary>
        /// Hides every non-null sprite renderer when a worker's hit lands.
        /// </summary>
        public bool hideOnHit;
        /// <summary>
        /// Gates only hitSound; finalSound plays regardless of this flag.
        /// </summary>
        public bool enableSound = true;

        /// <summary>
        /// Local-space offsets. The position getters turn them into world points with
        /// TransformPoint, so they follow the object's rotation and scale.
        /// </summary>
        [HideInInspector]
        public Vector3 taskMarkerOffset;
        [HideInInspector]
        public Vector3 hintPointOffset;
        [HideInInspector]
        public Vector3 outlineHintPointOffset;
        [HideInInspector]
        public Vector3 progressBarPointOffset;
        [HideInInspector]
        public Vector3 fxPointOffset;

        //State

        protected bool isTaskCompleted;
        /// <summary>
        /// Gates clicks and IsWorkAvailable. Hover is also allowed when eventOnDisabled is set.
        /// </summary>
        public bool isEnabled = true;

        /// <summary>
        /// Number of workers the task needs; LoadConfig reads it from "workercount", default 1.
        /// </summary>
        [HideInInspector]
        public int workerCount = 1;
        /// <summary>
        /// Task duration from config "actiontime", which defaults to 0 in LoadConfig. Values above
        /// 1 turn on the progress bar, and it also serves as the progress effect timeout.
        /// </summary>
        [HideInInspector]
        public float interactCount = 1;
        public float hintScale = 1f;

        /// <summary>
        /// Empty until LoadConfig fills them, so getters called before config loads return empty
        /// arrays.
        /// </summary>
        [HideInInspector]
        public Resource[] require = new Resource[0];
        [HideInInspector]
        public Resource[] produce = new Resource[0];
        [HideInInspector]
        public Resource[] willProduce = new Resource[0];

        private HelperService _helperService;

        /// <summary>
        /// Resolves HelperService from the kernel container on first use and reuses it afterwards.
        /// </summary>
        public HelperService HelperService
        {
            get
            {
                if (_helperService == null)
                {
                    _helperService = uFrame.Kernel.uFrameKernel.Container.Resolve<HelperService>();
                }

                return _helperService;
            }
        }

        //Methods
        public override void Awake()
        {
            base.Awake();


            // Sets up iTween on this object before PunchUp or the punch scale can run tweens on
            // it.
            iTween.Init(gameObject);
			// A random start spreads highlight timing so many entities don't flash in the same
			// frame.
			ah_timeout = UnityEngine.Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            fsm = GetComponent<PlayMakerFSM>();
            gameObject.AddComponent<Highlighter>();


            //Events
            this.OnEvent<EventResourcesChanged>()
                .Subscribe(x => OnResourcesChanged());

            // OnResourcesChanged is empty here; OnPathLoaded is a virtual hook that
            // ResourceRepairable uses to settle its final state.
            this.OnEvent<EventPathLoaded>()
                .Subscribe(x => OnPathLoaded());


            // On each path change, the arrow is shown only if TaskService reports this target
            // available and no task exists for it yet.
            if (arrowHighlight) { 
                this.OnEvent<EventPathChanged>()
                    .Subscribe(x =>
                    {
						var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                        if (taskService.IsAvailable(this))
                        {
                            if (taskService.GetTaskForTarget(this) == null)
                            {
                                HelperService.ShowArrow(guid, this);
                            }
                        }
                    });
            }
                

            // An entity whose guid matches the event ignores it. Every other subscriber sets all
            // its child 2D colliders to x.enabled, including colliders on inactive children
            // because of the true argument.
            this.OnEvent<SetEnableEvent>().Subscribe(x =>
            {
                if (guid == x.guid) return;

                var array = GetComponentsInChildren<Collider2D>(true);

                foreach (var collider in array)
                {
                    collider.enabled = x.enabled;
                }


            });



        }




        /// <summary>
        /// Base hook that allows ordering a task; subclasses can override it to forbid one.
        /// </summary>
        public virtual bool CanOrderTask()
        {
            return true;
        }

        /// <summary>
        /// Hook checked by OnInputEnter before publishing the hint and outline hint.
        /// </summary>
        protected virtual bool IsNeedShowHint()
        {
            return true;
        }

        /// <summary>
        /// Nudges the object 0.05 units up and back along a two-point path in 0.2 s. It is skipped
        /// while a tween runs, because a second punch started mid-tween would take the displaced
        /// position as its new base.
        /// </summary>
        public void PunchUp()
        {
            if (currentTween == null || !currentTween.isRunning)
                iTween.MoveTo(gameObject, iTween.Hash("time", 0.2f, "movetopath", true, "easetype", "linear", "path", new Vector3[] { transform.position + Vector3.up * 0.05f, transform.position }));
        }

        public void Enable()
        {
            isEnabled = true;
        }

        public void Disable()
        {
            isEnabled = false;
        }

        /// <summary>
        /// Counts the highlight timer down. When it expires, the shader highlight plays only if
        /// IsNeedHighlight allows it, but a new wait is drawn either way.
        /// </summary>
        public override void Update()
        {
            base.Update();


            ah_timeout -= Time.deltaTime;

            if (ah_timeout < 0)
            {
                if (IsNeedHighlight())
                    this.AnimateShaderHighlight();

                ah_timeout = UnityEngine.Random.Range(min_ah_timeout_c, max_ah_timeout_c);
            }

        }
        /// <summary>
        /// Gives the worker's brain a single interaction task for this target.
        /// </summary>
        public virtual void SetupTask(Brain brain)
        {
            brain.PushTask(new CharacterInteractionTask());
        }

        /// <summary>
        /// Handles only the "hit" event: plays the hit effect and sound, publishes
        /// OnResourceHitEvent, punches the object, and optionally hides its sprites. Any other
        /// event string is ignored.
        /// </summary>
        public virtual void OnWorkerAnimatorEvent(string ev)
        {
            if (ev == "hit")
            {
                if (!string.IsNullOrEmpty(fxHit))
                {
                    var evt = new PlayFXCmd();
                    evt.fxName = fxHit;
                    evt.position = GetFXPosition();
                    this.Publish(evt);

                }

                if (!string.IsNullOrEmpty(hitSound))
                {
                    if (enableSound)
                        SoundManager.GetInstance().PlaySound(hitSound);
                }

                this.Publish(new OnResourceHitEvent() { target = this });

                PunchUp();

                if (hideOnHit)
                {
                    for (var i = 0; i < spriteRenderers.Length; i++)
                    {
                        if (spriteRenderers[i] != null)
                            spriteRenderers[i].enabled = false;
                    }
                }

            }
        }

        public virtual bool IsWorkAvailableForBot()
        {
            return true;
        }

        /// <summary>
        /// Highlight needs a non-empty guid and available work. It also excludes producing, mine
        /// and living buildings and enemies, and respects isHighlightingAvailable.
        /// </summary>
        public virtual bool IsNeedHighlight()
        {
			return !string.IsNullOrEmpty(guid) && IsWorkAvailable() 
                && (!(this is ProducingBuilding)) 
                && (!(this is MineBuilding)) 
                && (!(this is LivingBuilding)) 
                && (!(this is BaseEnemy))
                && isHighlightingAvailable;
        }
        public void OnResourcesChanged()
        {

        }

        public virtual void OnPathLoaded()
        {

        }

        /// <summary>
        /// Creates a new GUID string the first time it is called or whenever mGuid is empty, then
        /// keeps returning it.
        /// </summary>
        public string GetGuid()
        {
            if (string.IsNullOrEmpty(mGuid))
            {
                mGuid = Guid.NewGuid().ToString();
            }
            return mGuid;
        }

        /// <summary>
        /// Uses activeSelf, so an object inside an inactive parent still counts as available if it
        /// is itself active and enabled.
        /// </summary>
        public virtual bool IsWorkAvailable()
        {
            return isEnabled && gameObject.activeSelf;
        }

        /// <summary>
        /// Reads every config-driven field. Enum.Parse ignores case, defaults to "WORKER", and
        /// throws ArgumentException for a name not in eWorkerType.
        /// </summary>
        public override void LoadConfig()
        {
            base.LoadConfig();

            workerType = (WorkerEntity.eWorkerType)Enum.Parse(typeof(WorkerEntity.eWorkerType), config.GetString("workertype", "WORKER"), true);

            var tmpRepairText = config.GetString("repairtext", string.Empty);

            if (!string.IsNullOrEmpty(tmpRepairText))
                repairText = tmpRepairText;

            //Strings
            finalSound = config.GetString("soundfinal", string.Empty);
            hitSound = config.GetString("soundhit", string.Empty);

            //Ints
            workerCount = config.GetInt("workercount", 1);
            interactAction = config.GetInt("actionidx", 0);

            //Fixed
            interactCount = config.GetFloat("actiontime", 0f);

            //Resources
            require = config.GetResources("require");
            // A missing resource key leaves whatever GetResources returns in place of the empty
            // defaults.
            produce = config.GetResources("produce");
            willProduce = config.GetResources("willproduce");

            restoreTime = config.GetFloat("restoretime", 1f);

            // Header keys default to the id plus a suffix; for example, id "tree" yields
            // "tree.header" and "tree.require".
            header = config.GetString("header", id + ".header");

            requireHeader = config.GetString("requireheader", id + ".require");
            produceHeader = config.GetString("produceheader", id + ".produce");
            willProduceHeader = config.GetString("willproduceheader", id + ".willproduce");
            stackHeader = config.GetString("stackheader", id + ".stack");

            score = config.GetInt("score", 10);

        }

        /// <summary>
        /// Resolves SpellService once the kernel is ready; OnTaskStatus needs it for the RUNNING
        /// spell check.
        /// </summary>
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();
        }

        /// <summary>
        /// Returns true as soon as any given resource shares a type with any produced resource. For
        /// example, produce [Wood] and resources [Stone, Wood] match on the second entry. A null
        /// produce list or an empty input gives false.
        /// </summary>
        public bool CanProduce(Resource[] resources)
        {
            if (produce != null)
            {
                for (int i = 0; i < resources.Length; i++)
                {
                    for (var j = 0; j < produce.Length; j++)
                    {
                        if (resources[i].Type == produce[j].Type)
                            return true;
                    }
                }
            }
            return false;
        }

        public void ToggleEnabled(bool flag)
        {
            this.isEnabled = flag;
        }

        /// <summary>
        /// Acts only when enabled or when eventOnDisabled is set. Hint and outline appear only if
        /// no task exists or the existing one is FINISHED, so hovering an ordered target shows
        /// nothing new.
        /// </summary>
        public override void OnInputEnter()
        {
            if (isEnabled || eventOnDisabled)
            {
                base.OnInputEnter();

                var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                var task = taskService.GetTaskForTarget(this);

                if ((task == null || task.status == Task.eTaskStatus.FINISHED))
                {
                    if (IsNeedShowHint())
                    {
                        var evt = new ShowHintCmd();
                        evt.target = this;
                        Publish(evt);

                        var showOutlineHint = new ShowOutlineHintCmd();
                        showOutlineHint.target = this;
                        Publish(showOutlineHint);
                    }
                }
            }
        }

        /// <summary>
        /// Hides both hints even when disabled, so a hint opened through eventOnDisabled is still
        /// cleared.
        /// </summary>
        public override void OnInputExit()
        {
            base.OnInputExit();

            var evt = new HideHintCmd();
            evt.target = this;
            this.Publish(evt);

            var hideOutlineHint = new HideOutlineHintCmd();
            hideOutlineHint.target = this;
            this.Publish(hideOutlineHint);
        }

        /// <summary>
        /// Any task that is not CANCELLED counts as pending, including a FINISHED one still
        /// returned by TaskService.
        /// </summary>
        public virtual bool IsTaskPending()
        {
            var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
            var task = taskService.GetTaskForTarget(this);

            return task != null && !(task.status == Task.eTaskStatus.CANCELLED);
        }


        /// <summary>
        /// With no task, a click records the time and asks TaskService to push one. Success punches
        /// the object; failure punch-scales it and shows the error marker. With a task already
        /// present, a click cancels it only if more than 0.4 s passed since the ordering click: an
        /// order at 10.0 s and a click at 10.3 s do nothing, while a click at 10.5 s cancels.
        /// </summary>
        public override void OnInputDown()
        {
            if (isEnabled)
            {
                var timeout = Time.realtimeSinceStartup - latestClickTime;

                var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                var task = taskService.GetTaskForTarget(this);

                if (task == null)
                {
                    latestClickTime = Time.realtimeSinceStartup;
                    var result = taskService.TryPushTask(this);

                    if (result)
                    {
                        PunchUp();
                    }
                    else
                    {
                        if (punchScaleOnClick)
                            iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.1f));

                    }

                    if (!result && task == null)
                    {
                        var evt = new ShowTaskMarkerErrorCmd();
                        evt.target = this;
                        this.Publish(evt);
                    }
                }
                else
                {
                    if (timeout > 0.4f)
                    {
                        OnInputDownAlternate();
                    }
                }

            }
            else
            {
                // Calls the OnInputDownDisabled message on every component of this object; with
                // DontRequireReceiver, a missing receiver raises no error.
                if (eventOnDisabled)
                {
                    gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
                }
            }

        }

        public virtual bool CanTransiteToPending()
        {
            return true;
        }
        /// <summary>
        /// Default result for a push attempt is PENDING; subclasses can return another status.
        /// </summary>
        public virtual eAvailableStatus OnTryPushTask()
        {
            return eAvailableStatus.PENDING;
        }

        public void OnInputDownDisabled()
        {
        }

        /// <summary>
        /// Cancels this target's task through a published command instead of calling TaskService
        /// directly.
        /// </summary>
        public override void OnInputDownAlternate()
        {
            this.Publish(new CancelTaskCmd() { taskTarget = this });
        }

        public virtual string GetHeader()
        {
            return TR._(header);
        }
        /// <summary>
        /// Uses the key id + ".description" through TR.emptydefault instead of the TR._ call the
        /// header getters use.
        /// </summary>
        public virtual string GetDescription()
        {
            return TR.emptydefault(id + ".description");
        }

        public virtual Resource[] GetRequire()
        {
            return require;
        }
        public virtual Resource[] GetProduce()
        {
            return produce;
        }
        public virtual Resource[] GetWillProduce()
        {
            return willProduce;
        }
		/// <summary>
		/// Returns a new empty array on each call; subclasses with a stack override it.
		/// </summary>
		public virtual Resource[] GetStack()
		{
			return new Resource[0];
		}

        public virtual string GetRequireString()
        {
            return TR._(this.requireHeader);
        }
        public virtual string GetProduceString()
        {
            return TR._(this.produceHeader);
        }
        public virtual string GetWillProduceString()
        {
            return TR._(this.willProduceHeader);
        }
        public virtual string GetStackString()
        {
            return TR._(this.stackHeader);
        }

        public virtual Vector3 GetHintPosition()
        {
            return transform.TransformPoint(hintPointOffset);
        }

        public virtual Vector3 GetProgressBarPosition()
        {
            return transform.TransformPoint(progressBarPointOffset);
        }

        /// <summary>
        /// Shifts the effect point 5 units along Vector3.back. For example, zero offset at (2, 3,
        /// 0) gives (2, 3, -5).
        /// </summary>
        public virtual Vector3 GetFXPosition()
        {
            return transform.TransformPoint(fxPointOffset) + (Vector3.back * 5f);
        }

        public WorkerEntity.eWorkerType GetWorkerType()
        {
            return workerType;
        }

        public int GetWorkerCount()
        {
            return workerCount;
        }


        /// <summary>
        /// Translates each task stage into published UI commands. On PREPARING and PENDING, the
        /// marker is hidden then shown again, so it is rebuilt in the new style. PREPARING sets
        /// isNormal to false and PENDING leaves it unset. Both stages clear the hints and attention
        /// marker.
        /// </summary>
        public virtual void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            if (taskStatus == Task.eTaskStatus.PREPARING)
            {
                PunchUp();

                var hideMarker = new HideTaskMarkerCmd();
                hideMarker.target = this;
                Publish(hideMarker);

                var showMarker = new ShowTaskMarkerCmd();
                showMarker.target = this;
                showMarker.isNormal = false;
                Publish(showMarker);

                var hideHint = new HideHintCmd();
                hideHint.target = this;
                Publish(hideHint);


                var hideOutlineHint = new HideOutlineHintCmd();
                hideOutlineHint.target = this;
                Publish(hideOutlineHint);


                var hideAttention = new HideAttentionCmd();
                hideAttention.target = this;
                Publish(hideAttention);
            }
            else if (taskStatus == Task.eTaskStatus.PENDING)
            {
                PunchUp();

                var hideMarker = new HideTaskMarkerCmd();
                hideMarker.target = this;
                Publish(hideMarker);

                var showMarker = new ShowTaskMarkerCmd();
                showMarker.target = this;
                Publish(showMarker);

                var hideHint = new HideHintCmd();
                hideHint.target = this;
                Publish(hideHint);


                var hideOutlineHint = new HideOutlineHintCmd();
                hideOutlineHint.target = this;
                Publish(hideOutlineHint);

                var hideAttention = new HideAttentionCmd();
                hideAttention.target = this;
                Publish(hideAttention);

                // Resolves HelperService directly instead of through the cached property.
                if (arrowHighlight)
                    uFrame.Kernel.uFrameKernel.Container.Resolve<HelperService>().HideArrow(guid);

            }
            else if (taskStatus == Task.eTaskStatus.WAITING_OTHERS)
            {
            }
            else if (taskStatus == Task.eTaskStatus.RUNNING)
            {
                var hideAttention = new HideAttentionCmd();
                hideAttention.target = this;
                Publish(hideAttention);

                // Remembers that real work started, which lets OnTaskFinished show the repair
                // text.
                isNeedShowRepairText = true;

                if (!string.IsNullOrEmpty(fxProgress))
                {
                    var evt = new PlayFXCmd();
                    evt.fxName = fxProgress;
                    evt.position = GetFXPosition();
                    evt.timeout = GetInteractCount();
                    evt.owner = this;
                    Publish(evt);
                }

                if (!string.IsNullOrEmpty(fxProgressSpell) && spellService.IsSpellRunning(eSpellType.WORK_FAST))
                {
                    var evt = new PlayFXCmd();
                    evt.fxName = fxProgressSpell;
                    evt.position = GetFXPosition();
                    evt.timeout = GetInteractCount();
                    evt.owner = this;
                    Publish(evt);
                }

                var hideMarker = new HideTaskMarkerCmd();
                hideMarker.target = this;
                Publish(hideMarker);

                // Uses the same "above 1" test on interact count as FINISHED and OnTaskProgress,
                // so showing, updating and hiding the progress bar stay paired.
                if (GetInteractCount() > 1f)
                {
                    var evt = new ShowSimplebarCmd();
                    evt.target = this;
                    Publish(evt);
                }

                if (fsm != null)
                {
                    fsm.SendEvent("TASK_RUNNING");
                }

            }
            else if (taskStatus == Task.eTaskStatus.CANCELLED)
            {
                // Cancelling only hides the marker; effects and the progress bar get no command
                // here.
                var hideMarker = new HideTaskMarkerCmd();
                hideMarker.target = this;
                Publish(hideMarker);
            }
            else if (taskStatus == Task.eTaskStatus.FINISHED)
            {
                if (!string.IsNullOrEmpty(fxProgress))
                {
                    var stopFx = new StopFxCmd();
                    stopFx.owner = this;
                    Publish(stopFx);

                }

                if (!string.IsNullOrEmpty(finalSound))
                {
                    // Unlike hitSound, this plays without checking enableSound.
                    SoundManager.GetInstance().PlaySound(finalSound);

                }

                if (!string.IsNullOrEmpty(fxFinished))
                {
                    var evt = new PlayFXCmd();
                    evt.fxName = fxFinished;
                    evt.position = GetFXPosition();
                    evt.owner = this;
                    Publish(evt);
                }

                if (GetInteractCount() > 1f)
                {
                    var evt = new HideSimplebarCmd();
                    evt.target = this;
                    Publish(evt);
                }

                OnTaskFinished();
            }
        }

        /// <summary>
        /// If the cursor still rests on this object after finishing, hover runs again so the hint
        /// reflects the new state.
        /// </summary>
        public virtual void CheckInputEnter()
        {
            var objUnderMouse = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().GetObjectUnderMouse();

            if (objUnderMouse == this.gameObject)
            {
                OnInputEnter();
                Debug.Log("Simulate input entering!");
            }

        }

        public virtual void RemoveFromPath()
        {
            var evt = new PathRemoveObjectLinkCmd();
            evt.target = this.gameObject;
            Publish(evt);
        }

        /// <summary>
        /// Repeats the finish effects and OnTaskFinished without status changes. It sends no
        /// stop-effect or progress-bar commands and does not set isNeedShowRepairText.
        /// </summary>
        public virtual void SimulateTaskComplete()
        {
            var hideHint = new HideHintCmd();
            hideHint.target = this;
            Publish(hideHint);


            var hideOutlineHint = new HideOutlineHintCmd();
            hideOutlineHint.target = this;
            Publish(hideOutlineHint);


            if (!string.IsNullOrEmpty(fxFinished))
            {
                var evt = new PlayFXCmd();
                evt.fxName = fxFinished;
                evt.position = GetFXPosition();
                evt.owner = this;
                Publish(evt);
            }

            if (!string.IsNullOrEmpty(finalSound))
            {
                SoundManager.GetInstance().PlaySound(finalSound);

            }

            OnTaskFinished();

        }

        /// <summary>
        /// Publishes one achievement counter per tag, upper-cased. For example, "wood,stone" gives
        /// TASK_COMPLETED_WOOD and TASK_COMPLETED_STONE. Split keeps spaces, so "wood, stone" gives
        /// "TASK_COMPLETED_ STONE". Score, stars, FSM and goal events follow, then optional path
        /// removal and deactivation, and finally a hover re-check.
        /// </summary>
        public virtual void OnTaskFinished()
        {
            if (config != null)
            {
                var tag = config.GetString("tag", string.Empty);

                if (!string.IsNullOrEmpty(tag))
                {
                    if (tag.IndexOf(',') > -1)
                    {
                        foreach (var str in tag.Split(','))
                        {
                            var achievementEvent = new AchievementCounterEvent();
                            achievementEvent.ev = string.Format("TASK_COMPLETED_{0}", str).ToUpper();
                            achievementEvent.count = 1;

                            Publish(achievementEvent);
                        }
                    }
                    else
                    {
                        var achievementEvent = new AchievementCounterEvent();
                        achievementEvent.ev = string.Format("TASK_COMPLETED_{0}", tag).ToUpper();
                        achievementEvent.count = 1;

                        Publish(achievementEvent);
                    }
                }
            }


            {
                var evt = new PushScoreCmd();
                evt.score = score;
                this.Publish(evt);

                if (starCount > 0)
                {
                    var throwStars = new ThrowStarsCmd();
                    throwStars.position = GetFXPosition();
                    throwStars.count = starCount;
                    this.Publish(throwStars);
                }

                // Marks the task done; ResourceMapEntityFlying reads this to block clicks and
                // report no work.
                isTaskCompleted = true;

                if (fsm != null)
                {
                    fsm.SendEvent("ON_RESOURCE_TASK_FINISHED");
                }

                {
                    var goalEvent = new GoalEventCmd();
                    goalEvent.ev = "TASK_FINISHED";
                    goalEvent.data = new object[] { this.guid };
                    this.Publish(goalEvent);
                }




                if (removeFromPathOnFinished)
                {
                    RemoveFromPath();
                }

                // The object is deactivated before GoalUpdateAttentionCmd is published.
                if (deactivateOnFinished)
                {
                    gameObject.SetActive(false);
                    Publish(new GoalUpdateAttentionCmd());
                }


                // Both the repair effect and the floating text use GetFXPosition, so they appear
                // together at the effect point.
                if (!string.IsNullOrEmpty(repairText) && isNeedShowRepairText)
                {

                    var repairFx = new PlayFXCmd();
                    repairFx.position = GetFXPosition();
                    repairFx.fxName = "fx-repairs";
                    this.Publish(repairFx);

                    var floatText = new ShowFloatText();
                    floatText.position = GetFXPosition();
                    floatText.text = TR._(repairText);
                    this.Publish(floatText);
                }

                CheckInputEnter();

            }
        }



        public float GetInteractCount()
        {
            return interactCount;
        }

        public float GetInteractAction()
        {
            return interactAction;
        }

        public Vector3 GetTaskMarkerPosition()
        {
            return gameObject.transform.TransformPoint(taskMarkerOffset);
        }

        /// <summary>
        /// Any "soundmode" above 0 selects looping; 0 or a negative value plays once.
        /// </summary>
        public eSoundMode GetInteractSoundMode()
        {
            var soundMode = config.GetInt("soundmode", 0);
            return (soundMode > 0) ? (eSoundMode.SOUND_LOOP) : (eSoundMode.SOUND_ONCE);
        }

        public string GetInteractSoundKey()
        {
            return config.GetString("soundkey", string.Empty);
        }

        /// <summary>
        /// Forwards progress to the bar only when interact count is above 1, the same condition
        /// under which RUNNING shows the bar.
        /// </summary>
        public void OnTaskProgress(float progress)
        {
            if (GetInteractCount() > 1f)
            {
                var evt = new ProgressSimplebarCmd();
                evt.target = this;
                evt.progress = progress;
                this.Publish(evt);

            }
        }

        public virtual eHintType GetHintType()
        {
            return hintType;
        }

        public virtual float GetHintScale()
        {
            return hintScale;
        }

        public virtual Vector3 GetOutlineHintPosition()
        {
            return transform.TransformPoint(outlineHintPointOffset);
        }

        /// <summary>
        /// Delegates entirely to TaskService's availability status for this target.
        /// </summary>
        public virtual eAvailableStatus IsOutlineAvailable()
        {
            var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();

            return taskService.GetAvailableStatus(this);
        }
 
    }
}

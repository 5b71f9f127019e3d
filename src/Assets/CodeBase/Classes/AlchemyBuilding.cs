/*
 * Crafting building run by a state machine. WAITING_COMMAND shows the alchemy UI. OnCommand then
 * pays the price and starts PRODUCING, and OnUpdate counts that down while showing progress on a
 * simple bar and on the foundation. At zero, Produce spawns the resource on the foundation and the
 * building moves to WAITING until that spawned object is deactivated, then returns to
 * WAITING_COMMAND. If CheckPathForTarget fails on scene load, the building stays locked behind a
 * block icon until a path-change event passes the check.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using GartaLin.Services;
using GartaLin.Components;

namespace GartaLin.Classes
{
    public class AlchemyBuilding : BaseBuilding
    {
        private SimplebarService simplebarService;

        public string specialSound;
        public string produceSound;
        private AudioPoolable produceSoundInstance;

        public string buttonHeader = string.Empty;

        public Vector3 fxSpellPisionon;
        [UnityEngine.HideInInspector] public Vector3 producePoint;

        public Foundation foundation;
        public SpellService spellService;

	    private TaskService taskService;
	
	    private Transform blockIcon;

        /// <summary>
        /// BROKEN is the value 0, so a new building starts in it until a level increase or scene
        /// load moves it on.
        /// </summary>
        enum eState : int
        {
            BROKEN = 0,
            PRODUCING = 1,
            WAITING = 2,
            WAITING_COMMAND = 3
        }
	
	    private eState state;
	
	    private float currentTime;

        /// <summary>
        /// Accumulates frame time so that "CAN_PRODUCE" is sent to the fsm about once per second
        /// instead of every frame.
        /// </summary>
        private float sendEventTimeout;

        /// <summary>
        /// Set on scene load when the path check fails, and cleared by the first path change that
        /// passes it.
        /// </summary>
        private bool _lockByPath;

        public Resource.eType produceResource;
        public string price;

        /// <summary>
        /// Parsed once in Awake from the price string, then shown and deducted in OnCommand.
        /// </summary>
        private Resource[] parsedPrice;

        /// <summary>
        /// The resource requested in StartProducing; it is spawned when the countdown ends.
        /// </summary>
        private Resource.eType latestCommand;

        /// <summary>
        /// The object returned by foundation.Spawn; while in WAITING, OnUpdate polls whether it is
        /// still active.
        /// </summary>
        private GameObject producedResource;
        /// <summary>
        /// Stays 1 (no speed-up) until KernelLoaded reads the configured value.
        /// </summary>
        private float fastResourcesOutputMultiplier = 1f;

        public Sprite icon;
	
	    public Resource[] GetPrice()
	    {
		    return parsedPrice;
	    }
	
	    public override void Awake ()
	    {
            base.Awake();
            parsedPrice = IniSectionAccessor.ParseString(price);
		    blockIcon = transform.FindChild("block-icon");
		    if (blockIcon != null)
		    {
			    blockIcon.gameObject.SetActive(false);
		    }
		
		    // When no foundation is assigned, the nearest object tagged "Foundation" is used; the
		    // field stays null if none exists.
		    if (foundation == null)
		    {
			    var goFoundation = GameObject.FindGameObjectsWithTag("Foundation")
				    .OrderBy(x => Vector3.Distance(x.transform.position, transform.position))
				    .FirstOrDefault();
			    if (goFoundation != null)
			    {
				    foundation = goFoundation.GetComponent<Foundation>();
			    }
		    }
	    }
	
	    public override void LoadConfig()
	    {
		    base.LoadConfig();
		    // Forced after the base config load, so the building has a single level.
		    maxLevel = 1;
	    }
	
	    public override void OnInputExit()
	    {
		    // At level 1, hover exit and enter are swallowed so the base highlight does not react.
		    if (level == 1 )
			    return;
		    base.OnInputExit();
	    }
	
	    public override void OnInputEnter()
	    {
		    if (level == 1 )
			    return;
		    base.OnInputEnter();
	    }
	
	    public bool IsWaitingCommand()
	    {
		    return state == eState.WAITING_COMMAND;
	    }
	
	    protected override void OnPathChanged(EventPathChanged ev)
	    {
		    base.OnPathChanged(ev);
		    // The unlock happens only for a building locked on load, and only once the new path
		    // reaches it.
		    if (_lockByPath && CheckPathForTarget())
		    {
			    _lockByPath = false;
			    if (blockIcon != null)
			    {
				    blockIcon.gameObject.SetActive(false);
			    }
			    StartWaitingCommand();
		    }
	    }
	
	    public void StartWaitingCommand()
	    {
		    // Publishing ShowUIAlchemyCmd with this building as target lets the UI call OnCommand
		    // later.
		    state = eState.WAITING_COMMAND;
		
		    var cmd = new ShowUIAlchemyCmd();
		    cmd.target = this;
		    Publish(cmd);
	    }
	
	    public void StartWaiting()
	    {
            var stopCmd = new StopFxCmd();
            stopCmd.owner = this; 
            Publish(stopCmd);

            state = eState.WAITING;
		
		    var hideSimplebarCmd = new HideSimplebarCmd();
		    hideSimplebarCmd.target = this;
		    Publish(hideSimplebarCmd);
            SetState(1);
	    }
	
	    public void StartProducing(Resource.eType resourceType)
	    {

            if (!string.IsNullOrEmpty(produceSound))
                produceSoundInstance = SoundManager.GetInstance().PlaySound(produceSound, true);

		    latestCommand = resourceType;
		    var cmd = new HideUIAlchemyCmd();
		    cmd.target = this;
		    Publish(cmd);
		
		    Publish(new HideHintCmd());

		    state = eState.PRODUCING;
		
		    simplebarService.Show(this);
		    // The timer starts at restoreTime and is halved with SPEED_CRAFT equipment; for
		    // example, a 10 s craft takes 5 s.
		    currentTime = restoreTime;
            var equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();
            var equipment = equipmentService.GetCurrentEquipment();
            if (equipment == EquipmentService.eEquipmentType.SPEED_CRAFT)
                currentTime /= 2f;

            SetState(2);
            var cmdfx = new PlayFXCmd();
            cmdfx.fxName = fxProgress;
            cmdfx.position = GetFXPosition();
            cmdfx.owner = this;
            Publish(cmdfx);
        }

        public override void OnSceneLoaded()
	    {
            base.OnSceneLoaded();
		    // Level 0 means not yet built; the state stays BROKEN until OnLevelIncrease starts
		    // waiting for a command.
		    if (level > 0)
		    {
			    if (CheckPathForTarget())
			    {
				    StartWaitingCommand();
			    }
			    else
			    {
				    _lockByPath = true;
				    if (blockIcon != null)
				    {
					    blockIcon.gameObject.SetActive(true);
				    }
			    }
		    }
		    // Resolved here; OnUpdate queries it while producing.
		    taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();	
	    }
	
	    public override void KernelLoaded()
	    {
            base.KernelLoaded();
            // Resolved here rather than in Awake; StartProducing and OnUpdate need the simple bar
            // service.
            simplebarService = uFrame.Kernel.uFrameKernel.Container.Resolve<SimplebarService>();
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<SpellService>();
		    fastResourcesOutputMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1f);
            // Listen kernel
            this.OnEvent<OnSpellStartedEvent>()
                .Subscribe( (mEvent) =>
                {
			        if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
			        {
				        var cmdfx = new PlayFXCmd();
				        cmdfx.fxName = "fx-resources-fast";
				        // When fxSpellPisionon has a squared length under 0.01 (a length under
				        // 0.1), the effect is placed half a unit above the building.
				        cmdfx.position = transform.position + (fxSpellPisionon.sqrMagnitude < 0.01f ? Vector3.up/2f : fxSpellPisionon);
				        cmdfx.owner = this;
				        // A timeout of 0 is used because the effect is removed by the matching
				        // spell-stopped handler.
				        cmdfx.timeout = 0;
				        Publish(cmdfx);
			        }
                });
            // Listen kernel
            this.OnEvent<OnSpellStoppedEvent>()
                .Subscribe((mEvent) =>
                {
			        if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
			        {
				        var cmdfx = new StopFxCmd();
				        cmdfx.owner = this;
				        Publish(cmdfx);
			        }
                });
	    }
	
	    public override void OnLevelIncrease()
	    {
		    base.OnLevelIncrease();
		    if (state == eState.BROKEN)
		    {
			    StartWaitingCommand();
		    }

	    }

        public override Resource[] GetWillProduce()
	    {
		    // Both return empty arrays.
		    return new Resource[0];
	    }
	
	    public override Resource[] GetProduce()
	    {
		    return new Resource[0];
	    }

        public virtual void Produce(Resource.eType resourceType)
	    {
		    if ( foundation != null )
		    {
			    if (!string.IsNullOrEmpty(specialSound))
			    {
				    SoundManager.GetInstance().PlaySound(transform.position , specialSound);
			    }

			    // Spawns one unit of the requested resource and resets the foundation's progress
			    // display to 0.
			    producedResource = foundation.Spawn(resourceType, 1);
			    foundation.SetState(0f);

                if (produceSoundInstance != null)
		                {
		                    produceSoundInstance.Stop();
		                    produceSoundInstance = null;
		                }

			    var cmdAchievement = new AchievementCounterEvent();
			    cmdAchievement.count = 1;
			    cmdAchievement.ev = "CRAFT";
			    Publish(cmdAchievement);
			    StartWaiting();
		    }
		    else
		    {
			    // Without a foundation nothing is spawned and the countdown is reset to a full
			    // restoreTime.
			    currentTime = restoreTime;
		    }
	    }
	
	    public void OnCommand()
	    {
		    if (state == eState.WAITING_COMMAND)
		    {
			    // Show floating price
			    var showFloatingPrice = new ShowFloatResources();
			    // The price is shown as red floating amounts with a "-" prefix at the progress
			    // bar, then removed through ResourceManager before production starts.
			    showFloatingPrice.resources = parsedPrice;
			    showFloatingPrice.color = Color.red;
			    showFloatingPrice.position = GetProgressBarPosition();
			    showFloatingPrice.prefix = "-";
			    Publish(showFloatingPrice);

			    uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().PopResources(parsedPrice);

			    StartProducing(produceResource);
		    }
	    }
	
	    public override void OnUpdate()
	    {
		    base.OnUpdate();
		    sendEventTimeout += Time.deltaTime;
		    if ( sendEventTimeout > 1.0f )
		    {
			    sendEventTimeout = 0;
			    // Sent only while producing, at most about once per second because of the
			    // accumulator above.
			    if (fsm != null && state == eState.PRODUCING)
			    {
				    fsm.SendEvent("CAN_PRODUCE");
			    }
		    }
		
		    if (state == eState.PRODUCING)
		    {
			    // The countdown is paused while the task service holds a task targeting this
			    // building.
			    if (taskService.GetTaskForTarget(this) == null)
			    {
				    if (spellService != null && spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT))
				    {
					    // With the fast-output spell running, time drains faster; a multiplier of
					    // 2 turns a 10 s craft into 5 s.
					    currentTime -= Time.deltaTime * fastResourcesOutputMultiplier;
				    }
				    else
				    {
					    currentTime -= Time.deltaTime;
				    }
				    // The progress fraction grows from 0 to 1; with restoreTime 10 and currentTime
				    // 4 it is 0.6, and both the bar and the foundation show it.
				    simplebarService.UpdateProgress(this, 1 - currentTime/restoreTime);
				    foundation.SetState(1 - currentTime / restoreTime);
				    if (currentTime <= 0)
				    {
					    Produce(latestCommand);
					    StartWaiting();
				    }
			    }
		    }

            // Once the spawned resource object goes inactive, the building offers the UI again and
            // turns off the foundation effect.
            if ( state == eState.WAITING && !producedResource.gameObject.activeSelf )
            {
                StartWaitingCommand();
                foundation.toggleFx(false);
            }
	    }
    }
}

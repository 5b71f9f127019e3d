using System;
using System.Linq;
using UnityEngine;
using uFrame.Kernel;
using UniRx;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public class RadioTower : BaseBuilding
    {
        private SimplebarService simplebarService;
        public string specialSound;
        public UnityEngine.Vector3 fxSpellPisionon;
        public Foundation foundation;
        public GartaLin.Services.SpellService spellService;
        [UnityEngine.HideInInspector]
        public UnityEngine.Vector3 producePoint;
        TaskService taskService;
        UnityEngine.Transform blockIcon;

        private eState state;
        private float currentTime;
        private float sendEventTimeout;
        private bool _lockByPath;
        private float fastResourcesOutputMultiplier = 1f;

        public override void Awake()
        {
            base.Awake();

            //получить иконку блокировки
            blockIcon = transform.FindChild("block-icon");
            if (blockIcon != null)
            {
                blockIcon.gameObject.SetActive(false);
            }

            if (foundation == null)
            {
                GameObject foundationgo = UnityEngine.GameObject.FindGameObjectsWithTag("Foundation")
                                        .OrderBy(x => UnityEngine.Vector3.Distance(x.transform.position, transform.position)).FirstOrDefault();
                if (foundationgo != null)
                {
                    foundation = foundationgo.GetComponent<Foundation>();
                }
            }
        }

        protected override void OnPathChanged(EventPathChanged ev)
        {
            base.OnPathChanged(ev);

            if (_lockByPath && CheckPathForTarget())
            {
                _lockByPath = false;

                if (blockIcon != null)
                {
                    blockIcon.gameObject.SetActive(false);
                }

                StartProducing();
            }
        }
        public override void OnSceneLoaded()
        {
            base.OnSceneLoaded();

            if (level > 0)
            {
                if (CheckPathForTarget())
                {
                    StartProducing();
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

            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            simplebarService = uFrame.Kernel.uFrameKernel.Container.Resolve<SimplebarService>();
            spellService = uFrame.Kernel.uFrameKernel.Container.Resolve<GartaLin.Services.SpellService>();
            
            fastResourcesOutputMultiplier = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1f);

            this.OnEvent<OnSpellStartedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    PlayFXCmd cmdPlayFX = new PlayFXCmd();
                    cmdPlayFX.fxName = "fx-resources-fast";
                    cmdPlayFX.position = transform.position + (fxSpellPisionon.sqrMagnitude < 0.01f ? UnityEngine.Vector3.up / 2f : fxSpellPisionon);
                    cmdPlayFX.owner = this;
                    cmdPlayFX.timeout = 0;
                    Publish(cmdPlayFX);
                }
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.FAST_RESOURCES_OUTPUT)
                {
                    StopFxCmd cmd = new StopFxCmd();
                    cmd.owner = this;
                    Publish(cmd);
                }
            });
        }
        public override void OnLevelIncrease()
        {
            base.OnLevelIncrease();

            if (state == eState.BROKEN)
            {
                StartProducing();
            }
        }

        enum eState
        {
            //Broken - сломанная
            //Producing - производит ресурс
            //Waiting - ждет пока заберут ресурс
            //WaitingCommand - произведенный ресурс лежит и ждет нажатия на кнопки выбора
            BROKEN,
            PRODUCING,
            WAITING,
            WAITING_COMMAND
        }

        public virtual void StartProducing()
        {
            state = eState.PRODUCING;
            simplebarService.Show(this);
        }

        public override void LevelUp()
        {
            base.LevelUp();
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
        }

        public override Resource[] GetWillProduce()
        {
            return new Resource[] { };
        }

        public override Resource[] GetProduce()
        {
            return new Resource[] { };
        }

        /// <summary>
        /// Make production if foundation is set and produce array is not empty
        /// </summary>
        public virtual void Produce(Resource.eType resourceType)
        {
            if (foundation != null && produce != null && produce.Length > 0)
            {
                if (!string.IsNullOrEmpty(specialSound))
                {
                    SoundManager.GetInstance().PlaySound(transform.position, specialSound);
                }
                state = eState.WAITING;
                foundation.Spawn(resourceType, produce[0].Count);
                foundation.SetState(0);
            }
            else
            {
                currentTime = restoreTime;
            }
        }
        public void OnCommand(Resource.eType resourceType)
        {
            if (state == eState.WAITING_COMMAND)
            {
                //refresh colliders
                InputHitObjectEvent ev = new InputHitObjectEvent();
                ev.gameObject = gameObject;
                ev.inputType = eInputType.NORMAL;
                Publish(ev);

                //spawn other resources
                Produce(resourceType);

                //hide ui
                HideUIRadioCmd cmdHide = new HideUIRadioCmd();
                cmdHide.target = this;
                Publish(cmdHide);

                state = eState.WAITING;

                //нужен только 2, потому что переключение между idle и produced авоматическое
                SetState(2);

                UserProfile userProfile = UserProfileManager.GetInstance().GetCurrentProfile();

                userProfile.storage[resourceType.ToString()] = true;
              
                if (userProfile.GetStorageBool(Resource.eType.FOOD.ToString()) &&
                    userProfile.GetStorageBool(Resource.eType.MATERIALS.ToString()) &&
                    userProfile.GetStorageBool(Resource.eType.GOLD.ToString()))
                {
                   //achievement radio tower все ресурсы
                   AchievementCounterEvent evAllResources = new AchievementCounterEvent();
                   evAllResources.ev = "RADIO_TOWER_USE_ALL_RESOURCES";
                   evAllResources.count = 1;
                   Publish(evAllResources);
                }

                //achievement radio tower
                AchievementCounterEvent evUse = new AchievementCounterEvent();
                evUse.ev = "RADIO_TOWER_USE";
                evUse.count = 1;
                Publish(evUse);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            sendEventTimeout += UnityEngine.Time.deltaTime;

            if (sendEventTimeout > 1.0f)
            {
                sendEventTimeout = 0.0f;

                if (fsm != null)
                {
                    //из-за задержек при переключении состояний, иногда PlayMaker не успевает перейти в нужное состояние, 
                    //нужна гарантия что он отработает, если не сейчас, то через секунду 
                    if (state == eState.PRODUCING)
                    {
                        fsm.SendEvent("CAN_PRODUCE");
                    }
                }
            }

            if (state == eState.PRODUCING && taskService.GetTaskForTarget(this) == null)
            {
                if (spellService != null && spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT))
                {
                    currentTime -= UnityEngine.Time.deltaTime * fastResourcesOutputMultiplier;
                }
                else
                {
                    currentTime -= UnityEngine.Time.deltaTime;
                }

                simplebarService.UpdateProgress(this, 1f - currentTime / restoreTime);
                foundation.SetState(1f - currentTime / restoreTime);

                if (currentTime <= 0)
                {
                    ShowUIRadioCmd cmd = new ShowUIRadioCmd();
                    cmd.target = this;
                    Publish(cmd);

                    state = eState.WAITING_COMMAND;

                    HideSimplebarCmd hideSimplebarCmd = new HideSimplebarCmd();
                    hideSimplebarCmd.target = this;
                    Publish(hideSimplebarCmd);

                    SetState(1);

                    SoundManager.GetInstance().PlaySound("radio_tower_ready");
                }
            }

            if (state == eState.WAITING && foundation.isEmpty())
            {
                currentTime = restoreTime;

                StartProducing();

                foundation.toggleFx(false);
            }
        }
    }
}

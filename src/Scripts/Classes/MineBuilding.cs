/*
 * Holds three map entities that gate input on how many uses are left. MineBuilding is worked count
 * times, and its stack is the first produce entry multiplied by count. After the last use it shows
 * its empty child state and ignores input. MineProducingBuilding spawns a resource pickup next to
 * itself after each finished task and refuses new work while that pickup is still active; after
 * its last use it shows its depleted child state. NPCCharacterEntity raises an internal level
 * after each finished task and reloads its config under a key built from that level.
 */
using UnityEngine;
using GartaLin.Services;
using GartaLin.Interfaces;

namespace GartaLin.Classes
{
    public class MineBuilding : ResourceMapEntity
    {
        enum eState
        {
            NONEMPTY, EMPTY
        }

        private Transform[] stateTransforms;
        /// <summary>
        /// Starts as NONEMPTY, the first enum member.
        /// </summary>
        private eState currentState;
        public bool isInvisibleInteract = true;
        public int count = 2;

        public override void Awake()
        {
            base.Awake();
            this.removeFromPathOnFinished = false;
            this.deactivateOnFinished = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.InitializeStates();
            // Child 1 is the full look and child 0 the empty look, as OnTaskFinished switches to
            // 0.
            SetState(1);
        }

        public virtual void SetState(int idx)
        {
            // Activates only child idx; an idx outside the array hides every child.
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public virtual void InitializeStates()
        {
            // Every direct child becomes a state in hierarchy order, all hidden until SetState
            // picks one.
            this.stateTransforms = new Transform[this.transform.childCount];
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                this.stateTransforms[i] = this.transform.GetChild(i);
                this.stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public override void OnInputEnter()
        {
            if (currentState == eState.NONEMPTY)
            {
                base.OnInputEnter();
            }
        }

        public override void OnInputExit()
        {
            if (currentState == eState.NONEMPTY)
            {
                base.OnInputExit();
            }
        }

        public override void OnInputDown()
        {
            if (currentState == eState.NONEMPTY)
            {
                base.OnInputDown();
            }
        }

        public override Resource[] GetStack()
        {
            if (this.produce.Length > 0)
            {
                // E.g., a first produce entry of 5 with count 2 yields a single stack of 10 of
                // that type.
                return new Resource[1] { new Resource(this.produce[0].Type, this.produce[0].Count * this.count) };
            }
            else
            {
                return base.GetStack();
            }
        }

        /// <summary>
        /// base.OnTaskFinished runs only on the use that empties the mine, so earlier completions
        /// just lower count. The flags set in Awake keep it active and on the path afterwards.
        /// </summary>
        public override void OnTaskFinished()
        {
            this.count--;
            if (this.count == 0)
            {
                this.currentState = eState.EMPTY;
                SetState(0);
                base.OnTaskFinished();
                // DontRequireReceiver means no error is logged when nothing handles the message.
                this.gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class MineProducingBuilding : ResourceMapEntity
    {
        public bool giveToolbox = false;
        private EquipmentService equipmentService;
        private Transform[] stateTransforms;

        [UnityEngine.HideInInspector]
        public Vector3 producePoint;
        public int count = 3;
        private GameObject producedResource;

        public override void Awake()
        {
            base.Awake();
            deactivateOnFinished = false;
            removeFromPathOnFinished = false;
        }

        public virtual void InitializeStates()
        {
            this.stateTransforms = new Transform[this.transform.childCount];
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                this.stateTransforms[i] = this.transform.GetChild(i);
                this.stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.equipmentService = uFrame.Kernel.uFrameKernel.Container.Resolve<EquipmentService>();
            InitializeStates();
            SetState(0);
        }

        public override void OnInputEnter()
        {
            // Highlighting is offered only when no spawned pickup is waiting and uses remain.
            if ((producedResource == null || !producedResource.gameObject.activeSelf) && count > 0)
            {
                base.OnInputEnter();
            }
        }

        public override bool IsWorkAvailable()
        {
            if (this.count <= 0)
            {
                return false;
            }
            else
            {
                return base.IsWorkAvailable();
            }
        }

        public override void OnInputDown()
        {
            if (count > 0)
            {
                // While the previous pickup is still active, a click publishes ShowArrowCmd
                // pointing at it instead of starting work.
                if (producedResource == null || !producedResource.gameObject.activeSelf)
                {
                    if (IsWorkAvailable())
                    {
                        base.OnInputDown();
                    }
                }
                else
                {
                    var cmd = new ShowArrowCmd();
                    cmd.target = producedResource.GetComponent<IHintable>();
                    Publish(cmd);
                }
            }
        }

        public override Resource[] GetProduce()
        {
            // Returns no resources; this building's output is the pickup created in
            // OnTaskFinished.
            return new Resource[0];
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            if (this.produce != null && this.produce.Length > 0)
            {
                // FOOD is only a starting value; both branches below replace it.
                var type = Resource.eType.FOOD;
                var achievementEvent = new AchievementCounterEvent();

                achievementEvent.count = 1;
                achievementEvent.ev = "DOG_BARRIER";
                Publish(achievementEvent);

                if (this.produce[0].Type == Resource.eType.SECRET)
                {
                    var rmanager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
                    // A SECRET produce entry is turned into a concrete type chosen by
                    // ResourceManager.
                    type = rmanager.GetSecretResourceType();
                }
                else
                {
                    type = this.produce[0].Type;
                }

                // Uses are counted down only when a produce entry exists.
                this.count--;
                if (giveToolbox == true)
                {
                    this.producedResource = Spawn(Resource.eType.UPGRADE, 1);
                }
                else
                {
                    // Spawns 3 units normally and 5 with COOL_DOG equipment, which Spawn maps to
                    // the "_very_big" prefab.
                    this.producedResource = Spawn(type, 3 + ((this.equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.COOL_DOG) ? 2 : 0));
                }

                if (count <= 0)
                {
                    SetState(1);
                }
            }
        }

        public virtual GameObject Spawn(Resource.eType type, int count)
        {
            // The prefab name is the lowercased type name plus a size suffix: none for 1,
            // "_middle" for 2, "_big" for 3, and "_very_big" otherwise. E.g., FOOD with 3 loads
            // "SimpleResources/food_big".
            string prefebName = type.ToString().ToLower();
            if (count == 1)
            {
            }
            else
            if (count == 2)
            {
                prefebName += "_middle";
            }
            else
            if (count == 3)
            {
                prefebName += "_big";
            }
            else
            {
                prefebName += "_very_big";
            }

            var resource = Instantiate(Resources.Load("SimpleResources/" + prefebName)) as GameObject;
            // Sent without DontRequireReceiver, so Unity logs an error if the prefab has no
            // handler.
            resource.SendMessage("OnSceneLoaded");
            resource.transform.parent = this.transform.parent;
            // producePoint is an offset from this building, hidden in the inspector.
            resource.transform.position = this.transform.position + producePoint;
            iTween.PunchScale(resource, iTween.Hash("amount", Vector3.one * 0.3f));
            resource.gameObject.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);

            var cmd = new PlayFXCmd();
            cmd.fxName = "fx-barrier-small-fin";
            cmd.position = this.transform.position;
            Publish(cmd);

            return resource;
        }
    }

    public class NPCCharacterEntity : BaseEnemy
    {
        public bool disableOnInteract = true;
        /// <summary>
        /// Starts at 0 and rises by one after every finished task.
        /// </summary>
        private int level;

        public override void Awake()
        {
            base.Awake();
            this.gameObject.AddComponent<CharacterEntity>();
            this.punchScaleOnClick = false;
            this.deactivateOnFinished = false;
            this.removeFromPathOnFinished = false;
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            if (this.disableOnInteract)
            {
                Disable();
            }

            this.level++;
            // _config is cleared before LoadConfig, and GetConfigKey now yields the next level's
            // key, e.g., id + "__1" after the first task.
            _config = null;
            LoadConfig();
            Publish(new GoalUpdateAttentionCmd());
        }

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // overrideLevel 2 gives id + "__2"; the default -1 uses the current level.
            return this.id + "__" + (overrideLevel > -1 ? overrideLevel : level);
        }
    }
}

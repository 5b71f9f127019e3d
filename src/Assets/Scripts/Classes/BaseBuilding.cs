/*
 * Runs a building that advances through child-object states by level, shows upgrade markers, and
 * plays a star badge animation after each level-up. A click pays GetRequire up front and starts a
 * three-second progress bar that OnUpdate advances. When the bar expires, OnUpdate calls
 * SimulateTaskComplete. OnTaskFinished publishes achievement, score and goal events and calls
 * LevelUp. A later click during the countdown cancels it and refunds the cached payment. Resource
 * and path change events refresh the marker visibility and the one-time BUILDING_AVAILABLE signal
 * to the state machine.
 */
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.IOC;
using System.Collections;
using System;
using System.Collections.Generic;
using UniRx;

namespace GartaLin.Classes
{
    public class BaseBuilding : ResourceMapEntity
    {

        /// <summary>
        /// Badge shown after an upgrade; its children are looked up by the names star1..starN and
        /// faded together with it.
        /// </summary>
        public SpriteRenderer levelUpdatepriteRenderer;
        public int level;
        /// <summary>
        /// Star sprites keyed by child name and filled in Awake; two children with the same name
        /// would make Dictionary.Add throw.
        /// </summary>
        protected Dictionary<string, SpriteRenderer> starsSpriteRenderers = new Dictionary<string, SpriteRenderer>();
        /// <summary>
        /// Starts at 4 and is replaced in LoadConfig by the level settings value, which defaults to
        /// 3.
        /// </summary>
        protected int maxLevel = 4;
        /// <summary>
        /// Every direct child, indexed by level; SetState shows only the child at that index.
        /// </summary>
        private Transform[] stateTransforms;
        private Transform upgradeMarkerEnabled;
        private Transform upgradeMarkerDisabled;

        public string buildSound;
        public string upSound;

        /// <summary>
        /// Alternative price of one UPGRADE resource, used in place of the configured requirement
        /// for upgrades past level 0 when the player has it.
        /// </summary>
        private Resource[] toolboxUpgradePrice = new Resource[] {
            new Resource(Resource.eType.UPGRADE, 1)
        };

        public override void Awake()
        {
            base.Awake();
            upgradeMarkerEnabled = transform.FindChild("upgrade-marker-enabled");
            upgradeMarkerDisabled = transform.FindChild("upgrade-marker-disabled");
            // Both markers start hidden, and they are toggled only when both children exist.
            if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null)
            {
                upgradeMarkerDisabled.gameObject.SetActive(false);
                upgradeMarkerEnabled.gameObject.SetActive(false);
            }
            // Any resource change re-evaluates the markers, the one-time availability event and
            // the hover price check.
            this.OnEvent<EventResourcesChanged>().Subscribe(x => {
                    CheckIsAvailable();
                    SendAvalibleMessage();
                    CheckPriceChanged();
                }
            );

            this.OnEvent<EventPathChanged>().Subscribe(OnPathChanged);
            if (levelUpdatepriteRenderer != null)
            {
                // The badge and each star start fully transparent on the SpriteUI sorting layer;
                // each star is moved 0.1 along -z so it sits in front of the badge.
                var color = levelUpdatepriteRenderer.color;
                color.a = 0;
                levelUpdatepriteRenderer.color = color;
                levelUpdatepriteRenderer.sortingLayerID = SortingLayer.NameToID("SpriteUI");
                for (int i = 0; i < levelUpdatepriteRenderer.transform.childCount; i++)
                {
                    Transform child = levelUpdatepriteRenderer.transform.GetChild(i);
                    starsSpriteRenderers.Add(child.name, child.GetComponent<SpriteRenderer>());
                    SpriteRenderer starSpriteRenderer = child.GetComponent<SpriteRenderer>();
                    starSpriteRenderer.sortingLayerID = SortingLayer.NameToID("SpriteUI");

                    child.localPosition += Vector3.back * 0.1f;
                    var starColor = starsSpriteRenderers[child.name].color;
                    starColor.a = 0;
                    starsSpriteRenderers[child.name].color = starColor;
                }
            }
        }

        public override bool CanOrderTask()
        {
            return false;
        }

        /// <summary>
        /// The hint stays hidden while an upgrade countdown is running.
        /// </summary>
        protected override bool IsNeedShowHint()  {
            return !_upgradeState;
        }

        public void CheckPriceChanged() {
            // Re-runs CheckInputEnter only while the cursor is over this building and the toolbox
            // price is affordable.
            if (container.Resolve<InputService>().GetObjectUnderMouse() == gameObject && resourceManager != null && resourceManager.HasResources(toolboxUpgradePrice))  
                CheckInputEnter();
        }

        protected virtual void OnPathChanged(EventPathChanged ev) {
            SendAvalibleMessage();
        }

        public override void Update()  {
            base.Update();
        }

        public override void OnUpdate() {
            base.OnUpdate();
            
            // Upgrade countdown: _upgradeTimeout starts at 3 and progress is 1 - t/3, so 1.5 s
            // left gives 0.5. At zero the bar and smoke are removed and the task is completed.
            if (_upgradeState) {
                if (_upgradeTimeout <= 0) {
                    var hideUpgradeBarCmd = new HideUpgradeBarCmd();
                    hideUpgradeBarCmd.target = this;
                    Publish(hideUpgradeBarCmd);
                    _upgradeState = false;

                    var stopFxEvent = new StopFxCmd();
                    stopFxEvent.owner = this;
                    Publish(stopFxEvent);
                    SimulateTaskComplete();
                } else {
                    _upgradeTimeout -= Time.deltaTime;
                    var progressUpgradeBarCmd = new ProgressUpgradeBarCmd();
                    progressUpgradeBarCmd.target = this;
                    progressUpgradeBarCmd.progress = 1 - _upgradeTimeout / 3f;
                    Publish(progressUpgradeBarCmd);
                }
            }
        }

        private bool isEventSended;
        private float checkSendDelay;
        private ResourceManager resourceManager;
        /// <summary>
        /// Sends BUILDING_AVAILABLE at most once per instance. It requires the kernel to be loaded,
        /// the full requirement to be affordable, and the building to be reachable from the main
        /// building; until all three hold, it is retried on each resource or path change.
        /// </summary>
        void SendAvalibleMessage()  {
            if (isEventSended || fsm == null)
                return;

            if (!uFrame.Kernel.uFrameKernel.IsKernelLoaded)
                return;

            if (container.Resolve<ResourceManager>().HasResources(require) && CheckPathForTarget())
            {
                fsm.SendEvent("BUILDING_AVAILABLE");
                isEventSended = true;
            }
        }

        public bool CheckPathForTarget() {
            // The main building counts as reachable from itself. For any other building a path
            // request is published and its result is read straight after Publish, so a handler
            // must fill it in during that call.
            var main = FindObjectOfType<MainBuilding>().gameObject;
            if (main == gameObject)
                return true;
            var request = new PathRequestValidAndUnblocked()
            {
                from = main,
                to = gameObject,
            };
            Publish(request);
            return request.result;
        }

        void CheckIsAvailable() {
            var resourceManager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
            // The building counts as available if either the configured requirement or the
            // one-unit toolbox price is affordable.
            SetIsAvailable(resourceManager.HasResources(require) || resourceManager.HasResources(toolboxUpgradePrice));
        }

        public virtual void SetIsAvailable(bool flag)
        {
            if (upgradeMarkerDisabled != null && upgradeMarkerEnabled != null)
            {
                // At or above maxLevel both markers stay hidden, whatever the flag.
                upgradeMarkerEnabled.gameObject.SetActive(flag && level < maxLevel);
                upgradeMarkerDisabled.gameObject.SetActive(!flag && level < maxLevel);
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // Order matters: states must be collected before OnLevelInitialize shows the one for
            // the current level. resourceManager is assigned last, so until then GetRequire
            // ignores the toolbox price.
            InitializeStates();
            OnLevelInitialize();
            CheckIsAvailable();
            resourceManager = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>();
        }


        public virtual void InitializeStates()
        {
            // Each direct child is treated as a level state and hidden here.
            stateTransforms = new Transform[transform.childCount];
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i] = transform.GetChild(i);
                stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public virtual void SetState(int idx)
        {
            // An index outside 0..childCount-1 hides every state.
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public virtual void OnLevelInitialize()
        {
            SetState(level);
        }

        public virtual void OnLevelIncrease()
        {
            SetState(level);
        }

        public virtual void LevelUp()
        {
            // At level 0 this completion is the initial build, so the build sound plays; later
            // levels play the upgrade sound. Empty sound fields fall back to fixed clip names.
            if (level == 0)
            {
                string soundBuild = !string.IsNullOrEmpty(buildSound) ? buildSound : "build_complete";
                SoundManager.GetInstance().PlaySound(transform.position, soundBuild, false);
            }
            else
            {
                string soundUp = !string.IsNullOrEmpty(upSound) ? upSound : "build_up";
                SoundManager.GetInstance().PlaySound(transform.position, soundUp, false);
            }
            // level is raised before the config reset and reload, so GetConfigKey and the maxLevel
            // check in LoadConfig use the new level.
            level++;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
            CheckIsAvailable();
            if (levelUpdatepriteRenderer != null && level != 0)
            {
                levelUpdatepriteRenderer.gameObject.SetActive(true);
                StartCoroutine(LevelUpdradeAnimation());
            }
        }

        /// <summary>
        /// Fades the badge in over about 0.5 s, because time grows by twice deltaTime, holds it for
        /// 1 s, then fades it out over about 0.5 s. Stars star1 through starN, where N is the
        /// current level, fade along with it, and any missing keys are skipped.
        /// </summary>
        private IEnumerator LevelUpdradeAnimation()
        {
            var playFXEvent = new PlayFXCmd();
            playFXEvent.position = levelUpdatepriteRenderer.transform.position;
            playFXEvent.fxName = "fx-build-up";
            Publish(playFXEvent);
            var color = levelUpdatepriteRenderer.color;
            float time = 0;
            while (time <= 1)
            {
                time += Time.deltaTime * 2;
                color.a = Mathf.Clamp01(time);
                levelUpdatepriteRenderer.color = color;
                for (int i = 1; i <= level; i++)
                {
                    string key = "star" + i;
                    if (starsSpriteRenderers.ContainsKey(key))
                    {
                        Color tmpColor = starsSpriteRenderers[key].color;
                        tmpColor.a = time;
                        starsSpriteRenderers[key].color = tmpColor;
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(1);

            time = 0;
            while (time <= 1)
            {
                time += Time.deltaTime*2;
                color.a = Mathf.Clamp01(1 - time);
                levelUpdatepriteRenderer.color = color;
                for (int i = 1; i <= level; i++)
                {
                    string key = "star" + i;
                    if (starsSpriteRenderers.ContainsKey(key))
                    {
                        Color tmpColor = starsSpriteRenderers[key].color;
                        tmpColor.a = 1 - time;
                        starsSpriteRenderers[key].color = tmpColor;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // The key is the id, two underscores and the level, so level 2 gives the id followed
            // by __2. An overrideLevel of 0 or more selects another level's section.
            return id + "__" + (overrideLevel > -1 ? overrideLevel : level);
        }

        public void ResetConfig() {
            _config = null;
        }

        public override void OnTaskStatus(Task.eTaskStatus taskStatus) {
            base.OnTaskStatus(taskStatus);
        }

        public override void OnTaskFinished()
        {
            if (level == 0)
            {
                var ev = new AchievementCounterEvent();
                ev.ev = "BUILDING_COMPLETE";
                Publish(ev);

            }
            else
            {
                var ev = new AchievementCounterEvent();
                ev.ev = "BUILDING_UPGRADE";
                Publish(ev);
            }
            var pushScore = new PushScoreCmd();
            pushScore.score = score;
            Publish(pushScore);
            var buildingBuildedEvent = new GoalEventCmd();
            // This uses the level before LevelUp, so finishing the initial build sends
            // TASK_FINISHED_0 with the building's guid.
            buildingBuildedEvent.ev = "TASK_FINISHED_" + level;
            buildingBuildedEvent.data = new object[]{guid};
            Publish(buildingBuildedEvent);
            LevelUp();
            CheckInputEnter();
            // Once the top level is reached, the hint is switched off.
            if (level >= maxLevel)
            {
                hintType = eHintType.NONE;
            }
        }
        public override void LoadConfig()
        {
            base.LoadConfig();
            // maxLevel is read per id from the level settings, defaulting to 3. At exactly that
            // level nothing is produced and no hint is shown; otherwise willProduce holds the
            // produce entry of the next level's section.
            maxLevel = container.Resolve<LevelSettingsService>().maxLevelConfig.GetInt(id, 3);
            if (level == maxLevel)
            {
                willProduce = new Resource[0];
                hintType = eHintType.NONE;
            }
            else
            {
                willProduce =
                    ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey(level + 1)).GetResources("produce");
            }
        }

        public override Resource[] GetRequire()
        {
            // Above level 0 with the toolbox price affordable, an upgrade costs one UPGRADE
            // resource. The initial build always uses the configured requirement, and a building
            // at max level requires nothing.
            if(level < maxLevel)
            {
                if(level > 0 && resourceManager != null)
                {
                    if (resourceManager.HasResources(toolboxUpgradePrice))
                        return toolboxUpgradePrice;
                    else
                        return base.GetRequire();
                }
                else
                {
                    return base.GetRequire();
                }
            }
            return new Resource[0];
        }

        public override bool IsWorkAvailable()
        {
            return ( level < maxLevel && base.IsWorkAvailable() );
        }

        public override void OnInputDownAlternate() {
            base.OnInputDownAlternate();
            // Cancelling only acts during a countdown: it stops the smoke, hides the bar and
            // pushes the cached resources back.
            if (_upgradeState) {
                _upgradeState = false;
                var stopFxEvent = new StopFxCmd();
                stopFxEvent.owner = this;
                Publish(stopFxEvent);
                var hideUpgradeBarCmd = new HideUpgradeBarCmd();
                hideUpgradeBarCmd.target = this;
                Publish(hideUpgradeBarCmd);
                var pushResourcesEvent = new PushResourcesCmd();
                pushResourcesEvent.resources = _upgradeCatchedResources;
                Publish(pushResourcesEvent);
                CheckInputEnter();
            }
        }

        private bool _upgradeState;
        private float _upgradeTimeout;
        private Resource[] _upgradeCatchedResources;
        public override void OnInputDown() {
            // A first click on a building with work available pushes the task and starts the
            // countdown. A click during the countdown cancels it only if more than 0.4 s have
            // passed since the previous click, so a fast double click is swallowed. Any other
            // click falls through to the base input.
            if (IsWorkAvailable())  {
                bool basicInput = true;
                // latestClickTime is updated on every click that reaches this branch, so the gap
                // is measured from the last such click.
                float currentDoubleClick = Time.realtimeSinceStartup - latestClickTime;
                latestClickTime = Time.realtimeSinceStartup;

                var taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
                if (!_upgradeState && level >= 0 && level < maxLevel && taskService.TryPushTask(this, true)) {
                    var hideUseHintCmd = new HideHintCmd();
                    hideUseHintCmd.target = this;
                    Publish(hideUseHintCmd);

                    var hideOutlineHintCmd = new HideOutlineHintCmd();
                    hideOutlineHintCmd.target = this;
                    Publish(hideOutlineHintCmd);

                    // The required resources are cached before they are removed, so a cancel can
                    // push the same amounts back.
                    _upgradeCatchedResources = GetRequire();
                    var popResourcesEvent = new PopResourcesCmd();
                    popResourcesEvent.resources = GetRequire();
                    Publish(popResourcesEvent);

                    var showFloatResourcesEvent = new ShowFloatResources();
                    showFloatResourcesEvent.resources = _upgradeCatchedResources;
                    showFloatResourcesEvent.position = GetPosition();
                    // The floating text shows the spent amounts in red with a minus prefix.
                    showFloatResourcesEvent.color = new Color(1, 0.2509804f, 0.2509804f);
                    showFloatResourcesEvent.prefix = "-";
                    Publish(showFloatResourcesEvent);
                    _upgradeState = true;
                    _upgradeTimeout = 3;
                    var showUpgradeBarCmd = new ShowUpgradeBarCmd();
                    showUpgradeBarCmd.target = this;
                    Publish(showUpgradeBarCmd);
                    SoundManager.GetInstance().PlaySound(transform.position, "building_upgrade", false);
                    var playFXEvent = new PlayFXCmd();
                    playFXEvent.fxName = "fx-build-smoke-small";
                    playFXEvent.owner = this;
                    playFXEvent.position = GetFXPosition();
                    Publish(playFXEvent);
                    basicInput = false;
                } else if (_upgradeState) {
                    if (currentDoubleClick > 0.4f) {
                        OnInputDownAlternate();
                    }
                    basicInput = false;
                }
                if (basicInput) {
                    base.OnInputDown();
                }
            } else if (!isEnabled && eventOnDisabled) {
                gameObject.SendMessage("OnInputDownDisabled", SendMessageOptions.DontRequireReceiver);
            }

        }

        public override string GetHeader()
        {
            string header = base.GetHeader();
            string output;
            Dictionary<string, string> _data = new Dictionary<string, string>();
            _data.Add("level", level.ToString());
            output = GartaLin.Utils.Template._(header, _data);
            if(string.IsNullOrEmpty(output))
            {
                return string.Empty;
            }
            // Header text may contain a '#' marker. Levels 0 and 1 keep only the text before the
            // first '#', and higher levels keep all of it with every '#' removed; for example,
            // Hut# II gives Hut at level 1 and Hut II at level 2.
            if (level == 0 || level == 1)
            {
                return output.Split('#')[0];
            }
            return output.Replace("#", string.Empty);
        }

        public override string GetDescription()
        {
            // Passes the current level to the description template under the key level.
            string descr = base.GetDescription();
            Dictionary<string, string> _data = new Dictionary<string, string>();
            _data.Add("level", this.level.ToString());
            return Template._(descr, _data);
        }
    }
}

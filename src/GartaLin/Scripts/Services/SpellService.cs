/*
 * Manages the level's spell system: a shared point pool clamped to 0–150, up to three spell slots
 * built from the level's "baffs" string, and a list of running spells with countdowns. Setup
 * subscribes to events. On scene load the slots are parsed, and from then on Update adds points on
 * a timer, marks a slot ready when the pool reaches its threshold, and ticks and expires running
 * spells. StartSpellCmd, sent by the UI or by keys 1–3, starts a spell only if its slot is ready.
 * StartSpell then deducts that slot's points and publishes achievement counters.
 */
using System;
using System.Collections;
using GartaLin;
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using System.Collections.Generic;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Components;
using System.Linq;
using UniRx;


namespace GartaLin.Services
{
    public class OnSpellStartedEvent
    {
        public eSpellType spellType;
    }

    public class OnSpellStoppedEvent
    {
        public eSpellType spellType;
    }

    public class StartSpellCmd
    {
        public eSpellType spellType;
        public int index;
    }

    public class SpellPointsChanged
    {
        public float points;
    }

    public class PushPointsEvent
    {
        public float points;
    }



    // SpellService
    [WBClassAlias("ss")]
    public class SpellService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Used for two roles: slot entries in currentSpells use points and isReady, while running
        /// entries in runningSpells use timeout and startTimeout.
        /// </summary>
        public class sSpellData
        {
            public eSpellType spellType;
            public float timeout;
            public float startTimeout;
            public bool isReady;
            public float points;
        }

        public const float pointsMax = 150f;
        public UISpellTutorialWindow spellTutorialWindow;
        [Inject]
        public InputService inputService;
        [Inject]
        public EquipmentService equipmentService;
        [Inject]
        public LevelSettingsService settingsService;

        /// <summary>
        /// Starts true and is cleared only when a level provides spells; StartSpell sets it again.
        /// </summary>
        public bool isSpellUsed = true;
        public float powerValue;

        /// <summary>
        /// At most one entry per spell type, because StartSpell ignores a type that is already
        /// running.
        /// </summary>
        public List<sSpellData> runningSpells = new List<sSpellData>();

        private bool isLoaded;
        
        private List<sSpellData> currentSpells = new List<sSpellData>();
        /// <summary>
        /// Counts starts per type for the lifetime of this service; it is not cleared on scene
        /// load.
        /// </summary>
        private Dictionary<eSpellType, int> spellUseCount = new Dictionary<eSpellType, int>();

        private float _points = 0f;
        private float timer;

        public float Points
        {
            get
            {
                return this._points;
            }
            // Every assignment is clamped and publishes SpellPointsChanged, even when the value
            // does not change; for example, 140 + 20 becomes 150.
            set
            {
                _points = Mathf.Clamp(value, 0, SpellService.pointsMax);
                this.Publish(new SpellPointsChanged { points = this._points });
            }
        }
        public void Full()
        {
            Points = SpellService.pointsMax;
        }

        public void ShowTutorial(Action callback)
        {
            this.StartCoroutine(_ShowTutorial(callback));
        }

        /// <summary>
        /// The callback runs in every case, immediately when tutorials are off. Otherwise it runs
        /// after each slot's spell has been shown once per profile. Both waits spin while
        /// GetCurrentFrame returns a non-null value. The first wait holds the window until that
        /// state clears, and the second holds the next step until the shown window's frame is gone.
        /// </summary>
        private IEnumerator _ShowTutorial(Action callback)
        {
            if (OptionsManager.Tutorial)
            {
                var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
                while (!isLoaded)
                {
                    yield return null;
                }
                
                for (var i = 0; i < currentSpells.Count; i++)
                {
                    while (this.inputService.GetCurrentFrame() != null)
                    {
                        yield return null;
                    }
                    // The profile storage key is the spell type's enum name, so each type's
                    // tutorial appears only once per profile across levels.
                    if (!profile.storage.ContainsKey (currentSpells[i].spellType.ToString()))
                    {
                        spellTutorialWindow.ShowAdvanced(UISpellPanel.instance.GetSpellSprite(currentSpells[i].spellType), "spell.header", "spell.desc." + currentSpells[i].spellType.ToString().ToLower() );
                        while(this.inputService.GetCurrentFrame() != null)
                        {
                            yield return null;
                        }
                        profile.storage[currentSpells[i].spellType.ToString()] = true;
                        UserProfileManager.GetInstance().Save();
                    }
                    
                }
            }
            callback.Invoke();
        }
        public override void Setup()
        {
            Init();
        }
        private void Init()
        {
            // Setup calls Init, so base.Setup runs here before the subscriptions.
            base.Setup();
            this.OnEvent<StartSpellCmd>().Subscribe(x =>
            {
                // The index is bounds-checked against the parsed slots, and readiness is read from
                // that slot, but the spell started is the type carried by the command.
                if (currentSpells.Count > x.index)
                {
                    if (currentSpells[x.index].isReady)
                    {
                        StartSpell(x.spellType);
                    }
                }
            });
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene).Subscribe(x =>
            {
                InitLevelBaffs();
                isLoaded = true;
            });
            this.OnEvent<PushPointsEvent>().Subscribe(mEvent =>
            {
                SoundManager.GetInstance().PlaySound ("spell_star_collected");
                Points += mEvent.points;
            });
            this.OnEvent<LevelGameStart>().Subscribe(x =>
            {
                if (equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.THERMOMETER)
                {
                    this.Points = SpellService.pointsMax;
                }
            });
            // These are written directly rather than through Points, so no SpellPointsChanged is
            // published for this reset.
            _points = 0;
            timer = 0;
            
        }

        /// <summary>
        /// Parses "baffs" as comma-separated entries of the form NAME or NAME:points, or "none" to
        /// disable a slot. Only the first three entries are used. Entries are matched to slot
        /// indices 0–2, while currentSpells keeps only the non-"none" ones, in order.
        /// </summary>
        private void InitLevelBaffs()
        {
            var baffs = settingsService.levelConfig.GetString("baffs", string.Empty);
            var names = baffs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            this.currentSpells.Clear();
            
            // An empty or missing string disables all three slots and leaves names empty, so no
            // spells are added.
            if (string.IsNullOrEmpty(baffs))
            { 
                    for (var i = 0; i < 3; i++)
               {
                    this.Publish(new GartaLin.Components.UISpellSloDisableEvent()
                    {
                        index = i,
                        isActive = false
                    });
                }
            }
            for (var i = 0; i < names.Length; i++)
            {
                if (i < 3)
                {
                    if (names[i].Equals("none"))
                    {
                        this.Publish(new GartaLin.Components.UISpellSloDisableEvent()
                        {
                            index = i,
                            isActive = false
                        });
                        continue;
                    }
                    var localSplit = names[i].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    var value = 0f;

                    if (localSplit.Length == 1)
                    {
                        // A slot without explicit points gets a threshold of i * 40.5: 0 for slot
                        // 0, 40.5 for slot 1 and 81 for slot 2.
                        var stepPoints = 40.5f;
                        value = i * stepPoints;
                    }
                    else
                    {
                        // A value that does not parse leaves value at 0, which makes that slot
                        // ready as soon as points are checked.
                        float.TryParse(localSplit[1], out value);
                    }
                    
                    this.currentSpells.Add(new sSpellData()
                    {
                        spellType = (eSpellType)Enum.Parse(typeof(eSpellType), localSplit[0].ToUpper()),
                        isReady = false,
                        points = value
                    });
                    this.Publish(new GartaLin.Components.UISpellSloDisableEvent()
                    {
                        index = i,
                        isActive = true
                    });
                }
            }

            for (var i = 0; i < currentSpells.Count; i++)
            {
                // The index sent here is the position in currentSpells, not the slot index used in
                // the disable events above.
                this.Publish(new UISpellSlotPositionChange()
                {
                    index = i,
                    points = currentSpells[i].points,
                    type = currentSpells[i].spellType
                });
            }

            var noSpells = currentSpells.Count == 0;
            if (!noSpells)
                isSpellUsed = false;
            this.Publish(new UISpellPanelHideEvent()
            {
                hide = noSpells
            });
        }

        
        /// <summary>
        /// If the type is already running, the call returns before any points are spent or events
        /// are published. Duration comes from global config "spell.&lt;type&gt;.time", defaulting
        /// to 1 s, and the CLOCK equipment adds 3 s. For example, with a configured time of 5 and
        /// CLOCK, the spell runs for 8 s.
        /// </summary>
        public void StartSpell(eSpellType spellType )
        {
            if (IsSpellRunning(spellType)) return;
            isSpellUsed = true;
            this.Publish(new AchievementCounterEvent()
            {
                ev = "SPELL_STARTED",
                count = 1
            });
            var time = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell." + spellType.ToString().ToLower() + ".time", 1f);
            if (this.equipmentService.GetCurrentEquipment() == EquipmentService.eEquipmentType.CLOCK)
            {
                time += 3f;
            }
            this.runningSpells.Add(new sSpellData()
            {
                spellType = spellType,
                timeout = time,
                startTimeout = time
            });
            this.Publish(new OnSpellStartedEvent()
            {
                spellType = spellType
            });
            // Deducts the matching slot's threshold from the pool; with 100 points and a threshold
            // of 81, 19 points remain.
            ResetSpells(spellType);
            SoundManager.GetInstance().PlaySound("bonus_activate");
            //Spells used counter
            if (!spellUseCount.ContainsKey(spellType))
            {
                spellUseCount.Add(spellType, 0);
            }
            spellUseCount[spellType] += 1;
            // Because the check is >= 3, this achievement event is published on the third start of
            // a type and on every start after it.
            if (spellUseCount[spellType] >= 3)
            {
                this.Publish(new AchievementCounterEvent()
                {
                    ev = "SPELL_USED_THREE_TIMES_" + spellType.ToString().ToUpper(),
                    count = 1
                });
            }

            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            profile.SetSpellUsed(spellType);
            // Once the profile reports all spells used, this event is published again on every
            // later spell start.
            if (profile.IsAllSpellsUsed())
            {
                this.Publish(new AchievementCounterEvent()
                {
                    ev = "ALL_SPELL_USED",
                    count = 1
                });
            }
            //Parallel spell usage
            if (this.runningSpells.Count > 1)
            {
                this.Publish(new AchievementCounterEvent()
                {
                    ev = "PARALLEL_SPELL_USED",
                    count = 1
                });
            }
        }

        public void Update()
        {
            if (!uFrameKernel.IsKernelLoaded)
                return;
            // While an input frame exists, all of Update is paused: point gain, spell countdowns,
            // readiness checks and the keyboard shortcuts.
            if (this.inputService.GetCurrentFrame() != null)
                return;

            timer += Time.deltaTime;
            if (timer >= ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.ui.time_step", 1f))
            {
                // The timer is reset to 0 rather than reduced by the step, so any overshoot is
                // dropped. With both config defaults of 1, the pool gains about 1 point per
                // second.
                timer = 0;
                Points += ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.ui.points", 1f);
            }
            for (var i = 0; i < this.runningSpells.Count; i++)
            {
                // Only one spell can expire per frame. After RemoveAt and break, entries after the
                // removed one are not decremented on that frame.
                this.runningSpells[i].timeout -= Time.deltaTime;
                if (this.runningSpells[i].timeout < 0)
                {
                    var spell = this.runningSpells[i].spellType;
                    this.runningSpells.RemoveAt(i);
                    this.Publish(new OnSpellStoppedEvent()
                    {
                        spellType = spell
                    });
                    break;
                }
            }
            // Rises by one per second of unpaused time and is capped at pointsMax; it is separate
            // from Points.
            this.powerValue += Time.deltaTime;
            if (this.powerValue > SpellService.pointsMax)
            {
                this.powerValue = SpellService.pointsMax;
            }

            for (var i = 0; i < currentSpells.Count; i++)
            {
                // Readiness follows the pool in both directions. Reaching a threshold marks the
                // slot ready and sends "AVAILABLE_<TYPE>", and dropping below it, for example
                // after another spell's deduction, clears readiness. The UI event carries isActive
                // false for ready and true for not ready.
                if (Points >= currentSpells[i].points && !currentSpells[i].isReady)
                {
                    currentSpells[i].isReady = true;
                    this.Publish(new UISpellSlotSetActiveEvent()
                    {
                        isActive = false,
                        index = i
                    });
                    // Sends to this object's FSM when it has one, and otherwise broadcasts the
                    // event to all FSMs.
                    if(this.GetComponent<PlayMakerFSM>() != null)
                    {
                        this.GetComponent<PlayMakerFSM>().SendEvent("AVAILABLE_" + currentSpells[i].spellType);
                    }
                    else
                    {
                        PlayMakerFSM.BroadcastEvent("AVAILABLE_" + currentSpells[i].spellType);
                    }
                    
                }
                else if (Points < currentSpells[i].points && currentSpells[i].isReady)
                {
                    currentSpells[i].isReady = false;
                    this.Publish(new UISpellSlotSetActiveEvent()
                    {
                        isActive = true,
                        index = i
                    });
                }
            }

            if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1))
            {
                // A return here ends Update. These shortcut checks come last, so nothing else is
                // skipped.
                if (currentSpells.Count == 0)
                    return;
                this.Publish(new StartSpellCmd()
                {
                    spellType = currentSpells[0].spellType,
                    index = 0,
                });
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (currentSpells.Count < 2)
                    return;
                this.Publish(new StartSpellCmd()
                {
                    spellType = currentSpells[1].spellType,
                    index = 1,
                });
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha3))
            {
                if (currentSpells.Count < 3)
                    return;
                this.Publish(new StartSpellCmd()
                {
                    spellType = currentSpells[2].spellType,
                    index = 2,
                });
            }
        }
        
        /// <summary>
        /// Only the first slot with this type is charged and reset.
        /// </summary>
        void ResetSpells(eSpellType spellType)
        {
            for(var i = 0; i < currentSpells.Count; i++)
            {
                if (spellType == currentSpells[i].spellType)
                {

                    this.Points -= currentSpells[i].points;
                    currentSpells[i].isReady = false;
                    this.Publish(new UISpellSlotSetActiveEvent()
                    {
                        isActive = true,
                        index = i
                    });
                    return;
                }
            }
        }

        public bool IsSpellRunning(eSpellType spellType)
        {
            for(var i = 0; i < this.runningSpells.Count; i++)
            {
                if (this.runningSpells[i].spellType == spellType)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns the remaining fraction of the first running entry of this type, which is timeout
        /// / startTimeout. For example, start 5 s with 2 s left gives 0.4. It returns -1 when the
        /// type is not running or its start duration is about 0. The value can dip just below 0 on
        /// the frame before the entry is removed.
        /// </summary>
        public float GetRunningSpellPercent(eSpellType spellType)
        {
            if (this.runningSpells == null || runningSpells.Count == 0 || runningSpells.All(x => x.spellType != spellType ))
                return -1f;
            for (var i = 0; i < this.runningSpells.Count; i++)
            {
                if (this.runningSpells[i].spellType == spellType)
                {
                    if (Math.Abs(this.runningSpells[i].startTimeout) > 0.0001f)
                    {
                        return 1f - (this.runningSpells[i].startTimeout - this.runningSpells[i].timeout) / this.runningSpells[i].startTimeout;
                    }
                }
            }
            return -1f;
        }

        public bool IsHaveAnySpell()
        {
            return this.currentSpells != null && this.currentSpells.Count > 0;
        }

        /// <summary>
        /// Returns the ready flag of the first slot with this type, or false when no slot has it.
        /// </summary>
        public bool IsAvalible(eSpellType spellType)
        {
            if (this.currentSpells == null || currentSpells.Count == 0 || currentSpells.All(x => x.spellType != spellType))
                return false;
            for(var i = 0; i < currentSpells.Count; i++)
            {
                if (currentSpells[i].spellType == spellType)
                    return currentSpells[i].isReady;
            }

            return false;
        }

        /// <summary>
        /// Tries each slot in order, and each start lowers Points before the next check. With 150
        /// points and thresholds 0, 40.5 and 81, the pool goes to 150, then 109.5, then 28.5, and
        /// all three start.
        /// </summary>
        public void TryUseAnySpell()
        {
            if (currentSpells != null)
            {
                for (var i = 0; i < this.currentSpells.Count; i++)
                {
                    if (currentSpells[i].isReady && Points >= currentSpells[i].points)
                    {
                        this.StartSpell(currentSpells[i].spellType);
                    }
                }
            }
        }
    }
}

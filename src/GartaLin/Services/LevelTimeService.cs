/*
 * Runs the level countdown and a separate day timer, draws both on UI images, and turns the
 * remaining time into stars and points. Setup builds the day timer from global config, finds the
 * panel objects by name and subscribes to events. Loading a GameScene calls Run, which reads the
 * level limits and places the medal marks. Push commands add time, and the freeze spell events
 * only animate an overlay. Update does the per-frame work: it adds up real elapsed time, ticks the
 * day timer and publishes DayLeftEvent, then counts the level time down and publishes
 * LevelGameLose when it reaches zero. Scoring methods read the same timeout fields.
 */
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine.EventSystems;
using System;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>
    /// Этот сервис управляет прогрессом уровня
    /// </summary>
    [WBClassAlias("lts")]
    public class LevelTimeService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// STARS switches star images on the medals on and off as thresholds are crossed and scores
        /// 3/2/1 by gold and silver; CHECK plays a sound and effect when gold is lost and ignores
        /// the silver threshold when scoring.
        /// </summary>
        public enum eWorkingMode
        {
            STARS,
            CHECK
        }

        [Inject]
        public InputService inputService;

        [Inject] public LevelSettingsService settingsService;
        [Inject] public SpellService spellService;
        [Inject] public LevelRuleController levelRuleController;

        public enum eState
        {
            NON_INITIALIZED,
            INITIALIZED,
            RUNNING,
            FINISHED
        }
        eState state = eState.INITIALIZED;

        /// <summary>
        /// Отображает во сколько эффективно была пройдена эта миссия
        /// </summary>
        private Transform panelTransform;

        private CanvasGroup group;

        /// <summary>
        /// прогресс
        /// </summary>
        private UnityEngine.UI.Image progress;

        /// <summary>
        /// серебрянная отметка
        /// </summary>
        private Transform silverMedal;

        /// <summary>
        /// золотая отметка
        /// </summary>
        private Transform goldMedal;

        /// <summary>
        /// сколько времени до конца дня
        /// </summary>
        public Timer dayTimer;

        /// <summary>
        /// шкала индикации времени до конца дня
        /// </summary>
        private UnityEngine.UI.Image dayTimeFill;

        private UnityEngine.UI.Image freezeImage;

        /// <summary>
        /// silverMedal is looked up only in STARS mode, and InitializeUserInterface runs from
        /// Setup, so the mode has to be set before Setup.
        /// </summary>
        public eWorkingMode workingMode = eWorkingMode.CHECK;

        /// <summary>
        /// timeoutMax is the level limit in seconds, timeoutGold and timeoutSilver are
        /// remaining-time thresholds, timeoutCurrent is the remaining time, and realTimeout counts
        /// elapsed seconds in every game mode except while Update is paused.
        /// </summary>
        float timeoutMax;
        float timeoutGold;
        float timeoutSilver;
        float timeoutCurrent;
        float realTimeout;

        /// <summary>
        /// Возвращает строку с форматированным временем, которое требуется для прохождения миссии
        /// в шестьдесят секунд - одна минута
        /// </summary>
        /// <returns></returns>
        public string GetFullTimePlay()
        {
            // The cast applies before the division, so fractions are dropped: for example 125.7
            // gives 2 minutes and 5 seconds, padded to "02:05".
            var minutes = (int)realTimeout / 60;
            var sec = (int)realTimeout % 60;
            var minutesStr = minutes.ToString();
            while (minutesStr.Length < 2) minutesStr = '0' + minutesStr;
            var secondStr = sec.ToString();
            while (secondStr.Length < 2) secondStr = '0' + secondStr;
            return minutesStr + ":" + secondStr;
        }
        
        public override void Setup()
        {
            base.Setup();

            // The day length comes from "balance.daytime" in the global section and defaults to 10
            // when the key is absent.
            dayTimer = new Timer(ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("balance.daytime", 10), -1);
            // Unlike "ui-daytime" below, "level-time-panel" is looked up without a null check, so
            // it must exist in the scene when Setup runs.
            panelTransform = GameObject.Find("level-time-panel").transform;
            group = panelTransform.GetComponent<CanvasGroup>();
            freezeImage = panelTransform.FindChild("freeze").GetComponent<UnityEngine.UI.Image>();
            var dayTimeObject = GameObject.Find("ui-daytime");
            // The day-time bar is optional; every later use of dayTimeFill checks it for null.
            if (dayTimeObject!=null)
            {
                dayTimeFill = dayTimeObject.transform.FindChild("fill").GetComponent<UnityEngine.UI.Image>();
            }           
            InitializeUserInterface();

            // Run fires on every GameScene load and resets timeoutCurrent to the new level's
            // limit.
            this.OnEvent<SceneLoaderEvent>().Where(evt => evt.State == SceneState.Loaded && evt.SceneRoot is GameScene).Subscribe(evt =>
            {
                Run();
            });

            this.OnEvent<PushLevelTimeCmd>().Subscribe(x =>
            {
                PushTime(x.time);
            });

            this.OnEvent<PushDayTimeCmd>().Subscribe(x =>
            {
                PushDayTime(x.time);
            });

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.FREEZE_TIME)
                {
                    FreezeTime();
                }
            });
            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x =>
            {
                if (x.spellType == eSpellType.FREEZE_TIME)
                {
                    UnfreezeTime();
                }
            });

            
            // The command is answered by writing into its result field. A DAYTIME request leaves
            // result unchanged when there is no day bar, and other element types are not handled.
            this.OnEvent<GartaLin.Classes.GetUIPositionCmd>().Subscribe(x =>
            {
                if (x.elementType == GartaLin.Classes.GetUIPositionCmd.eElementType.DAYTIME && dayTimeFill != null)
                {
                    x.result = dayTimeFill.transform.position;
                }
                else if (x.elementType == GartaLin.Classes.GetUIPositionCmd.eElementType.LEVELTIME)
                {
                    x.result = progress.transform.position;
                }
            });
        }

        /// <summary>
        /// Returns true while the day timer has more than "balance.daytimefastthrow" seconds left
        /// (default 5); for example, 7 seconds left gives true and 5 gives false.
        /// </summary>
        public bool IsNeedFastThrow()
        {

            var globalSection = ConfigDatabase.instance.GetSection("globalsettings", "global");
            var fastThrowTime = globalSection.GetFloat("balance.daytimefastthrow", 5);
            if (dayTimer.GetRest()>fastThrowTime)
            {
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Only visual; time actually stops because Update checks whether the FREEZE_TIME spell is
        /// running.
        /// </summary>
        public void FreezeTime()
        {
            var fxp = freezeImage.transform.FindChild("appear_particles").GetComponent<ParticleSystem>();
            fxp.Play(true);
            freezeImage.GetComponent<Animator>().SetBool("isWorking", true);
        }

        public void UnfreezeTime()
        {
            freezeImage.GetComponent<Animator>().SetBool("isWorking", false);
            var fxp = freezeImage.transform.FindChild("disappear_particles").GetComponent<ParticleSystem>();
            fxp.Play(true);
        }

        public void PushDayTime(float time)
        {
            dayTimer.Append(time);
        }

        /// <summary>
        /// Adds time to the remaining level time, with no cap at timeoutMax. In STARS mode it turns
        /// medal images back on once the remaining time is again above their thresholds, which
        /// reverses the switch-off in Update.
        /// </summary>
        public void PushTime(float time)
        {
            timeoutCurrent += time;

            if (workingMode == eWorkingMode.STARS)
            {
                if (timeoutCurrent > timeoutGold)
                {
                    goldMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = true;
                }
                if (timeoutCurrent > timeoutSilver)
                {
                    silverMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = true;
                }
            }
        }


        /// <summary>
        /// The child lookups assume fixed names under the panel: "fill" and "gold" always, "silver"
        /// only in STARS mode.
        /// </summary>
        public void InitializeUserInterface()
        {
            progress = panelTransform.transform.FindChild("fill").GetComponent<UnityEngine.UI.Image>();
            if (workingMode == eWorkingMode.STARS)
            {
                silverMedal = panelTransform.transform.FindChild("silver");
            }
            
            goldMedal = panelTransform.transform.FindChild("gold");
            state = eState.INITIALIZED;
        }

        public void Run()
        {
            // Thresholds are stored as remaining time: with time 100 and goldtime 60, timeoutGold
            // is 40, so gold holds while more than 40 seconds remain, meaning the level was
            // finished within 60 seconds.
            timeoutMax = settingsService.levelConfig.GetFloat("time", 100);
            timeoutGold = timeoutMax - settingsService.levelConfig.GetFloat("goldtime", 90);
            timeoutSilver = timeoutMax - settingsService.levelConfig.GetFloat("silvertime", 90);

            var mode = levelRuleController.GetGameMode();
            // All three values are scaled by the same factor, so the medal positions on the bar
            // stay the same: 100 and 40 become 115 and 46, and 46/115 is still 0.4.
            if (mode == Classes.eGameMode.CHALLENGE)
            {
                timeoutMax *= 1.15f;
                timeoutGold *= 1.15f;
                timeoutSilver *= 1.15f;
            }

            // The countdown starts full; Update decrements this value and compares it against the
            // thresholds.
            timeoutCurrent = timeoutMax;


            var posTop = progress.rectTransform.anchoredPosition;
            var size = progress.rectTransform.sizeDelta;

            // The medal sits on the bar at the point where the fill will be when the threshold is
            // reached: with gold 40 of 100 it is 0.6 of the bar height below the top.
            AlignMedal(goldMedal.GetComponent<RectTransform>(), posTop, size, 1f - timeoutGold / timeoutMax);
            if (workingMode == eWorkingMode.STARS) {
                AlignMedal(silverMedal.GetComponent<RectTransform>(), posTop, size, 1f - timeoutSilver / timeoutMax);
            }
            // In STARS mode both star images start visible; Update hides each one when its
            // threshold is crossed.
            if (workingMode == eWorkingMode.STARS) {
                silverMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = true;
                goldMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = true;
            }

            progress.fillAmount = 1f;

            // Скрываем время для режима релакс и для уровней без ограничения времени
            if (timeoutMax == 0 || levelRuleController.GetGameMode() == Classes.eGameMode.RELAX)
            {
                // The panel object is deactivated rather than made transparent, so ShowPanel
                // cannot bring it back.
                panelTransform.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Only the y coordinate changes: y = top y - bar height * fraction, and the medal keeps
        /// its own x.
        /// </summary>
        private void AlignMedal(RectTransform medal, Vector2 anchoredPosition, Vector2 sizeDelta, float progress)
        {
            Vector2 medalPos = medal.anchoredPosition;
            medalPos.y = anchoredPosition.y - sizeDelta.y * progress;
            medal.anchoredPosition = medalPos;
        }

        /// <summary>
        /// Возвращает количество звёзд, которое было получено за данный уровень
        /// </summary>
        /// <returns></returns>
        public int GetStarsCount()
        {
            // A level with no time limit always scores 3 stars.
            if (timeoutMax == 0)
            {
                return 3;
            }
            // Strictly above the gold threshold; a value exactly equal to it falls through to the
            // lower counts.
            if (timeoutCurrent > timeoutGold)
            {
                return 3;
            }

            if (workingMode == eWorkingMode.STARS)
            {
                if (timeoutCurrent > timeoutSilver)
                {
                    return 2;
                }
                return 1;
            }

            // In CHECK mode any time left gives 2 stars and running out gives 1.
            return timeoutCurrent > 0 ? 2 : 1;
        }

        /// <summary>
        /// Узнать какое время потрачено на прохождение миссии в секундах
        /// </summary>
        /// <returns></returns>
        public int GetLevelRealTime()
        {
            // Truncated whole seconds of realTimeout, which does not grow while frozen or while an
            // input frame is open.
            return (int)realTimeout;
        }

        /// <summary>
        /// Узнать какое время потрачено на прохождение миссии в секундах
        /// </summary>
        /// <returns></returns>
        public int GetLevelTime()
        {
            var mode = levelRuleController.GetGameMode();
            if (mode == Classes.eGameMode.RELAX)
            {
                return (int)realTimeout;
            }

            // Seconds used from the countdown; this becomes negative if PushTime raised the
            // remaining time above timeoutMax.
            return (int)(timeoutMax - timeoutCurrent);
        }

        public int GetAllPoints()
        {
            return GetTimePoints() + GetResourcesPoints();
        }

        /// <summary>
        /// Возвращает количество очков, получаемых от сбора ресурсов
        /// </summary>
        /// <returns></returns>
        public int GetResourcesPoints()
        {
            // Each resource contributes Count times "points.resource.multiplier" (default 5); for
            // example, counts 2 and 4 give (2 + 4) * 5 = 30.
            var pointsPerResource = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("points.resource.multiplier", 5);
            var resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();
            int result = 0;
            foreach (var resource in resourceManager.GetResources())
            {
                result += resource.Count * pointsPerResource;
            }
            return result;
        }

        public void HidePanel()
        {
            // Only the alpha changes; group is null when the panel has no CanvasGroup, and then
            // these calls do nothing.
            if (group != null)
            {
                group.alpha = 0;
            }
        }

        public void ShowPanel()
        {
            if (group != null)
            {
                group.alpha = 1;
            }
        }

        public int GetTimePoints()
        {
            var mult = ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("points.time.multiplier", 5);
            var mode = levelRuleController.GetGameMode();
            if (mode == Classes.eGameMode.SUPERHARD)
            {
                // The multiplier is truncated after scaling: the default 5 becomes 7.5, then 7.
                mult = (int)((float)mult * 1.5f);
            }
            if (mode == Classes.eGameMode.RELAX)
            {
                // The countdown never runs in relax mode, so timeoutCurrent stays at timeoutMax:
                // with 100, 30.5 seconds played and multiplier 5, this gives (int)69.5 = 69, then
                // 69 * 5 = 345. Time beyond the limit gives 0.
                return (int)Mathf.Clamp(timeoutCurrent - realTimeout, 0, int.MaxValue) * mult;
            }

            // The cast happens before the multiplication, so remaining time is truncated to whole
            // seconds first.
            return (int)Mathf.Clamp(timeoutCurrent, 0, int.MaxValue) * mult;
        }

        public void Update()
        {
            // While time is frozen nothing advances, not even realTimeout or the day timer.
            if(spellService.IsSpellRunning(eSpellType.FREEZE_TIME))
            {
                return;
            }

            // Time also stops before the kernel has loaded and while the input service reports an
            // open frame.
            if (!uFrameKernel.IsKernelLoaded || inputService.GetCurrentFrame() != null)
            {
                return;
            }

            realTimeout += Time.deltaTime;

            // The fast-resources spell speeds up only the day timer; the level countdown below
            // uses the plain Time.deltaTime.
            var mult = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("spell.fast_resources_output.multiplier", 1.0f);
            var times = spellService.IsSpellRunning(eSpellType.FAST_RESOURCES_OUTPUT) ? Time.deltaTime * mult : Time.deltaTime;
            
            if (dayTimeFill != null)
            {
                // While a UIImageFlash is flashing its fill is left alone, so the flash is not
                // overwritten each frame.
                if (dayTimeFill is GartaLin.Components.UIImageFlash) {
                    if (!(dayTimeFill as GartaLin.Components.UIImageFlash).IsFlashing()) {
                        dayTimeFill.fillAmount = dayTimer.Progress();
                    }
                } else {
                    dayTimeFill.fillAmount = dayTimer.Progress();
                }               
            }

            // When Tick returns true, the day bar receives a "Flash" message and DayLeftEvent is
            // published.
            if (dayTimer.Tick(times))
            {
                if (dayTimeFill != null)
                {
                    dayTimeFill.SendMessage("Flash");
                }
                Publish(new DayLeftEvent());
            }

            // Relax mode stops here: the day timer and realTimeout run, but the level countdown
            // does not.
            if (levelRuleController.GetGameMode() == Classes.eGameMode.RELAX)
            {
                return;
            }

            if (spellService.IsSpellRunning(eSpellType.FREEZE_TIME))
            {
                return;
            }

            // Once the countdown reaches zero this block is skipped, so the lose event and medal
            // changes cannot fire again.
            if (timeoutCurrent > 0f)
            {
                float prev = timeoutCurrent;

                timeoutCurrent -= Time.deltaTime;
                if (workingMode == eWorkingMode.STARS)
                {
                    // Comparing the previous and new values catches a crossing on exactly one
                    // frame, however large deltaTime is.
                    if (prev >= timeoutGold && timeoutCurrent < timeoutGold)
                    {
                        goldMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = false;
                    }

                    if (prev >= timeoutSilver && timeoutCurrent < timeoutSilver)
                    {
                        silverMedal.GetChild(1).GetComponent<UnityEngine.UI.Image>().enabled = false;
                    }
                }
                else
                {
                    // In CHECK mode losing gold gives sound and effect feedback at the gold medal
                    // instead of toggling images.
                    if (prev >= timeoutGold && timeoutCurrent < timeoutGold)
                    {
                        SoundManager.GetInstance().PlaySound("star_gone");

                        PlayFXCmd cmd = new PlayFXCmd();
                        cmd.position = goldMedal.transform.position;
                        cmd.fxName = "fx-star";
                        Publish(cmd);
                    }
                }

                // Clamped because PushTime can raise the remaining time above timeoutMax.
                progress.fillAmount = Mathf.Clamp01(timeoutCurrent / timeoutMax);
                
                //Если убраны все звезды, объявляем проигрыш
                if (prev > 0 && timeoutCurrent <= 0)
                {
                    // Fires only on the frame the countdown goes from positive to zero or below.
                    Publish(new LevelGameLose());
                }
            }
        }
    }
}

/*
 * Drives the course of a level through kernel events. When a game scene finishes loading, it
 * resets the per-level state and stores that level as the latest one in the current profile. If
 * the kernel is loaded, it also chains the briefing, the spell tutorial and the start panel. A win
 * event switches the music and runs WinCoroutine, which waits for any cutscene and dialogue, plays
 * fireworks, waits for the hero's win animation, publishes achievement counters, shows the
 * achievements collected in this level and opens the win panel. The achievement list and the
 * animation flag are shared between the event handlers and that coroutine. The empty classes serve
 * only as event messages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Components;
using GartaLin.Classes;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using GartaLin.Utils;

namespace GartaLin.Services
{
    /// <summary>
    /// Empty message, published by WinCoroutine only when the final star count is three, which
    /// never happens in relax mode.
    /// </summary>
    public class LevelGameWin3Stars
    {
    }

    /// <summary>
    /// Empty message; receiving it sets isFinishAnimationComplete, which lets WinCoroutine stop its
    /// four-second wait early.
    /// </summary>
    public class HeroAnimationWinFinish
    {
    }


    public class LevelGameStart
    {
    }

    /// <summary>
    /// Empty message; the handler in Setup starts WinCoroutine only on an enabled controller, and
    /// the static Win command publishes it.
    /// </summary>
    public class LevelGameWin
    {
    }

    public class LevelGameLose
    {
    }

    /// <summary>
    /// Контроллер, управляющий уровнем, определяя последовательность событий
    /// </summary>
    public class LevelRuleController : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Панель с заставкой уровня
        /// </summary>
        public UIBriefingPanel uiBriefingPanel;

        /// <summary>
        /// Панель старта уровня
        /// </summary>
        public UIStartPanel uiStartPanel;

        /// <summary>
        /// Панель с победой уровня
        /// </summary>
        public UIWinPanel uiWinPanel;

        /// <summary>
        /// Панель с поражением уровня
        /// </summary>
        public UILosePanel uiLosePanel;

        /// <summary>
        /// WinCoroutine polls this service's current frame to sit out dialogues, and then pushes
        /// the "pre-win" frame onto it.
        /// </summary>
        [Inject]
        public InputService inputService;

        /// <summary>
        /// Завершена победная анимация
        /// </summary>
        private bool isFinishAnimationComplete;

        /// <summary>
        /// Cached game mode. It is refreshed on each scene load and in WinCoroutine, and filled
        /// lazily by GetGameMode while it is still NONE.
        /// </summary>
        private eGameMode gameMode;

        // Список достижений, полученных в текущей сессии
        private List<string> unlockedAchievements = new List<string>();

        #region Setup
        /// <summary>
        /// Инициализация
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Loads the options once if nothing has loaded them yet, so later reads such as the
            // test-mode check in WinCoroutine see real values.
            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            // Получим событие о том что мы установили новую сцену.
            this.OnEvent<SceneLoaderEvent>()
                .Where(x => x.State == SceneState.Loaded && x.SceneRoot as GameScene != null)
                .Subscribe(x =>
                {
                    // Each new game scene clears the achievement list and the animation flag, so
                    // values from an earlier level cannot leak into this level's win sequence.
                    gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();
                    isFinishAnimationComplete = false;
                    unlockedAchievements.Clear();

                    var gameScene = x.SceneRoot as GameScene;

                    // показываем брифинг уровня
                    if (uFrameKernel.IsKernelLoaded)
                    {
                            // Each step starts only from the close callback of the one before: the
                            // briefing closes, then the tutorial runs, then the start panel shows.
                            ShowBriefing(() =>
                            {
                                uFrameKernel.Container.Resolve<SpellService>().ShowTutorial(() =>
                                {
                                    ShowStartPanel();
                                });
                            }, gameScene.Settings.levelNumber);
                    }

                    // Runs even when the kernel is not loaded. The level number is stored under a
                    // key built by MODE_PREFIX, and the profile is saved at once.
                    UserProfile prof = UserProfileManager.GetInstance().GetCurrentProfile();
                    prof.storage[prof.MODE_PREFIX("latest_level")] = (x.SceneRoot as GameScene).Settings.levelNumber;
                    UserProfileManager.GetInstance().Save();
                });

            // Получим событие о том, что анимация героя закончилась, и прервем ожидание.
            this.OnEvent<HeroAnimationWinFinish>().Subscribe(e =>
            {
                // The wait loop in WinCoroutine sees this flag on its next frame and ends.
                isFinishAnimationComplete = true;
            });

            this.OnEvent<LevelGameLose>().Subscribe(e => {
            });


            this.OnEvent<LevelGameWin>().Subscribe(e =>
            { 
				// A disabled controller ignores win events completely, with no music change and no
				// coroutine.
				if (enabled)
				{

                // Change the soundtrack
                SoundManager.GetInstance().PlayMusic(new[] { "track_win" });
                
					StartCoroutine(WinCoroutine());
				}
            });

            // Капаем моменты, когда нам сказали что получено достижение
            this.OnEvent<AchievementUnlockedEvent>().Subscribe(e =>
            {
                // The list keeps every name it gets, duplicates included, and WinCoroutine shows
                // each entry one after another.
                unlockedAchievements.Add(e.name);
            });

        }
        #endregion

        /// <summary>
        /// Returns the cached mode. While it is NONE, this asks for the profile with
        /// GetCurrentProfile(false); if that gives null, the result stays NONE and the next call
        /// tries again.
        /// </summary>
        public eGameMode GetGameMode()
        {
            if (gameMode == eGameMode.NONE)
            {
                UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile(false);
                if (profile != null)
                {
                    gameMode = profile.GetGameMode();
                }
            }
            return gameMode;
        }

        /// <summary>
        /// Процедура победы
        /// </summary>
        /// <param name="args">Аргументы</param>
        [WBCommand("win", "Win level")]
        public static void Win(object[] args)
        {
            // Static, so it needs no instance. The event goes through the kernel, and the
            // LevelGameWin handler of an enabled controller does the work.
            uFrameKernel.Instance.Publish(new LevelGameWin());
        }

        #region RemoveRoof
        internal void RemoveRoof(GameObject go, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            // The coroutine runs on this component, and the caller gets no handle with which to
            // stop it.
            this.StartCoroutine(_RemoveRoof(go, renderer, waitTimeout, timeout));
        }

        IEnumerator _RemoveRoof(GameObject go, SpriteRenderer renderer, float waitTimeout, float timeout)
        {
            // The starting duration is kept so that the remaining time can be turned into a
            // progress value from 1 down to 0.
            float maxTimeout = timeout;
                        //Timer start
            while (waitTimeout > 0)
            {
                waitTimeout -= Time.deltaTime;
                yield return null;
            }

            while (timeout > 0)
            {
                timeout -= Time.deltaTime;
                // Example: with a timeout of 2 and 0.5 s left, progress is 0.25. The clamp keeps
                // the last frame at 0 when the timer overshoots below zero.
                float progress = Mathf.Clamp01(timeout / maxTimeout);
                renderer.material.SetFloat("_CutOff", progress);
                yield return null;
            }

            // Reached after the cut-off value falls to 0, or at once after the delay if timeout
            // started at zero or below.
            go.SetActive(false);
        }
        #endregion

        #region WinCoroutine
        public IEnumerator WinCoroutine()
        {
            // Runs the final scene of the first Cutscene found and waits for it to end; without a
            // cutscene it pauses for a fixed second.
            var scene = GameObject.FindObjectOfType<Cutscene>();
            if (scene != null)
            {
                yield return StartCoroutine(scene.RunSceneFinal());
            } 
            else
            {
                yield return new WaitForSeconds(1.0f);

            }

            // Checks every half second while "dialogue" is the top input frame.
            while (inputService.GetCurrentFrame() == "dialogue")
            {
                yield return new WaitForSeconds(0.5f);
            }

            gameMode = UserProfileManager.instance.GetCurrentProfile().GetGameMode();

            var starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();
            // The win fireworks play for three stars or in relax mode, and the lose fireworks play
            // otherwise. Either effect may be missing from the scene.
            if (starsCount == 3 || gameMode == eGameMode.RELAX)
            {
                if (GameObject.Find("fx-fireworks-win") != null)
                {                    
                    GameObject.Find("fx-fireworks-win").GetComponent<ParticleSystem>().Play();
                }
            }
            else
            {
                if (GameObject.Find("fx-fireworks-lose") != null)
                {
                    GameObject.Find("fx-fireworks-lose").GetComponent<ParticleSystem>().Play();
                }
            }

            // InputService publishes a pause for any pushed frame other than the win frames, so
            // this frame pauses the game before the win panel.
            inputService.Push("pre-win");
            yield return new WaitForSeconds(1.0f);

            // Waits at most four seconds. Setting t to -1 when the animation flag is set ends the
            // loop on the next check.
            float t = 4f;
            while (t > 0)
            {
                t -= Time.deltaTime;

                if (isFinishAnimationComplete)
                {
                    t = -1f;
                }

                yield return null;
            }

            int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            // The stars are read again after the waits. Relax mode then forces them to 0, so a
            // relax win publishes neither LevelGameWin3Stars nor the gold achievements.
            starsCount = uFrameKernel.Container.Resolve<LevelTimeService>().GetStarsCount();

            int time = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelTime();
            int realTime = uFrameKernel.Container.Resolve<LevelTimeService>().GetLevelRealTime();
            int points = uFrameKernel.Container.Resolve<LevelTimeService>().GetAllPoints();

            if (gameMode == eGameMode.RELAX)
            {
                starsCount = 0;
            }


            if (starsCount == 3)
            {
                Publish(new LevelGameWin3Stars());
            }

            #region Проверка прохождения уровня без заклинаний
            if (!uFrameKernel.Container.Resolve<SpellService>().isSpellUsed)
            {
                var evt = new AchievementCounterEvent();
                evt.ev = "LEVEL_COMPLETE_NO_SPELL";
                evt.count = 1;
                Publish(evt);

                if (starsCount == 3 && gameMode!=eGameMode.RELAX)
                {
                    evt = new AchievementCounterEvent();
                    evt.ev = "LEVEL_COMPLETE_NO_SPELL_GOLD";
                    evt.count = 1;
                    Publish(evt);
                }
            }
            #endregion

            #region Выполнение достижения за прохождение определенного уровня
            var ev = new AchievementCounterEvent();
            // Example: currentLevel 12 gives the counter name "LEVEL_12_COMPLETE".
            ev.ev = string.Format("LEVEL_{0}_COMPLETE", currentLevel);
            ev.count = 1;
            Publish(ev);
            #endregion

            #region Если максимальное количество звезд - то это событие
            if (starsCount == 3 && gameMode != eGameMode.RELAX)
            {
                // Counts only while the stars stored in the profile for this level are below three
                // at this point, so a level that already has three stored stars does not add to
                // it.
                if (UserProfileManager.instance.GetCurrentProfile().GetStars(currentLevel) < 3)
                {
                    ev = new AchievementCounterEvent();
                    ev.ev = "LEVEL_GOLD_COMPLETE";
                    ev.count = 1;
                    Publish(ev);
                }
            }
            #endregion

            #region Быстрое прохождение уровня 33
            // Uses the value from GetLevelTime, not the real time, and fires only on level 33.
            if (time <= 300 && currentLevel == 33)
            {
                ev = new AchievementCounterEvent();
                ev.ev = "BEST_33";
                ev.count = 1;
                Publish(ev);
            }
            #endregion

            #region Показываем полученные достижения
            // Skipped in test mode or when no achievements panel exists. Each achievement waits
            // until the panel deactivates itself, then 0.4 s more before the next one.
            if (unlockedAchievements.Count > 0 && UIAchievementsPanel.instance != null && !OptionsManager.isTestMode)
            {
                for (int i = 0; i < unlockedAchievements.Count; i++)
                {
                    UIAchievementsPanel.instance.ShowAdvanced(TR._(unlockedAchievements[i]));

                    while (UIAchievementsPanel.instance.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    yield return new WaitForSeconds(0.4f);
                }
            }
            #endregion

            Debug.Log("Current game mode is: " + gameMode + " stars count: " + starsCount);

            // Gets the star count as adjusted above, so it is 0 in relax mode.
            uiWinPanel.ShowAdvanced(starsCount, time, points, realTime);
        }
        #endregion

        #region ShowBriefing
        public void ShowBriefing(Action closeCallback, int level)
        {
           // The header and description keys come from the level number: level 5 reads
           // "level_5.header" and "level_5.description". The goals text comes from GoalService.
           uiBriefingPanel.ShowWithCallback(closeCallback, TR._(
                 "level_" + level + ".header"), 
                 TR._("level_" + level +".description"),
				uFrameKernel.Container.Resolve<GoalService>().GetStringGoals());
        }
        #endregion 

        #region ShowStartPanel
        public void ShowStartPanel()
        {
            uiStartPanel.Show();
        }
        #endregion  

        public override void KernelLoaded()
		{
			base.KernelLoaded();
		}

        public void Update()
        {
        }
    }
}

/*
 * End-of-level results window. ShowAdvanced publishes the score, unlocks and saves the next map
 * level, sends analytics and fills in the elapsed time. It then fades the panel in while
 * coroutines reveal the stars, count up the points and darken an overlay. Show pushes the
 * ui-win-panel input context and Hide pops it, so the two must stay paired.
 */
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using GartaLin.Utils;
using UnityEngine.Analytics;
using Assets.Game.Components;
using UnityEngine.Analytics.Experimental;

namespace GartaLin.Components
{
	public class UIWinPanel : BaseWindow
	{
		public GameObject[] puzzleObjects;

		public Text currentTimeText;
		public Text bestTimeText;
		public Text bestResourcesText;
		public Text allPointsText;

		public Image[] stars;
		private InputService inputService;

		public override void Awake ()
		{
			base.Awake();
			// The stars start hidden, and WinPanelShow reveals them one by one.
			for (int i = 0; i < stars.Length; i ++) {
				stars[i].gameObject.SetActive(false);
			}
		}

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			// This is resolved after the kernel loads because Show and Hide need it, and the panel
			// stays hidden until Show.
			inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>(null, false, new object[]
			{

			});
			gameObject.SetActive (false);
		}

		public override void Show ()
		{
			gameObject.SetActive (true);

			// Alpha starts at zero, and iTween drives it to 1 over 0.2 s through OnAlphaUpdate.
			group.alpha = 0;
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 0,
				"to", 1,
				"onupdate", "OnAlphaUpdate",
				"time", 0.2f
				));
			group.interactable = true;
			group.blocksRaycasts = true;
			inputService.Push ("ui-win-panel");
		}

		/// <summary>
		/// Formats seconds as zero-padded mm:ss, e.g. 125 gives 02:05; minutes are not capped, so
		/// 6000 gives 100:00.
		/// </summary>
		public string FormatTime(int time)
		{
			string minuteString;
			string secondString;
			int minute = time / 60;
			minuteString = minute.ToString();
			secondString = (time % 60).ToString();

			while (minuteString.Length < 2) {
				minuteString = "0" + minuteString;
			}

			while (secondString.Length < 2) {
				secondString = "0" + secondString;
			}

			return string.Format("{0}:{1}", minuteString, secondString);
		}

		public void ShowAdvanced(int starCount, int time, int points, int realTime)
		{
			int currentLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService> ().currentLevel;

			Publish (new ScoreData {
				starsCount = starCount,
				time = time,
				pointsCount = points
			});

			// Сохраняем результаты
			UserProfile userProfile = UserProfileManager.GetInstance().GetCurrentProfile();

			// This is the index of the level that becomes unlocked, except that level 39 unlocks
			// 44 instead of 40.
			int nextMapLevelIndex = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService> ().currentLevel + 1;
			if (nextMapLevelIndex == 40) {
				nextMapLevelIndex = 44;
			}
			// The unlock flag is stored under the mode-prefixed key of that level and saved at
			// once.
			userProfile.storage[userProfile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(
				nextMapLevelIndex))] = true;
			UserProfileManager.GetInstance().Save();	

			Publish (
				new SendAnalyticsEvent {
					name = "LevelCompleted",
					parameters = new Dictionary<string, object> {
						{ "level", currentLevel.ToString () },
						{ "stars", starCount },
						{ "time", time }
					}
				}
			);
			// Milestone levels also send an event with no parameters, e.g. LevelCompleted_9.
			switch (currentLevel) {
			case 0:
			case 9:
			case 19:
			case 29:
			case 39:
			case 53:
				Publish (
					new SendAnalyticsEvent {
						name = string.Format("LevelCompleted_{0}", currentLevel)
					}
				);
				break;
			}

			AnalyticsEvent.LevelComplete (
				currentLevel, 
				currentLevel.ToString(),
				new Dictionary<string, object> {
					{ "level", currentLevel.ToString () },
					{ "stars", starCount },
					{ "time", time }
				}
			);

			// Boom! Молодец!
			string currentTime = FormatTime(realTime);
			// The localized template's time placeholder receives realTime, not the time sent to
			// analytics.
			currentTimeText.text = Template._ (TR._ ("ui.winpanel.currenttimetext"), 
				new System.Collections.Generic.Dictionary<string, string>
				{
					{"time", currentTime}
				}
			);

			Show ();		

			// The counters use the time and resource points from LevelTimeService rather than the
			// points argument.
			StartCoroutine (WinPanelShow (starCount, 
				uFrame.Kernel.uFrameKernel.Container.Resolve<LevelTimeService>().GetTimePoints(),
				uFrame.Kernel.uFrameKernel.Container.Resolve<LevelTimeService>().GetResourcesPoints()
				));

			// Проявляем собранный элемент пазла
			StartCoroutine(_BlackFade());

			// Levels 40 to 44 and level 54 never show puzzle pieces; for other levels each object
			// is visible only if that level's part is collected.
			for (int i = 0; i < puzzleObjects.Length; i ++) {
				if ((currentLevel >= 40 && currentLevel <= 44) || currentLevel == 54) {
					puzzleObjects[i].SetActive(false);
				} else {
					string puzzlePart = PuzzlePartEntity.GetPartId(currentLevel);
					puzzleObjects[i].SetActive(userProfile.IsPuzzleCollected(puzzlePart));
				}
			}
		}

		private IEnumerator _BlackFade()
		{
			// Darkens the black-panel child by half an alpha unit per second, so it reaches full
			// opacity after about 2 s.
			CanvasGroup group = transform.FindChild("black-panel").GetComponent<CanvasGroup>();
			group.alpha = 0;
			while (group.alpha < 1) {
				group.alpha += Time.deltaTime * 0.5f;
				yield return null;
			}
		}


		public void Leaderboard()
		{
			UISimpleLeaderboardWindow.instance.Show();
		}

		/// <summary>
		/// starCount must not exceed the number of star images, since each step indexes stars[i].
		/// </summary>
		IEnumerator WinPanelShow(int starCount, int timePoints, int resourcePoints)
		{
			int tSpeed = 10;
			for (int i = 0; i < starCount; i ++) {
				SoundManager.GetInstance().PlaySound("star_show");
				stars[i].gameObject.SetActive(true);
				yield return new WaitForSeconds(0.3f);
			}

			// Time points
			int timePointsLocal = 0;
			// Counts up by 10 per frame and clamps at the target, which also ends the loop; e.g. a
			// target of 25 shows 10, 20, 25.
			while (timePointsLocal != timePoints) {
				timePointsLocal += tSpeed;
				timePointsLocal = Mathf.Clamp(timePointsLocal, 0, timePoints);
				bestTimeText.text = timePointsLocal.ToString();
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForSeconds(1.0f);

			// Resorce points
			int resourcePointsLocal = 0;
			while (resourcePointsLocal != resourcePoints) {
				resourcePointsLocal += tSpeed;
				resourcePointsLocal = Mathf.Clamp(resourcePointsLocal, 0, resourcePoints);
				bestResourcesText.text = resourcePointsLocal.ToString();
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForSeconds(1.0f);

			// Last count
			int allPointsLocal = 0;
			// The total counter runs to the sum of both point values in the same steps.
			while (allPointsLocal != (resourcePoints + timePoints)) {
				allPointsLocal += tSpeed;
				allPointsLocal = Mathf.Clamp(allPointsLocal, 0, (resourcePoints + timePoints));
				allPointsText.text = allPointsLocal.ToString();
				yield return new WaitForEndOfFrame();
			}

		}

		public override void Hide ()
		{
			base.Hide();
			inputService.Pop();
		}

		public void ExitMap()
		{
			if (PreloaderService.instance != null) {
				int currentLevel = uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService > ().currentLevel;
				// Sets the profile's move-map-forward flag and saves before loading the scene that
				// follows this level.
				UserProfileManager.GetInstance().GetCurrentProfile().SetMoveMapForward(true);
				UserProfileManager.GetInstance().Save();
				PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(currentLevel), true);
			}
		}

		public void Restart()
		{
			if (PreloaderService.instance != null) {
				// Reloads the current level's scene, e.g. level 7 loads level7.
				PreloaderService.instance.LoadScene(string.Format("level{0}", uFrame.Kernel.uFrameKernel.Container.Resolve<LevelSettingsService> ().currentLevel), true);
			}
		}

		public void Update()
		{
		}
	}
}

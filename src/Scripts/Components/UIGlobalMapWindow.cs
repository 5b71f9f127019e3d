using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Assets.Game.Components;

using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;


namespace GartaLin.Components
{
	
	public class UIGlobalMapWindow : MonoBehaviour {

		public float scrollSpeed=20;

		public const float border_c=0.1f;

		public Text scoreText;
		public Image arrowLeft;
		public Image arrowRight;

		public ScrollRect scrollRect;

		private float oldLeftValue;
		private float oldRightValue;

		private UILevelMapAdvancedButton[] buttons;

		public UIRollButton rollRightButton;
		public UIRollButton rollLeftButton;

		public void Awake()
		{
			// Regular buttons take their number from their name, so "level7" gives 7. int.Parse
			// throws if the rest is not a number. Puzzle and comics buttons keep their set
			// levelNum.
			GetComponentsInChildren<UILevelMapAdvancedButton>().ToList().ForEach(x =>
			                                                                     {
				if (!x.isPuzzle && !x.isComics)
				{
					x.levelNum=int.Parse(x.name.Replace("level", string.Empty));
				}
			});
			// Sorted by levelNum with negative numbers last, so array order follows level order
			// and the saved index stays meaningful.
			buttons=GetComponentsInChildren<UILevelMapAdvancedButton>().OrderBy(x => {return x.levelNum<0?int.MaxValue:x.levelNum;}).ToArray();
		}

		/// <summary>
		/// Levels 40 to 43 and 54 count as bonus levels.
		/// </summary>
		public static bool IsBonusLevel(int level)
		{
			return level==40 || level==41 || level==42 || level==43 || level==54;
		}

		/// <summary>
		/// Afterwards only the given button is selected.
		/// </summary>
		public void Select(UILevelMapAdvancedButton button)
		{
			for (int i=0;i<buttons.Length;i++)
			{
				buttons[i].Selected=false;
			}
			button.Selected=true;
		}

		public void MainMenu() {
			if (PreloaderService.instance!=null) {
				PreloaderService.instance.LoadScene("mainmenu");
			}
		}

		public static int GetStarsCount(UserProfile profile)
		{
			int count=0;
			// Sums the best-star records for level indices 0 to 99 in the current mode.
			for (int i=0;i<100;i++)
			{
				count+=profile.GetStorageObject<int>(profile.MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(i)));
			}
			return count;
		}

		/// <summary>
		/// Looks up the level after the given one: level 5 returns the button with levelNum 6, or
		/// null.
		/// </summary>
		public UILevelMapAdvancedButton GetButtonForLevel(int level)
		{
			for (int i=0;i<buttons.Length;i++)
			{
				if (buttons[i].levelNum==level+1)
				{
					return buttons[i];
				}
			}
			return null;
		}

		public void Start()
		{
			UnityEngine.Analytics.Analytics.CustomEvent("GlobalMapEnter");
			UserProfile profile=UserProfileManager.GetInstance().GetCurrentProfile();
			// This is an index into the sorted buttons array, as written by Play.
			int latest=profile.GetStorageInt("latest_map_button");
			for (int i=0;i<buttons.Length;i++)
			{
				if (i==latest)
				{
					if (buttons[i].isPuzzle || buttons[i].isBonus)
					{
						Select(buttons[i]);
					}
					else
					if (i>=buttons.Length-1)
					{
						Select(buttons[buttons.Length-1]);
					}
					else
					{
						int levelNum=buttons[i].levelNum;
						// After 39 the map moves to levelNum 44, past the bonus levels 40 to 43.
						if (levelNum==39)
						{
							levelNum=43;
						}
						UILevelMapAdvancedButton button=GetButtonForLevel(levelNum);
						// Level 53 never advances.
						if (levelNum==53)
						{
							button=null;
						}
						// Advances only to an unlocked next level and only while the profile's
						// move-forward flag is set; Play clears that flag.
						if (button!=null && button.State!=UILevelMapAdvancedButton.eLevelState.LOCKED && profile.GetMoveMapForward())
						{
							Select(button);
						}
						else
						{
							Select(buttons[i]);
						}
					}
					break;
				}
			}
			for (int i=0;i<buttons.Length;i++)
			{
				if (buttons[i].Selected)
				{
					StartCoroutine(Scroll(buttons[i].GetComponent<RectTransform>()));
					break;
				}
			}
			scoreText.text=string.Format(TR._("ui.map.score"), GetScore());
		}

		public IEnumerator Scroll(RectTransform transform)
		{
			// Centering waits one frame, until after Start has finished.
			yield return null;
			// CenterOnItem is called by name, and SendMessage logs an error if nothing on that
			// GameObject receives it.
			scrollRect.SendMessage("CenterOnItem", transform);
		}

		public int GetScore()
		{
			int score=0;
			// The total covers level indices 0 to 59 only.
			for (int i=0;i<60;i++)
			{
				score+=UserProfileManager.instance.GetCurrentProfile().GetScore(i);
			}
			return score;
		}

		public void Play()
		{
			for (int i=0;i<buttons.Length;i++)
			{
				if (buttons[i].Selected)
				{
					UserProfile profile=UserProfileManager.GetInstance().GetCurrentProfile();
					profile.storage["latest_map_button"]=i;
					profile.SetMoveMapForward(false);
					UserProfileManager.GetInstance().Save();
					if (PreloaderService.instance!=null)
					{
						SoundManager.GetInstance().PlaySound("assign");
						// Levels 0 and 44 show their comics scene first, until the matching _open
						// key exists.
						if (buttons[i].levelNum==0)
						{
							if (!profile.storage.ContainsKey("comics1_open"))
							{
								PreloaderService.instance.LoadScene("comics1");
							}
							else
							{
								PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum));
							}
						}
						else
						if (buttons[i].levelNum==44)
						{
							if (!profile.storage.ContainsKey("comics6_open"))
							{
								PreloaderService.instance.LoadScene("comics6");
							}
							else
							{
								PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum));
							}
						}	
						else
						if (buttons[i].levelNum>-1)
						{
							PreloaderService.instance.LoadScene(string.Format("level{0}", buttons[i].levelNum));
						}
						else
						{
							// Buttons with a negative levelNum load the scene with the button's
							// own name.
							PreloaderService.instance.LoadScene(buttons[i].name);
						}
					}
					break;
				}
			}
		}

		public void Leaderboard()
		{
			if (PreloaderService.instance!=null)
			{
				PreloaderService.instance.LoadScene("leaderboards");
			}
		}

		public void Update()
		{
			// In the editor, A recenters on the selected button.
			if (Application.isEditor && Input.GetKeyDown(KeyCode.A))
			{
				for (int i=0;i<buttons.Length;i++)
				{
					if (buttons[i].Selected)
					{
						scrollRect.SendMessage("CenterOnItem", buttons[i].GetComponent<RectTransform>());
					}
				}
			}
			if (rollLeftButton && rollLeftButton.isPressed)
			{
				// Roll buttons move scrollSpeed normalized units per second, clamped to 0..1.
				scrollRect.horizontalNormalizedPosition=Mathf.Clamp01(scrollRect.horizontalNormalizedPosition-Time.deltaTime*scrollSpeed);
			}
			if (rollRightButton && rollRightButton.isPressed)
			{
				scrollRect.horizontalNormalizedPosition=Mathf.Clamp01(scrollRect.horizontalNormalizedPosition+Time.deltaTime*scrollSpeed);
			}
			var localPos=Camera.main.ScreenToViewportPoint(Input.mousePosition);
			float pointerY=localPos.y;
			float pointerX=Camera.main.ScreenToViewportPoint(Input.mousePosition).x;

			// The outer 10% of the viewport gives edge-scroll strength 0..1. For example, x=0.05
			// gives (0.1-0.05)*10=0.5, and x=0.95 gives the same on the right.
			float leftValue=Mathf.Clamp(border_c-pointerX, 0, border_c)*10;
			float rightValue=Mathf.Clamp(pointerX-0.9f, 0, border_c)*10;

			// Strength rises slowly (factor 2) and falls fast (factor 100). Lerp clamps t, so at
			// low frame rates it snaps.
			leftValue=Mathf.Lerp(oldLeftValue, leftValue, Time.deltaTime*(leftValue<oldLeftValue?100:2));
			rightValue=Mathf.Lerp(oldRightValue, rightValue, Time.deltaTime*(rightValue<oldRightValue?100:2));

			// Edge scrolling works only in the vertical band 0.3..0.7 and never while the left
			// mouse button is held.
			if (pointerY<0.3f || pointerY>0.7f)
			{
				leftValue=rightValue=0;
			}

			if (Input.GetMouseButton(0))
			{
				leftValue=rightValue=0;
			}

			// Arrow alpha shows the current edge-scroll strength.
			arrowLeft.color=new Color(1, 1, 1, leftValue);
			arrowRight.color=new Color(1, 1, 1, rightValue);
			scrollRect.horizontalNormalizedPosition=Mathf.Clamp01(scrollRect.horizontalNormalizedPosition+Time.deltaTime*scrollSpeed*rightValue);
			scrollRect.horizontalNormalizedPosition=Mathf.Clamp01(scrollRect.horizontalNormalizedPosition-Time.deltaTime*scrollSpeed*leftValue);
			// The value is stored after zeroing, so the next frame eases up from zero.
			oldLeftValue=leftValue;
			oldRightValue=rightValue;
		}

		public void Castle()
		{
			if (PreloaderService.instance!=null)
			{
				PreloaderService.instance.LoadScene("castle");
			}
		}

		/// <summary>
		/// Levels 9, 19, 29, 39 and 53 lead to a comics scene, but only until its _open key exists.
		/// After that the map is used. Whenever the map would come next and the castle needs
		/// opening, the castle goes first.
		/// </summary>
		public static string GetNextSceneAfterLevel(int levelNum)
		{
			string scene=GetMapScene();
			if (levelNum==9)
			{
				scene="comics2";
			}
			if (levelNum==19)
			{
				scene="comics3";
			}
			if (levelNum==29)
			{
				scene="comics4";
			}
			if (levelNum==39)
			{
				scene="comics5";
			}
			if (levelNum==53)
			{
				scene="comics7";
			}
			if (scene!=GetMapScene())
			{
				UserProfile profile=UserProfileManager.GetInstance().GetCurrentProfile();
				if (profile.storage.ContainsKey(scene+"_open"))
				{
					scene=GetMapScene();
				}
			}
			if (scene==GetMapScene() && UserProfileManager.GetInstance().GetCurrentProfile().IsNeedOpenCastle()) {
				scene="castle";
			}
			return scene;
		}

		public static string GetMapScene()
		{
			return "map_ce";
		}
	}

}

/*
 * Shows an achievement icon on the global map, dimmed while the current profile has not unlocked
 * it. Hovering it shows a translated hint through the shared UIMapHint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using GartaLin.Classes;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Components
{
	public class UIGlobalMapAchievement : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler  {
		
		public string achievementId="achievement_spell_0";

		public void Start() {
			// An empty id falls back to the GameObject's name.
			if (string.IsNullOrEmpty(achievementId)) {
				achievementId=name;
			}
			UserProfile profile=UserProfileManager.GetInstance().GetCurrentProfile();
			// Locked achievements are drawn at half alpha (0.5) and unlocked ones fully opaque.
			GetComponent<Image>().color=(!profile.IsAchievementUnlocked(achievementId))?new Color(1f, 1f, 1f, .5f):new Color(1f, 1f, 1f, 1f);
		}

		public string GetHeader()
		{
			return "ui.map.achievement";
		}

		public string GetDescription()
		{
			// The achievement id itself serves as the translation key for the hint text.
			return achievementId;
		}		

		public void OnPointerEnter (PointerEventData eventData)
		{
			UIMapHint.instance.ShowHint(GetComponent<RectTransform>().position, TR._(GetHeader()), TR._(GetDescription()));
		}

		public void OnPointerExit (PointerEventData eventData)
		{
			UIMapHint.instance.HideHint();
		}
	}
}

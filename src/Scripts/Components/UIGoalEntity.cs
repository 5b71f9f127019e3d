/*
 * Shows one level goal in a list: its description text, and a completion animation and FX the
 * first time the goal reports complete. While the pointer hovers it, the goal gets start and stop
 * highlight calls plus repeated ticks driven by a one-second Timer or by clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Classes.Goals;

namespace GartaLin.Components
{
	public class UIGoalEntity : Entity, IPointerDownHandler,IPointerExitHandler, IPointerEnterHandler
	{
		public BaseGoal goal;
		Text header;
		Image normal;
		Image check;
		Image mark;
		Timer highlightTimer = new Timer(1f);
		bool isHighlight;
		RectTransform rectTransform;
		/// <summary>
		/// Keeps the completion FX to one play, however often UpdateState runs after the goal is
		/// complete.
		/// </summary>
		bool isAlreadyCompleted;


		public override void Awake()
		{
			base.Awake();
			// Child paths are fixed; a missing child throws here.
			header = transform.FindChild("Text").GetComponent<Text>();
			normal = transform.FindChild("Image/normal").GetComponent<Image>();
			check = transform.FindChild("Image/checked").GetComponent<Image>();
			mark =  transform.FindChild("Text/mark-image").GetComponent<Image>();
			rectTransform=GetComponent<RectTransform>();
		}

		/// <summary>
		/// Refreshes the text from the goal; callers decide when to invoke it.
		/// </summary>
		public void UpdateState()
		{
			header.text = goal.GetDescription();
			if (goal.IsComplete()) 
			{
				Animator animator = GetComponent<Animator>();
				animator.SetBool("isComplete",true);
				// The Animator flag is set on every call, but the FX is published only on the
				// first call that sees the goal complete.
				if (!isAlreadyCompleted)
				{
					var cmd = new PlayFXCmd();
					cmd.fxName = "fx-level-target";
					cmd.position = normal.transform.position;
					Publish(cmd);
				}
				isAlreadyCompleted=true;
			}	
		}
		
		public void Update()
		{			
			// Forces unit scale every frame, overriding any scale change made elsewhere.
			rectTransform.localScale=Vector3.one;
			// Ticks only while hovered, whenever highlightTimer.Tick() reports true.
			if (isHighlight && highlightTimer.Tick())
			{
				goal.OnHighlightTick();
			}
			
		}
		
		public void OnPointerEnter (PointerEventData eventData)
		{
			isHighlight = true;
			goal.OnHighlightStart();
		}
		
		public void OnPointerExit (PointerEventData eventData)	
		{
			isHighlight = false;
			goal.OnHighlightStop();
		}
		
		public void OnPointerDown (PointerEventData eventData)
		{
			// A click during hover triggers an extra tick right away instead of waiting for the
			// timer.
			if (isHighlight)
			{
				goal.OnHighlightTick();
			}
		}
	}
}

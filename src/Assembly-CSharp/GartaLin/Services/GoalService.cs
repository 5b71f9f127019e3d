/*
 * Runs a level's goals. When a game scene loads, CreateGoals builds one BaseGoal per goal section
 * listed in the level config and queues UI entries for the goals that are not hidden. Game events
 * are forwarded to every goal. UpdateGoals then removes completed goals, gives UI entries to the
 * follow-up goals they name, and publishes a win when none remain. Attention highlighting always
 * follows the first goal in the list. UI creation and removal are queued on a CommandSequencer
 * that Update advances each frame, and both the queued commands and the UI refresh share
 * currentUIGoals.
 */
using System;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GartaLin.Services;
using GartaLin.Interfaces;
using uFrame.IOC;
using GartaLin.Classes.Goals;
using GartaLin.Components;
using System.Reflection;
using UniRx;
using System.Linq;
using GartaLin.Classes;

namespace GartaLin.Services
{
	public class GoalUpdateAttentionCmd
	{
		
	}

	public class GoalEventCmd
	{
		public string ev;
		public object[] data;
	}

	/// <summary>
	/// Queued UI action: it takes a pooled entry by the service's poolName, binds the goal,
	/// registers the entry in currentUIGoals and refreshes its display.
	/// </summary>
	internal class CreateGoalCmd : CommandSequencerAction
	{
		BaseGoal goal; GoalService service;

		public CreateGoalCmd(GoalService service, BaseGoal goal)
		{
			this.service = service;
			this.goal = goal;
		}

		public override bool Update ()
		{
			var entity = service.poolService.Fetch(service.poolName) as UIGoalEntity;
			entity.goal = goal;
			// The z position and the scale are reset whatever the pooled object held before.
			var loc = entity.transform.localPosition;
			loc.z = 0;
			entity.transform.localPosition = loc;
			entity.transform.localScale = Vector3.one;
			service.currentUIGoals.Add(entity);
			entity.UpdateState();
			return true;
		}
	}

	public class GoalService : SystemServiceMonoBehavior
	{
		[Inject] public PoolService poolService;
		[Inject] public AttentionService attentionService;
		public Transform panelTransform;
		public string poolName;
		
		List<BaseGoal> currentGoals = new List<BaseGoal>();
		/// <summary>
		/// Holds the ids of goals completed in this scene. It is reset on every game scene load.
		/// </summary>
		List<string> completedGoals = new List<string>();
		public List<UIGoalEntity> currentUIGoals = new List<UIGoalEntity>();
		
		public override void Setup ()
		{
			base.Setup ();
			// Only scene loads whose root is a GameScene rebuild the goals.
			OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Loaded && x.SceneRoot is GameScene).Subscribe(x => {
				completedGoals = new List<string>();
				CreateGoals();
			});

			OnEvent<LevelGameStart>().Subscribe(x => {
				HighlightNextGoal();
			});

			OnEvent<GoalUpdateAttentionCmd>().Subscribe(x => {
				HighlightNextGoal();
			});

			OnEvent<GoalEventCmd>().Subscribe(x => {
				OnGoalEvent(x.ev, x.data);
			});

			OnEvent<EventResourcesChanged>().Subscribe(x => {
				UpdateGoals();
			});

			OnEvent<EventTaskCancelled>().Subscribe(x => {
				HighlightNextGoal();
			});
			
			// InitUI needs "goals-panel" to be findable, that is active, when Setup runs.
			InitUI();
		}

		void OnGoalEvent(string ev, params object[] data)
		{
			for (int i = 0; i < currentGoals.Count; i++) {
				currentGoals[i].OnEvent(ev, data);
			}
			UpdateGoals();
		}

		public string[] GetStringGoals()
		{
			// Goals whose section sets "hidden" are left out of the description list.
			return currentGoals.Where(x=>!x.accessor.GetBool("hidden", false)).Select(x=>x.GetDescription()).ToArray();
		}
		
		void UpdateGoals()
		{
			// Completed goals are collected first and removed afterwards, so removing them does
			// not shift the indices being iterated. "job_done" plays once for each completed goal.
			List<BaseGoal> removeGoals = null;
			for (int i = 0; i < currentGoals.Count; i++) {
				if(currentGoals[i].IsComplete())	
				{
					if(removeGoals == null)
						removeGoals = new List<BaseGoal>();
					removeGoals.Add(currentGoals[i]);
					SoundManager.GetInstance().PlaySound("job_done");
				}
			}

			if(removeGoals != null)
			for (int i = 0; i < removeGoals.Count; i++) {
				DehighlightGoal(removeGoals[i]);
				completedGoals.Add(removeGoals[i].id);
				removeGoals[i].Stop();
				currentGoals.Remove(removeGoals[i]);

				var acc = removeGoals[i].accessor;
				// The UI row is removed only when the goal names follow-ups under "activate".
				// Other completed goals keep their row, which UpdateUIGoals keeps refreshing.
				if(acc.GetStringArray("activate").Length>0)
				{
					RemoveUIGoal(removeGoals[i]);
				}
				var ids = acc.GetStringArray("activate");
				foreach (var item in ids) {
					// CreateGoalById only searches currentGoals, so a follow-up id gets a UI entry
					// only if the goal already exists, such as a hidden goal built in CreateGoals.
					CreateGoalById(item);
				}

				// The list reaches zero only at the removal that empties it, so the win sound and
				// event fire once per pass.
				if(currentGoals.Count == 0)
				{
					SoundManager.GetInstance().PlaySound("game_complete");
					Publish(new LevelGameWin());
				}

			}
			UpdateUIGoals();
			HighlightNextGoal();
		}

		void CreateGoalById(string id)
		{
			var goal = currentGoals.Find(x=>x.id == id);
			if(goal != null)
			{
				AddUIGoal(goal, true);
			}
		}

		IniSectionAccessor FindGoalAccessorById(string id)
		{
			// Searches the level's goal sections in order and returns the first whose "id" string
			// matches, or null if none does.
			var goalIds = uFrameKernel.Container.Resolve<LevelSettingsService>().levelConfig.GetStringArray("goal");
			for (int i = 0; i < goalIds.Length; i++) {
				var section = ConfigDatabase.instance.GetSection("levelbalance", goalIds[i]);
				if(section.GetString("id", string.Empty) == id)
					return section;
			}
			
			return null;
		}

		void CreateGoals()
		{
			var goalIds = uFrameKernel.Container.Resolve<LevelSettingsService>().levelConfig.GetStringArray("goal");

			currentGoals = new List<BaseGoal>();
			for (int i = 0; i < goalIds.Length; i++) {
				var section = ConfigDatabase.instance.GetSection("levelbalance", goalIds[i]);
					if(!section.GetBool("hidden", false))
					{
						// For example, type "Collect" resolves to
						// "GartaLin.Classes.Goals.Collect", matched without regard to case.
						// GetType throws if no such type exists, and the type needs a constructor
						// that accepts the section.
						var type = "GartaLin.Classes.Goals." + section.GetString("type",string.Empty);
						Type goalType = Assembly.GetExecutingAssembly().GetType(type, true, true);
						currentGoals.Add(Activator.CreateInstance(goalType, section) as BaseGoal);
						AddUIGoal(currentGoals[currentGoals.Count-1]);
					}
					else
					{
						var type = "GartaLin.Classes.Goals." + section.GetString("type",string.Empty);
						Type goalType = Assembly.GetExecutingAssembly().GetType(type, true, true);
						currentGoals.Add(Activator.CreateInstance(goalType, section) as BaseGoal);
					}
			}
		}

		public void DehighlightGoal(BaseGoal goal)
		{
			
			// GetTargets may return null, in which case nothing is hidden.
			var targets = goal.GetTargets();
			if(targets != null)
			foreach (var item in targets) {
				if(item.GetComponent<IHintable>() != null)
				{
					Publish(new HideAttentionCmd{target = item.GetComponent<IHintable>()});
				}
			}
		}

		public void HighlightNextGoal()
		{
			// Only the first goal is highlighted, so the goal order in the level config sets the
			// priority.
			if(currentGoals.Count>0)
			{
				tmpListToHighlight.Clear();
				var goal = currentGoals[0];
				var targets = goal.GetAttentionTargets();
				if(targets != null)
				foreach (var item in targets) {
					// Targets carrying IHintable must also carry ResourceMapEntity. Targets with
					// no available work or with a task already pending are skipped.
					if(item.GetComponent<IHintable>() != null && item.GetComponent<ResourceMapEntity>().IsWorkAvailable() && !item.GetComponent<ResourceMapEntity>().IsTaskPending())
					{
						tmpListToHighlight.Add(item.GetComponent<IHintable>());
					}
				}
				// This is called even when the filtered list is empty.
				attentionService.Show(tmpListToHighlight);
			}
		}

		List<IHintable> tmpListToHighlight = new List<IHintable>();

		public void InitUI()
		{
			panelTransform = GameObject.Find("goals-panel").transform;
			// The panel's first child serves as the template: its name becomes the pool key, it is
			// registered with no pre-created copies, and it is then hidden.
			poolName = panelTransform.GetChild(0).name;
			poolService.Register(panelTransform.GetChild(0).gameObject.GetComponent<UIGoalEntity>(), 0);
			panelTransform.GetChild(0).gameObject.SetActive(false);

			OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x => {
				currentUIGoals.Clear();
			});
		}

		public void Update ()
		{
			// Queued UI commands run here, so goal rows appear and disappear in push order rather
			// than at the moment of the call.
			sequencer.Update();
		}

		CommandSequencer sequencer = new CommandSequencer();

		public void AddUIGoal(BaseGoal goal, bool animated = false)
		{
			if(!animated)
			{
				sequencer.PushCmd(new CreateGoalCmd(this, goal));
			}
			else
			{
				// Goals activated as follow-ups take the animated path.
				sequencer.PushCmd(new CreateGoalAnimatedCmd(this, goal));
			}
		}

		public UIGoalEntity GetUIGoalFor(BaseGoal goal)
		{
			for (int i = 0; i < currentUIGoals.Count; i++) {
				if(currentUIGoals[i].goal == goal)
					return currentUIGoals[i];
			}
			return null;
		}

		public void RemoveUIGoal(BaseGoal goal)
		{
			sequencer.PushCmd(new RemoveGoalCmd(this, goal));

		}

		public void UpdateUIGoals()
		{
			// Every row is refreshed, not only those whose goal changed.
			for (int i = 0; i < currentUIGoals.Count; i++) {
				currentUIGoals[i].UpdateState();
			}
		}
	}
}

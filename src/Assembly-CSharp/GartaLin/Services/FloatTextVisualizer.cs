/*
 * Shows a single floating text label that rises from a position and is then returned to the pool.
 * Setup registers one pooled label and subscribes to ShowFloatText and to scene unload. On scene
 * unload the tracking list is cleared without releasing anything. HideAll stops the tweens and
 * releases the labels through the same completion method iTween calls.
 */
using System;
using uFrame.Kernel;
using uFrame.IOC;
using GartaLin.Classes;
using UnityEngine;
using System.Collections.Generic;
using GartaLin.Services;
using UniRx;

namespace GartaLin.Services
{
	public class ShowFloatText
	{
		public Vector3 position;
		public string text;
	}

	public class FloatTextVisualizer : SystemServiceMonoBehavior
	{
		[Inject] public PoolService poolService;
		public FloatTextEntity original;
		
		public override void Setup ()
		{
			base.Setup ();

			poolService.Register(original, 1);
			
			OnEvent<ShowFloatText>().Subscribe(x => {
				ShowResources(x.text, x.position);
			});
			OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x => {
				entities.Clear();
			});
		}

		List<FloatTextEntity> entities = new List<FloatTextEntity>();
		
		public void ShowResources(string text, Vector3 position)
		{
			var entity = poolService.Fetch(original.name) as FloatTextEntity;
			// Because i stays 0, the tween has no delay and rises 0.5 units over 2 seconds.
			var i = 0;
				entity.Setup(text);
				entity.GetComponent<RectTransform>().localScale = Vector3.one;
				entity.GetComponent<RectTransform>().position = position;
				iTween.MoveAdd(entity.gameObject, iTween.Hash("delay",i*0.2f, "oncomplete", "OnCompleteAnimationText", "y", 0.5f+i*0.2f, "time", 2f, "oncompletetarget",gameObject, "oncompleteparams", entity));
				entities.Add(entity);
		}
		
		public void HideAll()
		{
			// The loop runs backwards because OnCompleteAnimationText removes each entry from the
			// list.
			for (int i = entities.Count - 1; i >= 0; i--) {
				iTween.Stop(entities[i].gameObject);
				OnCompleteAnimationText(entities[i]);
			}
		}
		
		public void OnCompleteAnimationText(object entity)
		{
			// The label is untracked and then released to the pool by name.
			entities.Remove(entity as FloatTextEntity);
			poolService.Release(entity as FloatTextEntity);
		}
		
	}
}

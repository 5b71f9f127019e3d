/*
 * Shows floating labels for a set of resources, rising from a position. Setup pre-creates five
 * pooled labels and subscribes to ShowFloatResources and to scene unload. ShowResources fetches
 * one label per resource, plays an effect, and starts a staggered iTween rise. Each label goes
 * back to the pool when its tween completes. HideAll ends every tracked label early through the
 * same completion method.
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
	public class ShowFloatResources
	{
		public Resource[] resources;
		public Vector3 position;
		/// <summary>
		/// The default colour is red 1, green 1, blue 124/255 ≈ 0.49.
		/// </summary>
		public Color color = new Color(1,1,124/255.0f,1);
		public string prefix = string.Empty;
	}
	
	public class FloatResourceVisualizer : SystemServiceMonoBehavior
	{
		[Inject] public PoolService poolService;
		public FloatResourceEntity original;
		
		public override void Setup ()
		{
			base.Setup ();

			poolService.Register(original, 5);
			
			OnEvent<ShowFloatResources>().Subscribe(x => {
				ShowResources(x.resources, x.position, x.color, x.prefix);
			});

			OnEvent<SceneLoaderEvent>().Where(x=>x.State == SceneState.Unloaded).Subscribe(x => {
				// References are dropped without releasing the labels to the pool.
				entities.Clear();
			});
		}

		List<FloatResourceEntity> entities = new List<FloatResourceEntity>();
		
		public void ShowResources(Resource[] resources, Vector3 position, Color color, string prefix)
		{
			for (int i = 0; i < resources.Length; i++) {
				var entity = poolService.Fetch(original.name) as FloatResourceEntity;
				entity.Setup(resources[i], color, prefix);
				entity.GetComponent<RectTransform>().localScale = Vector3.one;
				entity.GetComponent<RectTransform>().position = position;

				// One effect is published per resource, all at the same position.
				Publish(new PlayFXCmd {position = position, fxName = "fx-resource-development"});
				// rev makes earlier labels rise further. With 3 resources: i=0 waits 0 s and rises
				// 2, i=1 waits 0.3 s and rises 1.5, i=2 waits 0.6 s and rises 1.
				int rev = resources.Length - i -1;
				// iTween calls OnCompleteAnimation by name on this service's GameObject and passes
				// the label as the parameter.
				iTween.MoveAdd(entity.gameObject, iTween.Hash("delay",i*0.3f, "y", 1+rev*0.5f, "time", 2f, "oncompletetarget",gameObject, "oncomplete", "OnCompleteAnimation", "oncompleteparams", entity));
				entities.Add(entity);
			}
		}
		
		public void HideAll()
		{
			// The loop runs backwards because OnCompleteAnimation removes each entry from the
			// list.
			for (int i = entities.Count - 1; i >= 0; i--) {
				iTween.Stop(entities[i].gameObject);
				OnCompleteAnimation(entities[i]);
			}
		}
		
		public void OnCompleteAnimation(object entity)
		{
			entities.Remove(entity as FloatResourceEntity);
			poolService.Release(entity as FloatResourceEntity);
		}
		
	}
}

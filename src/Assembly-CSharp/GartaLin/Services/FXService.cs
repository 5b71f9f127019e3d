/*
 * Plays pooled effect objects at world positions. Setup registers every effect prefab with the
 * pool and routes play and stop commands to Play and ForceStopByOwner. Each Play runs its own
 * coroutine. The coroutine fetches an instance by name and starts emission, then tracks the
 * instance in currentList until it has finished playing, and finally returns it to the pool.
 * Stopping works by setting a flag on every tracked instance with the given owner; the coroutines
 * poll this flag.
 */
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;
using System.Collections.Generic;
using GartaLin.Services;
using System.Collections;
using UniRx;
using uFrame.IOC;

namespace GartaLin.Services
{
	public class PlayFXCmd
	{
		public Vector3 position;
		public float timeout;
		public string fxName;
		public Entity owner;
	}

	public class StopFxCmd
	{
		public Entity owner;
	}

	public class FXService : SystemServiceMonoBehavior
	{
		public FXEntity[] originals;

		[Inject] public PoolService poolService;

		public override void Setup ()
		{
			base.Setup ();

			for (int i = 0; i < originals.Length; i++) {
				// One instance of each effect is pre-created.
				poolService.Register(originals[i], 1);
			}

			OnEvent<PlayFXCmd>().Subscribe(x => {
				Play(x.fxName, x.position, x.timeout, x.owner);
			});

			OnEvent<StopFxCmd>().Subscribe(x => {
				ForceStopByOwner(x.owner);
			});
		}

		public void Play(string fxName, Vector3 position, float timeout = -1, Entity owner = null)
		{
			StartCoroutine(_Play(fxName, position, timeout, owner));
		}

		List<FXEntity> currentList = new List<FXEntity>();

		public void ForceStopByOwner(Entity owner)
		{
			for (int i = 0; i < currentList.Count; i++) {
				// Owners are compared by reference. A null owner matches every effect that was
				// played without one.
				if(currentList[i].owner == owner)
					currentList[i].stopFlag = true;
			}
		}

		public IEnumerator _Play(string fxName, Vector3 position, float timeout, Entity owner)
		{
			// fxName must match a registered pool name. If the fetched object is not an FXEntity,
			// the cast yields null.
			var entity = poolService.Fetch(fxName) as FXEntity;
			entity.owner = owner;
			entity.transform.position = position;
			entity.StartEmission();
			currentList.Add(entity);
			// A positive timeout emits until it runs out or a stop is requested. For example, 1.5
			// counts down by the frame delta until it reaches zero. Otherwise the coroutine waits
			// 0.2 s so the effect has started before IsPlaying is polled.
			if(timeout>0)
			{
				while(timeout>0 && !entity.stopFlag)
				{
					timeout-=Time.deltaTime;
					yield return null;
				}
				entity.StopEmission();
			}
			else
			{
				yield return new WaitForSeconds(0.2f);
			}
			// The coroutine waits for remaining particles to finish, giving up after 60 seconds of
			// accumulated frame time.
			float warnTime = 0;
			while(entity.IsPlaying())
			{
				if(entity.stopFlag)
					entity.StopEmission();
				warnTime += Time.deltaTime;
				if(warnTime >60)
				{
					Debug.Log("Force stop: " + fxName);
					break;
				}
				yield return null;
			}

			// The instance is untracked before release, so later stop requests no longer reach it.
			currentList.Remove(entity);
			poolService.Release(entity);
		}
	}
}

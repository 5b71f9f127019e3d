/*
 * Keeps object pools of Entity prefabs under this service's transform, backed by a PoolManager
 * that calls back into this class to clone and destroy instances. Register creates a pool for a
 * prefab, can pre-fill it, and records a root GameObject for later teardown; Fetch and Release
 * hand instances out by pool name and take them back. When a scene unloads, the pools are cleared
 * and every recorded root is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using GartaLin;
using GartaLin.Classes.Pool;

namespace GartaLin.Services
{
    public class PoolService : SystemServiceMonoBehavior
    {
        public PoolManager<Entity> poolManager;
        public List<GameObject> createdGameObjects;

        public override void Setup()
        {
            base.Setup();

            // PopulateFunction and DestroyFunction are the callbacks the manager uses to create
            // and dispose of instances.
            this.poolManager = new PoolManager<Entity>(this.PopulateFunction, this.DestroyFunction);

            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x => { this.Unload(); });
        }

        public void Unload()
        {
            this.poolManager.Clear();
            // Pools are cleared before the roots are destroyed, and the list is then emptied so a
            // later Unload does not destroy the same objects again.
            foreach (var rootObj in this.createdGameObjects)
            {
                Destroy(rootObj);
            }
            this.createdGameObjects.Clear();
        }

        private void DestroyFunction(Entity entity)
        {
            UnityEngine.Object.Destroy(entity.gameObject);
        }

        private Entity PopulateFunction(Entity original)
        {
            var instance = GameObject.Instantiate(original.gameObject);
            // Resets the clone's name to the original's, because Unity appends "(Clone)" to
            // instantiated copies.
            instance.name = original.name;
            // A clone sits beside the original when the original has a parent. Otherwise it goes
            // under this service's child of the same name; if no such child exists, Find returns
            // null and the clone stays at the scene root.
            instance.transform.SetParent(original.transform.parent != null ? original.transform.parent : this.transform.Find(instance.name));
            return instance.GetComponent<Entity>();
        }

        public void Register(Entity entity, int warmUpCount = 0)
        {
            GameObject rootObject = new GameObject(entity.GetPoolName());
            rootObject.transform.parent = this.transform;

            var pooler = this.poolManager.Create(entity);
            if (warmUpCount > 0)
            {
                // Only positive counts pre-create instances; zero or a negative count leaves the
                // pool unwarmed.
                pooler.Warmup(warmUpCount);
            }
            this.createdGameObjects.Add(rootObject);
        }

        public Entity Fetch(string name)
        {
            return this.poolManager.Fetch(name);
        }

        public void Release(Entity entity)
        {
            this.poolManager.Release(entity);
        }

        public bool Contains(string name)
        {
            return this.poolManager.Contains(name);
        }
    }
}

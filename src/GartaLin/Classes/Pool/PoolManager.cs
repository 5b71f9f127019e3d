/*
 * Keeps one Pooler per original object, keyed by the original's name, all sharing the populate and
 * destroy functions given here. Fetch reaches a pooler by name, while Release searches for the
 * pooler that owns the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    /// <summary>
    /// Пулы объектов по имени оригинала.
    /// </summary>
    public class PoolManager<T> where T : Component
    {
        private Func<T, T> populateFunction;
        private Action<T> destroyFunction;
        private Dictionary<string, Pooler<T>> poolers = new Dictionary<string, Pooler<T>>();

        public PoolManager(Func<T, T> populateFunction, Action<T> destroyFunction)
        {
            this.populateFunction = populateFunction;
            this.destroyFunction = destroyFunction;
        }

        public Pooler<T> Create(T original)
        {
            var pooler = new Pooler<T>(original, populateFunction, destroyFunction);
            // A second original with the same name replaces the earlier pooler in the map, and
            // Fetch, Release and Clear no longer reach that earlier pooler.
            poolers[original.name] = pooler;
            return pooler;
        }

        public bool Contains(string name)
        {
            return poolers.ContainsKey(name);
        }

        public T Fetch(string name)
        {
            // An unknown name throws KeyNotFoundException, so check Contains first.
            return poolers[name].Fetch();
        }

        public void Release(T obj)
        {
            // An object that no pooler owns is ignored.
            foreach (var pooler in poolers.Values)
            {
                if (pooler.Owns(obj))
                {
                    pooler.Release(obj);
                    return;
                }
            }
        }

        public void Clear()
        {
            foreach (var pooler in poolers.Values)
            {
                pooler.Clear();
            }
            poolers.Clear();
        }
    }
}

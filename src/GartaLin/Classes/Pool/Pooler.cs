/*
 * Keeps reusable copies of one original component so objects are not created and destroyed over
 * and over. New copies come from populateFunction, and every copy is recorded in all. Released
 * copies are switched off and stacked in free, and Fetch takes the most recently released copy
 * before it creates another. Each fetch and release sends OnPoolFetch or OnPoolRelease to the
 * object. Clear hands every live copy to destroyFunction and empties both collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    /// <summary>
    /// Пул копий одного оригинала: свободные копии выключены.
    /// </summary>
    public class Pooler<T> where T : Component
    {
        private T original;
        private Func<T, T> populateFunction;
        private Action<T> destroyFunction;
        /// <summary>
        /// Copies waiting for reuse, last released on top; every entry is also in all.
        /// </summary>
        private Stack<T> free = new Stack<T>();
        private List<T> all = new List<T>();

        public Pooler(T original, Func<T, T> populateFunction, Action<T> destroyFunction)
        {
            this.original = original;
            this.populateFunction = populateFunction;
            this.destroyFunction = destroyFunction;
        }

        public void Warmup(int count)
        {
            // Each new copy goes through Release, so warmed copies start switched off and have
            // already received OnPoolRelease.
            for (int i = 0; i < count; i++)
            {
                Release(Populate());
            }
        }

        private T Populate()
        {
            var obj = populateFunction(original);
            all.Add(obj);
            return obj;
        }

        public T Fetch()
        {
            var obj = free.Count > 0 ? free.Pop() : Populate();
            obj.gameObject.SetActive(true);
            obj.SendMessage("OnPoolFetch", SendMessageOptions.DontRequireReceiver);
            return obj;
        }

        public bool Owns(T obj)
        {
            return all.Contains(obj);
        }

        public void Release(T obj)
        {
            // A second release of the same object is ignored, so free never holds one copy twice
            // and two Fetch calls cannot return the same copy.
            if (free.Contains(obj))
            {
                return;
            }
            obj.SendMessage("OnPoolRelease", SendMessageOptions.DontRequireReceiver);
            obj.gameObject.SetActive(false);
            free.Push(obj);
        }

        public void Clear()
        {
            foreach (var obj in all)
            {
                // Skips copies Unity has already destroyed elsewhere, which compare equal to null.
                if (obj != null)
                {
                    destroyFunction(obj);
                }
            }
            all.Clear();
            free.Clear();
        }
    }
}

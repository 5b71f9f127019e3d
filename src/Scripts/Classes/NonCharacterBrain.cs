/*
 * A first-in, first-out task runner for non-player entities. Update starts the front task on first
 * use and updates it. A task whose Update returns true is dequeued and stopped, and the next task
 * is started and updated in the same call, so several instant tasks can finish within one frame.
 * Events reach only the front task.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin
{
    public class NonCharacterBrainTask
    {
        protected GameObject owner;
        private bool isStarted;

        public void SetOwner(GameObject entity)
        {
            this.owner = entity;
        }

        public virtual void Start()
        {
            isStarted = true;
        }

        public virtual void Stop()
        {
            isStarted = false;
        }

        /// <summary>
        /// A base task reports itself finished on its first update.
        /// </summary>
        public virtual bool Update() { return true; }

        public bool IsStarted()
        {
            return isStarted;
        }

        public virtual void SendEvent(string ev)
        {

        }
    }

    public class NonCharacterBrain
    {
        protected GameObject owner;
        protected Queue<NonCharacterBrainTask> queue = new Queue<NonCharacterBrainTask>();

        public NonCharacterBrain(GameObject owner)
        {
            this.owner = owner;
        }

        public NonCharacterBrainTask GetCurrentTask()
        {
            return queue.Count > 0 ? queue.Peek() : null;
        }

        public void Update()
        {
            var flag = true;
            // Repeats until the queue is empty or the front task returns false, i.e. is still
            // running.
            while (flag)
            {
                flag = false;

                if (queue.Count > 0)
                {
                    var task = queue.Peek();

                    if (!task.IsStarted())
                    {
                        task.Start();
                    }

                    if (task.Update())
                    {
                        queue.Dequeue();
                        task.Stop();
                        flag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stop is called only on tasks that were started; the rest are just dropped.
        /// </summary>
        public void Reset()
        {
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.IsStarted())
                {
                    t.Stop();
                }
            }
        }

        public void PushTask(NonCharacterBrainTask task)
        {
            // The brain's owner is handed to each task as it is queued.
            task.SetOwner(owner);
            queue.Enqueue(task);
        }

        public void SendEvent(string ev)
        {
            var task = GetCurrentTask();
            if (task != null)
            {
                task.SendEvent(ev);
            }
        }

        public int GetTaskCount()
        {
            return queue.Count;
        }
    }
}

/*
 * Runs a character's tasks one after another from a FIFO queue. Update starts the head task and
 * calls its Update; once that returns true, it dequeues the task, stops it and moves on to the
 * next. Several tasks can therefore finish within one Update call. PushTask gives each task the
 * owning character before queuing it.
 */
using System.Collections.Generic;

namespace GartaLin.Classes
{
    /// <summary>
    /// Очередь задач персонажа: задачи выполняются по одной, пока Update задачи не вернет true.
    /// </summary>
    public class Brain
    {
        private CharacterEntity owner;
        private Queue<BrainTask> queue = new Queue<BrainTask>();

        public Brain(CharacterEntity owner)
        {
            this.owner = owner;
        }

        public BrainTask GetCurrentTask()
        {
            return queue.Count > 0 ? queue.Peek() : null;
        }

        public void Update()
        {
            while (queue.Count > 0)
            {
                var task = queue.Peek();
                if (!task.IsStarted())
                {
                    task.Start();
                }
                // Start may have cleared the queue, for example through Reset, or put another task
                // at its head. In that case this task must not be updated again.
                if (queue.Count == 0 || queue.Peek() != task)
                {
                    return;
                }
                var done = task.Update();
                if (queue.Count == 0 || queue.Peek() != task || !done)
                {
                    return;
                }
                queue.Dequeue();
                task.Stop();
            }
        }

        public void Reset()
        {
            // The queue is emptied before any Stop runs, and only tasks that were started get
            // Stop.
            var tasks = queue.ToArray();
            queue.Clear();
            foreach (var task in tasks)
            {
                if (task.IsStarted())
                {
                    task.Stop();
                }
            }
        }

        public void PushTask(BrainTask task)
        {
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
    }
}

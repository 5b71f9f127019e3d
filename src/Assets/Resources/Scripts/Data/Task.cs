/*
 * Holds one worker slot's share of a job on an ITaskTarget: its status, its slot index and the
 * resources locked for it. Each status method sets the status and reports it to the target through
 * OnTaskStatus, but only from slot 0, so a target with several slots hears each change once.
 * Complete also publishes EventTaskCompleted through the uFrame kernel. TaskService listens for
 * that event to recheck ordered tasks.
 */
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin
{
        public class Task
    {
        /// <summary>
        /// TaskService keeps ORDERED tasks waiting until their path opens, gives PENDING tasks to
        /// free workers, and drops FINISHED and CANCELLED tasks from its list.
        /// </summary>
        public enum eTaskStatus
        {
            ORDERED,
            PENDING,
            PREPARING,
            WAITING_OTHERS,
            RUNNING,
            FINISHED,
            CANCELLED,
            INVALID,
        }
        public eTaskStatus status;
        public ITaskTarget target;
        public int slotIndex;
        public Resource[] lockedResources;
        

        /// <summary>
        /// isPending picks the starting state, PENDING or ORDERED. The fields are assigned first
        /// because slot 0 already notifies the target from inside the constructor.
        /// </summary>
        public Task(ITaskTarget target, int slotIndex = 0, Resource[] lockedResources  = null, bool isPending = true)
        {
            this.lockedResources = lockedResources;
            this.target = target;
            this.slotIndex = slotIndex;
            if (isPending)
            {
                Pending();
            }
            else
            {
                Ordered();
            }

        }


        public void Pending()
        {
            status = eTaskStatus.PENDING;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Ordered()
        {
            status = eTaskStatus.ORDERED;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Running()
        {
            status = eTaskStatus.RUNNING;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void Complete()
        {
            status = eTaskStatus.FINISHED;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
            // Unlike OnTaskStatus, this is published from every slot, so a target with three slots
            // raises three completion events.
            uFrameKernel.Instance.Publish(new EventTaskCompleted() {target = target});
        }
        public void Preparing()
        {
            status = eTaskStatus.PREPARING;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }
        public void Cancelled()
        {
            status = eTaskStatus.CANCELLED;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }

        public void WaitingOthers()
        {
            status = eTaskStatus.WAITING_OTHERS;
            if (slotIndex == 0)
            {
                target.OnTaskStatus(status);
            }
        }
    }
}

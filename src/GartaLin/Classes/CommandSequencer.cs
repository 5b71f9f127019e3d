/*
 * Runs queued commands one at a time. Each Update advances only the command at the head and
 * removes it once its Update returns true. The base action returns true on its first update, so it
 * finishes at once.
 */
using System.Collections.Generic;

namespace GartaLin.Classes
{

    public class CommandSequencerAction
    {
        public CommandSequencerAction()
        {
        }

        public virtual bool Update()
        {
            return true;
        }
    }

    public class CommandSequencer
    {
        public CommandSequencer()
        {
        }
        private Queue<CommandSequencerAction> commandQueue = new Queue<CommandSequencerAction>();

        public void PushCmd(CommandSequencerAction cmd)
        {
            commandQueue.Enqueue(cmd);
        }

        public void Update()
        {
            // An empty queue does nothing; a command that returns false stays at the head and
            // blocks those behind it.
            if (commandQueue.Count > 0) {
                var cmd = commandQueue.Peek();
                if (cmd.Update() == true) {
                    commandQueue.Dequeue();
                }
            }
        }
    }
}

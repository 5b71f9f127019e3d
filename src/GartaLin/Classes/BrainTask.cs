/*
 * Base task driven by Brain. isStarted is set in Start and cleared in Stop, which lets Brain.Reset
 * stop only started tasks. The default Update returns true, so a subclass that only overrides
 * Start finishes in the same Brain.Update call that started it.
 */
namespace GartaLin.Classes
{
    /// <summary>
    /// Задача персонажа. Update возвращает true, когда задача выполнена.
    /// </summary>
    public class BrainTask
    {
        protected CharacterEntity character;
        private bool isStarted;

        public void SetOwner(CharacterEntity character)
        {
            this.character = character;
        }

        public bool IsStarted()
        {
            return isStarted;
        }

        public virtual void Start()
        {
            isStarted = true;
        }

        public virtual bool Update()
        {
            return true;
        }

        public virtual void Stop()
        {
            isStarted = false;
        }

        public virtual void SendEvent(string ev)
        {
        }
    }
}

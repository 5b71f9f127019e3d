/*
 * Sends a worker to its home slot. When the mover has no target left, it calls OnArrived once and
 * finishes; subclasses replace OnArrived to act on arrival.
 */
namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Рабочий идет домой и, если прячется дома, заходит.
    /// </summary>
    public class CharacterTaskReturnHome : BrainTask
    {
        protected WorkerEntity worker;

        public override void Start()
        {
            base.Start();
            worker = character as WorkerEntity;
            // Without a home no route is set, so Update can finish on its first call and OnArrived
            // runs where the worker stands.
            if (worker.home != null)
            {
                character.mover.MoveTo(worker.home.gameObject, worker.homeSlot);
            }
        }

        public override bool Update()
        {
            if (character.mover.IsHaveTarget())
            {
                return false;
            }
            OnArrived();
            return true;
        }

        protected virtual void OnArrived()
        {
            if (worker.isNeedHideHome)
            {
                worker.EnterHome();
            }
        }

        public override void Stop()
        {
            base.Stop();
            character.mover.Clear();
        }
    }
}

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Рабочий выходит из дома.
    /// </summary>
    public class CharacterTaskExitHome : BrainTask
    {
        public override void Start()
        {
            base.Start();
            (character as WorkerEntity).ExitHome();
        }
    }
}

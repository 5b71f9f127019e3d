namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Рабочий заходит в дом.
    /// </summary>
    public class CharacterTaskEnterHome : BrainTask
    {
        public override void Start()
        {
            base.Start();
            (character as WorkerEntity).EnterHome();
        }
    }
}

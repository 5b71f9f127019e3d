namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// Рабочий несет добытое домой и отдает его.
    /// </summary>
    public class CharacterReturnResourcesTask : CharacterTaskReturnHome
    {
        protected override void OnArrived()
        {
            worker.DropBag();
        }
    }
}

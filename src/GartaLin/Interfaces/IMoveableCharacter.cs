namespace GartaLin.Interfaces
{
    /// <summary>
    /// То, что двигает Mover: скорость хода и скорость анимации.
    /// </summary>
    public interface IMoveableCharacter
    {
        float GetCurrentSpeed();
        float GetAnimatorSpeed();
    }
}

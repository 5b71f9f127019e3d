namespace GartaLin.Services
{
    /// <summary>
    /// Можно ли поставить задачу: сразу (PENDING), заказом после расчистки дороги (ORDER), нельзя.
    /// </summary>
    public enum eAvailableStatus
    {
        PENDING,
        ORDER,
        UNAVAILABLE
    }

    /// <summary>
    /// Размер контура подсказки.
    /// </summary>
    public enum eHintType
    {
        NONE,
        SMALL,
        MEDIUM,
        BIG
    }

    public enum eSoundMode
    {
        SOUND_ONCE,
        SOUND_LOOP
    }
}

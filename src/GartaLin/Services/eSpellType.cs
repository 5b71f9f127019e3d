/*
 * Spell kinds, declared with default integer values starting at 0.
 */
namespace GartaLin.Services
{
    public enum eSpellType
    {
        WORK_FAST,
        RUN_FAST,
        FAST_RESOURCES_OUTPUT,
        FREEZE_TIME,
        INSTANT_RESTORE,
        BAG_BONUS,
        BONUS_WORKER
    }
}

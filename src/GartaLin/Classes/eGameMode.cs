/*
 * Modes a profile can hold; UIModeSelectWindow casts button numbers to them, with NONE being 0.
 */
namespace GartaLin.Classes
{
    public enum eGameMode
    {
        NONE,
        RELAX,
        CHALLENGE,
        SUPERHARD
    }
}

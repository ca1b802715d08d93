namespace Solvenex
{
    /// <summary>
    /// The story game (PVE) or one of the PVP modes.
    /// </summary>
    public enum GameMode
    {
        PVE,
        PVP_Butcher,
        PVP_SpecialStatus,
        PVP_Wealthy,
        PVP_Survival,
        PVP_SameWeapon,
        PVP_Arena,
        PVP_ActiveProps,
    }
}

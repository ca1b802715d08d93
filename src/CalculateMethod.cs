namespace Solvenex
{
    /// <summary>
    /// The curve AnimatorCtrlSystem moves an animator's speed along, from the start speed to the
    /// end speed over x = elapsed / duration in 0..1:
    /// One_Minus_Cos_0_0x5pi: 1 - cos(x * 0.5pi), slow at first and fastest at the end;
    /// Late_Climb: the start speed for the first half, then the same curve over the second half.
    /// </summary>
    public enum CalculateMethod
    {
        One_Minus_Cos_0_0x5pi,
        Late_Climb,
    }
}

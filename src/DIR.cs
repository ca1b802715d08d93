namespace Solvenex
{
    /// <summary>
    /// A direction. (int)LEFT and (int)RIGHT are passed to Entity.changeDir, which faces right for
    /// a positive value and left otherwise, as getDir() gives 1 and -1. Left/Right and NULL/NONE
    /// are other spellings of the same values.
    /// </summary>
    public enum DIR
    {
        NULL = 0,
        LEFT = -1,
        RIGHT = 1,
        UP = 2,
        DOWN = 3,

        NONE = NULL,
        Left = LEFT,
        Right = RIGHT,
    }
}

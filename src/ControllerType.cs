namespace Solvenex
{
    /// <summary>
    /// An input slot. Device slot indexes are cast straight to this (LocalCoopUI): 0-7 pads, 8 keyboard.
    /// </summary>
    public enum ControllerType
    {
        Controller_1,
        Controller_2,
        Controller_3,
        Controller_4,
        Controller_5,
        Controller_6,
        Controller_7,
        Controller_8,
        KeyBoard,
    }
}

// Stand-in for InControl: InputControlType, the controls of a gamepad.
namespace InControl
{
	/// <summary>
	/// The numbers are the ones the game saves in its key bindings (InputMapping's defaults bind
	/// 1 and 11 to "up", 24/26/31/33 to the pads' select-like buttons, 25/28/30 to their pause-like ones).
	/// </summary>
	public enum InputControlType
	{
		None = 0,
		LeftStickUp = 1,
		LeftStickDown = 2,
		LeftStickLeft = 3,
		LeftStickRight = 4,
		LeftStickButton = 5,
		RightStickUp = 6,
		RightStickDown = 7,
		RightStickLeft = 8,
		RightStickRight = 9,
		RightStickButton = 10,
		DPadUp = 11,
		DPadDown = 12,
		DPadLeft = 13,
		DPadRight = 14,
		LeftTrigger = 15,
		RightTrigger = 16,
		LeftBumper = 17,
		RightBumper = 18,
		Action1 = 19,
		Action2 = 20,
		Action3 = 21,
		Action4 = 22,
		Back = 24,
		Start = 25,
		Select = 26,
		Options = 28,
		Menu = 30,
		Share = 31,
		View = 33,
		/// <summary>The pad button InputMapping binds to voice chat by default (its name in InControl is not
		/// known from the callers, which use only the number).</summary>
		Control55 = 55,
	}
}

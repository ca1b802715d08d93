// Stand-in for InControl: InputDevice, a gamepad (none is attached here).
using System.Collections.Generic;

namespace InControl
{
	public partial class InputDevice
	{
		readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public InputDevice(string name, string joystickIndex)
		{
			Name = name;
			JoystickIndex = joystickIndex;
		}

		public string Name { get; }

		/// <summary>Which joystick of the system this is; the game remembers it to give a replugged pad back to its player.</summary>
		public string JoystickIndex { get; }

		public InputControl GetControl(InputControlType type)
		{
			if (!controls.TryGetValue(type, out InputControl control))
				controls[type] = control = new InputControl(type);
			return control;
		}

		public InputControl Action1 => GetControl(InputControlType.Action1);
		public InputControl Action2 => GetControl(InputControlType.Action2);
		public InputControl Action3 => GetControl(InputControlType.Action3);
		public InputControl Action4 => GetControl(InputControlType.Action4);
		public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);

		/// <summary>Nothing here shakes.</summary>
		public void Vibrate(float leftMotor, float rightMotor) { }
	}
}

// Stand-in for InControl: InputManager, the attached gamepads (none here) and their events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	public static partial class InputManager
	{
		static readonly List<InputDevice> devices = new List<InputDevice>();

		/// <summary>The attached gamepads: always empty, no gamepad is attached.</summary>
		public static readonly ReadOnlyCollection<InputDevice> Devices = devices.AsReadOnly();

		public static event Action<InputDevice> OnDeviceAttached;

		/// <summary>The game forwards its application focus here; there is no device polling to pause.</summary>
		public static void OnApplicationFocus(bool focusState) { }
	}
}

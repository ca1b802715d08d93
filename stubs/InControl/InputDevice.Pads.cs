// Stand-in for InControl: gamepads attached and pressed by the start or a test (no pad is read from the system).
namespace InControl
{
	public static partial class InputManager
	{
		public static void AttachDevice(InputDevice device)
		{
			if (devices.Contains(device))
				return;
			devices.Add(device);
			OnDeviceAttached?.Invoke(device);
		}

		public static void DetachDevice(InputDevice device)
		{
			devices.Remove(device);
		}
	}

	public partial class InputDevice
	{
		/// <summary>Stand-in: the control goes down at the start of the next frame.</summary>
		public void Press(InputControlType control) => GetControl(control).Press();

		/// <summary>Stand-in: the control comes up at the start of the next frame.</summary>
		public void Release(InputControlType control) => GetControl(control).Release();
	}
}

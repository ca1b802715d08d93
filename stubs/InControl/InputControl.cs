// Stand-in for InControl: InputControl, one control of a gamepad (state set by whoever drives the device).
namespace InControl
{
	public partial class InputControl
	{
		public readonly InputControlType Target;

		public InputControl(InputControlType target)
		{
			Target = target;
		}

		public bool IsPressed { get; internal set; }
		public bool WasPressed { get; internal set; }
	}
}

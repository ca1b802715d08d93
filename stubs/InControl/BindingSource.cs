// Stand-in for InControl: BindingSource and its keyboard and gamepad kinds.
using System.Collections.Generic;

namespace InControl
{
	public abstract partial class BindingSource
	{
		public abstract string Name { get; }
		public abstract string DeviceName { get; }

		/// <summary>Held this frame / held the frame before, for the action that owns the binding.</summary>
		internal abstract bool GetState(InputDevice device);
		internal abstract bool GetLastState(InputDevice device);
	}

	public partial class KeyBindingSource : BindingSource
	{
		public readonly Key Key;

		public KeyBindingSource(Key key)
		{
			Key = key;
		}

		public override string Name => Key.ToString();
		public override string DeviceName => "Keyboard";

		internal override bool GetState(InputDevice device) => KeyInfo.KeyList[(int)Key].IsPressed;
		internal override bool GetLastState(InputDevice device) => KeyInfo.KeyList[(int)Key].WasPressedLastFrame;
	}

	public partial class DeviceBindingSource : BindingSource
	{
		public readonly InputControlType Control;

		public DeviceBindingSource(InputControlType control)
		{
			Control = control;
		}

		public override string Name => Control.ToString();
		public override string DeviceName => "Controller";

		internal override bool GetState(InputDevice device) => device != null && device.GetControl(Control).IsPressed;
		internal override bool GetLastState(InputDevice device)
		{
			return device != null && device.GetControl(Control).LastPressed;
		}
	}
}

// Stand-in for InControl: InputControl, one control of a gamepad (pressed by whoever drives the device).
using UnityEngine;

namespace InControl
{
	public partial class InputControl
	{
		public readonly InputControlType Target;

		/// <summary>The frames in which the control went down and came up (a press or release asked
		/// between frames lands at the start of the next, as Input's keys do).</summary>
		int downFrame = int.MaxValue;
		int upFrame = int.MaxValue;

		public InputControl(InputControlType target)
		{
			Target = target;
		}

		bool HeldIn(int frame) => frame >= downFrame && frame < upFrame;

		public bool IsPressed => HeldIn(Time.frameCount);
		public bool WasPressed => Time.frameCount == downFrame;

		/// <summary>Held in the frame before this one.</summary>
		internal bool LastPressed => HeldIn(Time.frameCount - 1);

		internal void Press()
		{
			downFrame = Time.frameCount + 1;
			upFrame = int.MaxValue;
		}

		internal void Release()
		{
			if (upFrame == int.MaxValue)
				upFrame = Time.frameCount + 1;
		}
	}
}

// Stand-in for InControl: PlayerAction, a named action pressed through its key and gamepad bindings.
using System.Collections.Generic;

namespace InControl
{
	public partial class PlayerAction
	{
		readonly List<BindingSource> bindings = new List<BindingSource>();

		public PlayerAction(string name, PlayerActionSet owner)
		{
			Name = name;
			Owner = owner;
			owner.AddAction(this);
		}

		public string Name { get; }
		public PlayerActionSet Owner { get; }

		public void AddDefaultBinding(Key key)
		{
			bindings.Add(new KeyBindingSource(key));
		}

		public void AddDefaultBinding(InputControlType control)
		{
			bindings.Add(new DeviceBindingSource(control));
		}

		public void ClearBindings()
		{
			bindings.Clear();
		}

		/// <summary>Held this frame through any binding (keys read from UnityEngine.Input, pad controls from the set's device).</summary>
		public bool IsPressed
		{
			get
			{
				foreach (BindingSource binding in bindings)
					if (binding.GetState(Owner.Device))
						return true;
				return false;
			}
		}

		bool LastPressed
		{
			get
			{
				foreach (BindingSource binding in bindings)
					if (binding.GetLastState(Owner.Device))
						return true;
				return false;
			}
		}

		public bool WasPressed => IsPressed && !LastPressed;
		public bool WasReleased => !IsPressed && LastPressed;

		/// <summary>1 while pressed (keys and buttons are digital here), else 0.</summary>
		public float Value => IsPressed ? 1f : 0f;
	}
}

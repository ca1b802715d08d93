// Stand-in for InControl: PlayerActionSet, a player's actions, the gamepad they read and the listen options.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	public abstract partial class PlayerActionSet
	{
		readonly List<PlayerAction> actions = new List<PlayerAction>();

		protected PlayerActionSet()
		{
			Actions = actions.AsReadOnly();
		}

		/// <summary>In creation order.</summary>
		public ReadOnlyCollection<PlayerAction> Actions { get; }

		/// <summary>The gamepad the actions' pad bindings read; null reads none.</summary>
		public InputDevice Device { get; set; }

		public BindingListenOptions ListenOptions = new BindingListenOptions();

		protected PlayerAction CreatePlayerAction(string name)
		{
			return new PlayerAction(name, this);
		}

		internal void AddAction(PlayerAction action)
		{
			actions.Add(action);
		}
	}
}

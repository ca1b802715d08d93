// Stand-in for InControl: BindingListenOptions, the options for listening for a new binding.
using System;

namespace InControl
{
	public partial class BindingListenOptions
	{
		public uint MaxAllowedBindings;
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
	}
}

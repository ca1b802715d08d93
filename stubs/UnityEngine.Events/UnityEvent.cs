// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent, whose listeners are really called.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added at run time, as in Unity: a copy made by Instantiate starts without them.
    public abstract partial class UnityEventBase
    {
    }

    [System.Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        private List<UnityAction> calls;
        private List<UnityAction> Calls => calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveListener(UnityAction call) => Calls.Remove(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray()) call();
        }
    }

    [System.Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> calls;
        private List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray()) call(arg0);
        }
    }
}

// Stand-in for Steamworks.NET: Callback<T> and CallResult<T>, delivered by SteamAPI.RunCallbacks (each frame, from SteamManager).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public sealed partial class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        static Callback() { SteamAPI.onShutdown.Add(() => registered.Clear()); }
        private event DispatchDelegate m_Func;

        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T>();
            cb.m_Func += func;
            registered.Add(cb);
            return cb;
        }

        public void Unregister() { registered.Remove(this); }

        internal static void Dispatch(T param)
        {
            foreach (var cb in registered.ToArray())
            {
                if (cb.m_Func != null) cb.m_Func(param);
            }
        }
    }

    public sealed partial class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly List<CallResult<T>> pending = new List<CallResult<T>>();
        static CallResult() { SteamAPI.onShutdown.Add(() => pending.Clear()); }
        private event APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            var cr = new CallResult<T>();
            if (func != null) cr.m_Func += func;
            return cr;
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) { m_Func = null; m_Func += func; }
            m_hAPICall = hAPICall;
            if (!pending.Contains(this)) pending.Add(this);
        }

        public void Cancel() { pending.Remove(this); m_hAPICall = SteamAPICall_t.Invalid; }

        internal static void Dispatch(SteamAPICall_t call, T result)
        {
            foreach (var cr in pending.ToArray())
            {
                if (cr.m_hAPICall != call) continue;
                pending.Remove(cr);
                cr.m_hAPICall = SteamAPICall_t.Invalid;
                // bIOFailure is always false in this stub; Steam passes true when the call's
                // result could not be fetched.
                if (cr.m_Func != null) cr.m_Func(result, false);
            }
        }
    }
}

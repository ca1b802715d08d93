// Stand-in for Photon (ExitGames.Client.Photon): Hashtable, a Dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public partial class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }

        public object Clone() { var h = new Hashtable(); foreach (var kv in this) h[kv.Key] = kv.Value; return h; }
    }
}

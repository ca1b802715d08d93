using System.Collections.Generic;
#if  IS_NEWPLAYMAKER
using HutongGames.PlayMaker;
#else
using StringMapState = System.Collections.Generic.Dictionary<string, object>;
#endif

namespace Solvenex
{
    public class BagSystemStatePun
    {
        public int money;
        public int soul;

        public int player_id;
    }
}

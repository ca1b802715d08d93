/*
 * One lazily created publisher whose EffectiveStageLoaded notifies the registered observers with
 * an EffectiveStageLoaded event; obj, value and value_str keep their default values.
 */
namespace Solvenex
{
    public class EffectiveStageLoadedSub : Subject
    {
        private EffectiveStageLoadedSub() { }

        private static EffectiveStageLoadedSub instance;

        public static EffectiveStageLoadedSub GetInstance()
        {
            if (instance == null)
            {
                instance = new EffectiveStageLoadedSub();
            }
            return instance;
        }

        public void EffectiveStageLoaded()
        {
            ObEvent evt = new ObEvent();
            evt.type = ObEventType.EffectiveStageLoaded;
            notify(evt);
        }
    }
}

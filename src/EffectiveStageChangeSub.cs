/*
 * One lazily created publisher whose NewEffetiveStage sends an EffectiveStageChange event with obj
 * set to null, so the event carries no payload and observers act on its type alone.
 */
namespace Solvenex
{
    public class EffectiveStageChangeSub : Subject
    {
        private static EffectiveStageChangeSub effectiveStageChangeSub;

        private EffectiveStageChangeSub()
        {

        }

        public static EffectiveStageChangeSub GetInstance()
        {
            if (effectiveStageChangeSub == null)
            {
                effectiveStageChangeSub = new EffectiveStageChangeSub();
            }
            return effectiveStageChangeSub;
        }

        public void NewEffetiveStage()
        {
            ObEvent evt = new ObEvent();
            evt.obj = null;
            evt.type = ObEventType.EffectiveStageChange;
            this.notify(evt);
        }

    }
}

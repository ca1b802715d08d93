/*
 * Lazily created single publisher that wraps the active StageWay in an ObEvent of type
 * BeforeStageChange and passes it to the registered observers through Subject.notify.
 */
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class BeforeStageChangeSub : Subject
    {
        private BeforeStageChangeSub() { }

        private static BeforeStageChangeSub instance;

        /// <summary>
        /// Later calls return the same object, so its observer list persists between calls.
        /// </summary>
        public static BeforeStageChangeSub getInstance()
        {
            if (instance == null)
            {
                instance = new BeforeStageChangeSub();
            }
            return instance;
        }

        public void BeforeStageChange(StageWay activeWay)
        {
            ObEvent evt = new ObEvent();
            evt.type = ObEventType.BeforeStageChange;
            evt.obj = activeWay;
            notify(evt);
        }
    }
}

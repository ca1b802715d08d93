/*
 * Lazily created single publisher whose NewStageChanged sends the now active StageWay as a
 * NewStageChanged event, the same payload type BeforeStageChangeSub sends under BeforeStageChange.
 */
namespace Solvenex
{
    public class NewStageChangeSub : Subject
    {
        private NewStageChangeSub()
        {

        }

        private static NewStageChangeSub instance;

        public static NewStageChangeSub GetInstance()
        {
            if (instance == null)
            {
                instance = new NewStageChangeSub();
            }
            return instance;
        }

        public void NewStageChanged(StageWay activeWay)
        {
            ObEvent evt = new ObEvent();
            evt.type = ObEventType.NewStageChanged;
            evt.obj = activeWay;
            notify(evt);
        }
    }
}

/*
 * Singleton subject that notifies observers of a StageChanged event carrying the active StageWay;
 * ChallegenStageCtrl subscribes to it on Start.
 */
namespace Solvenex {
    public class StageChangedSub : Subject {

        private static StageChangedSub instance;

        private StageChangedSub() { }

        public static StageChangedSub getSingleton()
        {
            if (instance == null) {
                instance = new StageChangedSub();
            }
            return instance;
        }

        public void StageChanged(StageWay activeWay){
            ObEvent e = new ObEvent();
            e.type = ObEventType.StageChanged;
            e.obj = activeWay;
            notify(e);
        }
    }
}

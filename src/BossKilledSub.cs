/*
 * Lazily created single publisher for boss deaths: BossKilled wraps the Monster in an ObEvent of
 * type BossKilled and sends it to the registered observers.
 */
namespace Solvenex
{
    public class BossKilledSub : Subject
    {
        private static BossKilledSub m_instance = null;

        private BossKilledSub()
        {

        }

        public static BossKilledSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new BossKilledSub();
            }
            return m_instance;
        }

        public void BossKilled(Monster m)
        {
            ObEvent evt = new ObEvent();
            evt.obj = m;
            evt.type = ObEventType.BossKilled;
            this.notify(evt);
        }
    }
}

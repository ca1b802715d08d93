/*
 * beAttackedBefore sends an AttackInfo as a MonsterBeAttackedBefore event through the shared
 * object that Instance creates on first read; the class has a public default constructor, so a
 * separately built object keeps its own observer list.
 */
namespace Solvenex
{
    public class MonsterBeAttackedSub : Subject
    {
        private static MonsterBeAttackedSub one;

        public static MonsterBeAttackedSub Instance
        {
            get
            {
                if (one == null)
                {
                    one = new MonsterBeAttackedSub();
                }
                return one;
            }

        }
        public void beAttackedBefore(AttackInfo info)
        {
            ObEvent evt = new ObEvent();
            evt.obj = info;
            evt.type = ObEventType.MonsterBeAttackedBefore;
            this.notify(evt);
        }
    }
}

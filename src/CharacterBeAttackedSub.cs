/*
 * Publishes a character being hit through one lazily created instance: CharacterBeAttacked puts
 * the AttackInfo in an ObEvent of type CharacterBeAttacked and notifies the registered observers
 * in the order they were added or inserted.
 */
namespace Solvenex
{
    public class CharacterBeAttackedSub : Subject
    {
        private static CharacterBeAttackedSub m_instance = null;

        private CharacterBeAttackedSub()
        {

        }

        public static CharacterBeAttackedSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CharacterBeAttackedSub();
            }
            return m_instance;
        }

        public void CharacterBeAttacked(AttackInfo attackInfo)
        {
            ObEvent evt = new ObEvent();
            evt.obj = attackInfo;
            evt.type = ObEventType.CharacterBeAttacked;
            this.notify(evt);
        }
    }
}

/*
 * Lazily created single publisher for the after-hit stage: CharacterBeAttackedAfter wraps an
 * AttackInfo in an ObEvent of type CharacterBeAttackedAfter and notifies the registered observers,
 * which all receive the caller's own AttackInfo object.
 */
namespace Solvenex
{
    public class CharacterBeAttackedAfterSub : Subject
    {
        private static CharacterBeAttackedAfterSub m_instance = null;

        private CharacterBeAttackedAfterSub()
        {

        }

        public static CharacterBeAttackedAfterSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CharacterBeAttackedAfterSub();
            }
            return m_instance;
        }

        public void CharacterBeAttackedAfter(AttackInfo attackInfo)
        {
            ObEvent evt = new ObEvent();
            evt.obj = attackInfo;
            evt.type = ObEventType.CharacterBeAttackedAfter;
            this.notify(evt);
        }
    }
}

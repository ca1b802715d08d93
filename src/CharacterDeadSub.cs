/*
 * Publishes character deaths through one lazily created instance: CharacterDead sends a
 * CharacterDeadInfo, pairing the killer's and the dead character's Transforms, to the registered
 * observers as an ObEvent of type CharacterDead.
 */
using UnityEngine;

namespace Solvenex
{
    public class CharacterDeadSub : Subject
    {
        private static CharacterDeadSub m_instance = null;

        private CharacterDeadSub()
        {

        }

        public static CharacterDeadSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CharacterDeadSub();
            }
            return m_instance;
        }

        public void CharacterDead(CharacterDeadInfo deadInfo)
        {
            ObEvent evt = new ObEvent();
            evt.obj = deadInfo;
            evt.type = ObEventType.CharacterDead;
            this.notify(evt);
        }
    }

    public class CharacterDeadInfo
    {
        public Transform killer;
        public Transform theDead;
    }
}

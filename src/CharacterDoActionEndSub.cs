/*
 * Announces that a character finished an action, through one lazily created instance: DoActionEnd
 * puts the character's Transform in the event's obj and the action name in value_str, so observers
 * read both from one CharacterDoActionEnd event.
 */
using UnityEngine;

namespace Solvenex
{
    public class CharacterDoActionEndSub : Subject
    {
        private static CharacterDoActionEndSub m_instance = null;

        private CharacterDoActionEndSub()
        {

        }

        public static CharacterDoActionEndSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new CharacterDoActionEndSub();
            }
            return m_instance;
        }

        public void DoActionEnd(Transform hero_transform, string action_name)
        {
            ObEvent evt = new ObEvent();
            evt.type = ObEventType.CharacterDoActionEnd;
            evt.obj = hero_transform;
            evt.value_str = action_name;
            this.notify(evt);
        }
    }
}

/*
 * Broadcasts passive prop triggers: a lazily created singleton subject wraps the given Props in an
 * ObEvent of type PassivePropsTrigger and notifies its registered observers.
 */
using UnityEngine;


namespace Solvenex
{
    public class PassivePropsTriggerSub : Subject
    {
        private static PassivePropsTriggerSub m_instance = null;

        private PassivePropsTriggerSub() { }

        public static PassivePropsTriggerSub GetInstance() {
            if (m_instance == null) {
                m_instance = new PassivePropsTriggerSub();
            }

            return m_instance;
        }

        public void PassivePropsTrigger(Props prop) {
            ObEvent e = new ObEvent();
            e.obj = prop;
            e.type = ObEventType.PassivePropsTrigger;

            notify(e);
        }
    }
}

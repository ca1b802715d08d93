/*
 * Announces money pickups through a lazily created singleton subject; PickUpMoney sends an ObEvent
 * of type PickUpMoney whose obj is a MoneyPickInfo holding the amount and the picking transform.
 */
using UnityEngine;


namespace Solvenex
{
    public class PickUpMoneySub : Subject
    {
        private static PickUpMoneySub m_instance = null;

        private PickUpMoneySub() { }

        public static PickUpMoneySub GetInstance() {
            if (m_instance == null) {
                m_instance = new PickUpMoneySub();
            }

            return m_instance;
        }

        public void PickUpMoney(MoneyPickInfo info) {
            ObEvent e = new ObEvent();
            e.obj = info;
            e.type = ObEventType.PickUpMoney;

            notify(e);
        }
    }

    public class MoneyPickInfo
    {
        public int num;
        public Transform picker;
    }
}

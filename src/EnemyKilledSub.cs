/*
 * Publishes monster kills through the one instance that getSingleton creates on first call:
 * monsterKilled wraps a MonsterValue in an ObEvent of type MonsterKilled and notifies the
 * registered observers.
 */
namespace Solvenex
{
    public class EnemyKilledSub : Subject
    {
        private static EnemyKilledSub enemyKilledSub;

        private EnemyKilledSub()
        {

        }

        public static EnemyKilledSub getSingleton()
        {
            if (enemyKilledSub == null)
            {
                enemyKilledSub = new EnemyKilledSub();
            }
            return enemyKilledSub;
        }

        public void monsterKilled(MonsterValue mv)
        {
            ObEvent evt = new ObEvent();
            evt.obj = mv;
            evt.type = ObEventType.MonsterKilled;
            this.notify(evt);
        }
    }
}

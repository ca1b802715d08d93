/*
 * GameRoundUp, on one lazily created instance, sends the finished round's number as a GameRoundUp
 * event; the int is boxed into obj, so observers cast obj to int rather than reading value.
 */
namespace Solvenex
{
    public class GameRoundUpSub : Subject
    {
        private static GameRoundUpSub m_instance = null;

        private GameRoundUpSub()
        {

        }

        public static GameRoundUpSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new GameRoundUpSub();
            }
            return m_instance;
        }

        public void GameRoundUp(int whichGameRoundOver)
        {
            ObEvent evt = new ObEvent();
            evt.obj = whichGameRoundOver;
            evt.type = ObEventType.GameRoundUp;
            this.notify(evt);
        }
    }
}

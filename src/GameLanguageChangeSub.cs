/*
 * One lazily created publisher whose GameLanuageChange tells the registered observers that the
 * game language changed; the event holds only its GameLanguageChange type and no language value.
 */
namespace Solvenex
{
    public class GameLanguageChangeSub : Subject
    {
        private static GameLanguageChangeSub m_instance = null;

        private GameLanguageChangeSub()
        {

        }

        public static GameLanguageChangeSub GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new GameLanguageChangeSub();
            }
            return m_instance;
        }

        public void GameLanuageChange()
        {
            ObEvent evt = new ObEvent();
            evt.type = ObEventType.GameLanguageChange;
            this.notify(evt);
        }
    }
}

/*
 * Lets a separate hittable part of the boss share the boss's health and keeps that part's hit box
 * lined up with a shown body collider. Start caches both Monster components and the colliders.
 * Update does nothing until the boss AI has started and both photon views are active. From then
 * on, the owning client passes any HP the part lost since last frame on to the boss, then copies
 * the boss's HP back. Once the boss dies, the part's hit box is switched off.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_BeAtked : MonoBehaviour
    {

        public AI_Boss_DeathSpiritFinal_MainBody bossMain;
        Monster monster;
        int HP_lastFrame;
        Monster boss_monster;
        public Transform bodyCollide_show;
        BoxCollider2D bodyCollide_show_box;
        Transform m_noumenon;
        BoxCollider2D m_noumenon_box;
        // Use this for initialization
        void Start()
        {
            monster = GetComponent<Monster>();
            boss_monster = bossMain.GetComponent<Monster>();
            if(bodyCollide_show!=null)
            {
                bodyCollide_show_box = bodyCollide_show.GetComponent<BoxCollider2D>();
            }
            m_noumenon = transform.Find("noumenon");
            m_noumenon_box = m_noumenon.GetComponent<BoxCollider2D>();
        }
        // Update is called once per frame
        void Update()
        {
            if (!bossMain.isStartAI) { return; }
            if (bossMain.isBossDied)
            {
                if (m_noumenon_box.enabled)
                {
                    m_noumenon_box.enabled = false;
                }
                return;
            }
            if (!bossMain.photonView.isActived) { return; }
            if (!monster.photonView.isActived) { return; }
            // HP_lastFrame is 0 only before the first synced frame. That frame just copies max and
            // current HP from the boss, so a later comparison never reads the whole pool as
            // damage.
            if(HP_lastFrame == 0)
            {
                monster.propertiesInspector.maxHp = boss_monster.propertiesInspector.maxHp;
                monster.propertiesInspector.CurrentHp = boss_monster.propertiesInspector.CurrentHp;
                HP_lastFrame = monster.propertiesInspector.CurrentHp;
                return;
            }
            if (monster.IsOwner)
            {
                // Example: last frame 500, now 460, so 40 is taken from the boss. Resetting the
                // part to the boss's HP afterwards also brings in damage the boss took by other
                // means.
                if (HP_lastFrame > monster.propertiesInspector.CurrentHp)
                {
                    boss_monster.propertiesInspector.CurrentHp -= (HP_lastFrame - monster.propertiesInspector.CurrentHp);
                }
                monster.propertiesInspector.CurrentHp = boss_monster.propertiesInspector.CurrentHp;
                HP_lastFrame = monster.propertiesInspector.CurrentHp;
            }
            // The part's hit box takes the position, size and offset of the shown collider each
            // frame, so hits land where the body is drawn.
            if (bodyCollide_show != null)
            {
                m_noumenon.transform.position = bodyCollide_show.transform.position;
                m_noumenon_box.size = bodyCollide_show_box.size;
                m_noumenon_box.offset = bodyCollide_show_box.offset;
            }
        }
    }
}

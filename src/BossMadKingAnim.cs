/*
 * Runs a boss's repeating skill animation and picks how it ends. Start caches components and sets
 * a flag if any hero's bag holds a pacification potion. PlaySkillLoop replays skillA until the
 * loop count runs out, then plays skillB or skillC depending on the hard value gathered since
 * AnimEvtStartCalHardValue reset it. If the flag is set, skillC plays at once.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
    public class BossMadKingAnim : MonsterAnim {
        [SerializeField]
        int skill_hardvalue;

        private Monster _monster;
        private Animator m_Animator;
        AI_Boss_MadKing _madKing;
        [SerializeField]
        int skill_loop_times = 5;
        int skill_loop_times_init;

        int SKILLA_HASH = Animator.StringToHash("Base Layer.skillA");
        int SKILLB_HASH = Animator.StringToHash("Base Layer.skillB");
        int SKILLC_HASH = Animator.StringToHash("Base Layer.skillC");
        bool pacification;
        public BossMadKingAnim() {

        }

        protected override void Start() {
            base.Start();
            _monster = GetComponent<Monster>();
            m_Animator = GetComponent<Animator>();
            _madKing = GetComponent<AI_Boss_MadKing>();
            // The starting count is kept so each finished loop cycle can restore it.
            skill_loop_times_init = skill_loop_times;
            for (int i = 0; i < DDSystem.Instance.heros.Count; i++) {
                var hero = DDSystem.Instance.heros[i];
                if (hero == null)
                    continue;
                BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
                if (bag == null)
                    continue;
                Item treasure = bag.GetTreasureByType(Props.TreasureCategory.PotionOfPacification);
                Debug.LogWarning(treasure);
                if (treasure != null) {
                    Debug.LogWarning("HasPotion");
                    // One hero with the potion is enough, and nothing here clears the flag.
                    pacification = true;
                }
            }
        }
        [DoNotRename]
        void AnimEvtStartCalHardValue() { 
            _monster.HardValueAddupFellDown = 0;
        }

        [DoNotRename]
        public void PlaySkillLoop() {
            if (pacification) {
                PlaySkillFailed();
            } else if (skill_loop_times > 0) {
                Debug.Log("LoopTimes:" + skill_loop_times);
                // Layer 0 at normalized time 0 restarts skillA from its start, even if it is
                // already playing.
                m_Animator.Play(SKILLA_HASH, 0, 0);
                skill_loop_times--;
            } else {
                // The count is restored before the decision, so the next cycle starts fresh.
                skill_loop_times = skill_loop_times_init;
                // 大统领技能命中造成的总硬直
                int total_hard_value = _monster.HardValueAddupFellDown;
                Debug.LogWarning("total_hard_value  " + total_hard_value);
                // The threshold grows with alive heroes. For example, skill_hardvalue 100 with 4
                // heroes gives 100 × 4^0.6 ≈ 229.7, so a total of 200 picks skillB. With no alive
                // heroes the threshold is 0, so any total of 0 or more picks skillC.
                if (total_hard_value < skill_hardvalue * Mathf.Pow(DDSystem.Instance.GetAliveHerosCount(), 0.6f)) {
                    PlaySkillSucceed();
                } else {
                    PlaySkillFailed();
                }
            }
        }
        public void PlaySkillSucceed() {
            m_Animator.Play(SKILLB_HASH, 0, 0);
        }

        public void PlaySkillFailed() {
            m_Animator.Play(SKILLC_HASH, 0, 0);
        }
        /// <summary>
        /// Sets both the live count and the value it resets to.
        /// </summary>
        void InitLoopTimes(int num) {
            skill_loop_times = num;
            skill_loop_times_init = num;
        }
    }
}

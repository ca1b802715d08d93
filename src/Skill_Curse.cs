/*
 * Casts a curse whose outcome is a seeded roll against success_percent. On success, eligible
 * monsters in the monster layer become frogs, and so do monsters and heroes of other teams in the
 * hero layer. On failure the caster itself becomes a frog, through its Hero component or, without
 * one, through TeammateAI. In every case destroy_timer is then set to 1.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class Skill_Curse
    //

    public class Skill_Curse : ExtraObjInNet
    {
        public int success_percent;//成功的可能性

        protected override void Start()
        {
            base.Start();
        }

        //一次性型技能对其所有者效果可以写在组件继承类里
        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            Random.InitState(m_seed);
            // With success_percent 60, rolls 0 to 59 succeed; the roll is the same for a given
            // m_seed.
            int num = Random.Range(0, 100);

            if (num < success_percent)
            {
                Transform monsterLayer = ddSystem.stageCtrl.cur_stage.monster_layer;
                for (int i = 0; i < monsterLayer.childCount; i++)
                {
                    MonsterAI monster = monsterLayer.GetChild(i).GetComponent<MonsterAI>();
                    if (monster != null && monster.gameObject.activeSelf)
                    {
                        if (monster.transform.position.y < 100f)
                        {
                            MonsterAnim monsterAnim = monster.GetComponent<MonsterAnim>();
                            // Only active monsters below y 100 that have a MonsterAnim outside the
                            // born and unactivated states, and that are none of the four listed AI
                            // types, are converted.
                            if (monsterAnim != null && monsterAnim.isNotInState("born") && monsterAnim.isNotInState("unactivated") &&
                                !(monster is AI_Worm) &&
                                !(monster is AI_MoleShark) &&
                                !(monster is AI_Spider_Egg) &&
                                !(monster is AI_Spider_Egg_InScene)
                            )
                            {
                                //成功变成frog
                                monster.becomeAnimals(MonsterAI.AnimalType.Frog);
                            }
                        }
                    }
                }

                Transform hero_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
                for (int i = 0; i < hero_layer.childCount; i++)
                {
                    // Children of the hero layer are checked both as MonsterAI and as Hero, so one
                    // child can pass through both branches.
                    MonsterAI monster = hero_layer.GetChild(i).GetComponent<MonsterAI>();
                    if (monster != null && monster.gameObject.activeSelf)
                    {
                        if (monster.transform.position.y < 100f)
                        {
                            MonsterAnim monsterAnim = monster.GetComponent<MonsterAnim>();
							// A missing Monster component means no team check, so such a monster
							// is converted whatever its team. A same-team skip also bypasses the
							// Hero check further down for that child.
							Monster monsterInsepctor = monster.GetComponent<Monster>();

							// Same-team monsters are skipped; the remaining children are still
							// processed and destroy_timer is still set.
							if (monsterInsepctor != null && monsterInsepctor.MyTeamType == team_type)
								continue;

                            if (monsterAnim != null && monsterAnim.isNotInState("born") && monsterAnim.isNotInState("unactivated") &&
                                !(monster is AI_Worm) &&
                                !(monster is AI_MoleShark) &&
                                !(monster is AI_Spider_Egg) &&
                                !(monster is AI_Spider_Egg_InScene)
                            )
                            {
                                //成功变成frog
                                monster.becomeAnimals(MonsterAI.AnimalType.Frog);
                            }
                        }
                    }

                    Hero hero = hero_layer.GetChild(i).GetComponent<Hero>();
                    if (hero != null)
                    {
						// Heroes of the caster's own team are left unchanged.
						if (hero.MyTeamType != team_type)
							hero.becomeAnimal(CharaAnimType.CharaFrog);
                    }
                }

            }
            //失败时施法者自身变为青蛙
            else if (owner_net.GetComponent<Hero>() != null)
            {
                // Hero takes priority; the TeammateAI branch is tried only when the owner has no
                // Hero, and an owner with neither is left unchanged.
                owner_net.GetComponent<Hero>().becomeAnimal(CharaAnimType.CharaFrog);
            }
            else
            {
                TeammateAI teammate = owner_net.GetComponent<TeammateAI>();
                if (teammate != null)
                {
                    teammate.becomeAnimals(TeammateAI.AnimalType.Frog);
                }
            }

            destroy_timer = 1f;
        }
    }
}

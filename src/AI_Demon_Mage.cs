/*
 * Controls a caster that targets the nearest hero and picks random movement patterns. The patterns
 * press harder on muzzy targets or targets below a quarter of their HP. It chooses a close attack,
 * a ranged attack or a skill by distance. When m_isSoulErosion is set, the two SoulErosion methods
 * add effects: one spawns an extra projectile locally. The other has the master client broadcast a
 * seed, so every client runs the same three-ring explosion coroutine. Each explosion takes its
 * damage value from this monster's own damageObject.
 */
using System.Collections;
using static Solvenex.Debuff;
using ExitGames.Client.Photon;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using DebuffInfo = Solvenex.Debuff.DebuffInfo;

namespace Solvenex
{

    //山岗魔王  AI

    //魔王创造出来的是另外一种解决方式
    public class AI_Demon_Mage : MonsterAI
    {
        
        /// <summary>
        /// Fetched once in Start from the same GameObject and used to spawn the extra projectile.
        /// </summary>
        private Extra_DamageObject extra_damageObject;

        protected override void Start()
        {
            base.Start();

            //用于放魔法的距离技能
            skill_rate = 6;
            skill_timer = 4;

            extra_damageObject = GetComponent<Extra_DamageObject>();
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            //如果没有目标
            if (null == attack_target)
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, 8.5f);

            }
            else
            {
                //优先攻击距离最短的
                attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform);
            }
        }

        protected override void move()
        {
            base.move();

            if (MonsterAI.MonsterMoveType.None == m_moveType)
            {
                Creature target_creature = attack_target.GetComponent<Creature>();
                //如果状态为none，设置为一种移动状态
                int rd_action = Random.Range(0, 10);

                // Rests on rolls 0–1. When the target is within 0.3 in Y it also rests on any even
                // roll, so an aligned target sends 6 of 10 rolls (0, 1, 2, 4, 6, 8) to resting.
                if (rd_action < 2 || (diff_y_abs < 0.3f && rd_action % 2 == 0))
                {
                    beginRest(Random.Range(0.5f, 2.0f));
                }
                else if (isTargetMuzzy)
                {
                    beginMoveToTargetYPrefered(2.0f, 10, 1.5f);
                }
                else if (target_creature != null && target_creature.propertiesInspector.CurrentHp < (target_creature.propertiesInspector.maxHp / 4))
                {
                    //如果是玩家，且玩家血量低于1/4;
                    if (rd_action < 6)
                    {
                        // Reached when current HP is below maxHp / 4; with a max of 100, 24
                        // qualifies and 25 does not. Here the remaining rolls below 6 close in
                        // along Y, and rolls 6–9 use the three-way approach.
                        beginMoveToTargetYPrefered(2.0f, 10, 1.5f);
                    }
                    else
                    {
                        beginMoveToTargetThreeWay(3, 4);
                    }
                }
                else if (dist_2_target < 3.0f)
                {
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else if (rd_action < 5)
                {
                    beginMoveAroundTargetThreeWay(5.0f, 6.0f, 9.0f);
                }
                else if (rd_action < 8)
                {
                    beginMoveAroundForTargetOneSideAnotherWay(3, 5.5f, 0.12f);
                }
                else
                {
                    beginMoveToTargetYPrefered(Random.Range(1f, 3f), 10, 1.5f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2.0f);
            }
        }

        protected override void attack()
        {
            base.attack();

            //无论是否攻击，在一定距离内攻击时间减少，缩短两次攻击的间隔

            if (diff_y_abs < 0.2f && dist_2_target < 1.8f)
            {
                // This sits outside the doAttack check. While the target is within 1.8 and 0.2 in
                // Y, the attack cooldown drains by an extra half frame time every frame, whether
                // or not an attack fires.
                attack_timer -= Time.deltaTime / 2.0f;
            }

            if (doAttack == true && diff_y_abs < 0.2f)
            {
                // Inside 1.8 it uses attack1; from 1.8 up to monster.AttackDis it uses attack0.
                // Both require Y within 0.2.
                if (dist_2_target < 1.8f &&
                          monsterAnim.isCanAtk())
                {
                    doAttack = false;
                    monsterAnim.attack1();
                    turnToTarget();
                }
                else if (dist_2_target < monster.AttackDis
                    && monsterAnim.isCanAtk())
                {
                    doAttack = false;

                    monsterAnim.attack0();
                    turnToTarget();
                }
            }

            if (doSkill == true && dist_2_target < 3.5f && diff_y_abs < 0.6f
                     && monsterAnim.isCanSkill())
            {
                doSkill = false;
                turnToTarget();

                monsterAnim.skill();
            }
        }


        //对目标使用邪恶爆炸
        [DoNotRename]
        private void SoulErosionAtkBronEvilExplosion()
        {
            // Only the master client rolls the seed. The RPC targets All, so the master also runs
            // OnEventCastExplosion itself.
            if (!PhotonNetwork.isMasterClient){
                return;
            }
            
            //在动画事件中调用

            if (m_isSoulErosion)
            {
                //所有客户端演算同一个丹鼎爆炸的序列
                photonView.RPC("OnEventCastExplosion", PhotonTargets.All,
                    Random.Range(-2147483647, 2147483646) % 100
                    );
                
            }
        }

        //添加一个额外的攻击投射物
        [DoNotRename]
        private void SoulErosionAtkBronMagicBullet()
        {
            if (m_isSoulErosion)
            {
                extra_damageObject.bornExtraDamageObj(Creature.CreatureType.Enemy);
            }
        }

        #region RPCEvent

        [PunRPC]
        protected void OnEventCastExplosion(int seed)
        {
            StartCoroutine(CastExplosionProcess(seed));
        }

        private IEnumerator CastExplosionProcess(int seed)
        {
            // Reseeds Unity's global random generator with the master's value, so random draws
            // made after this point follow the same sequence on each client.
            Random.InitState(seed);
            // Three rings, 0.15 s apart. First, 4 points at radius 1.8 (0, 90, 180 and 270
            // degrees). Then 7 points at 2.6 (45 to 315 in steps of 45). Then 12 points at 3.6,
            // every 30 degrees. That makes 23 explosions in all.
            for (int i = 0; i < 360; i += 90)
            {
                Vector2 born_pos1 = GetPosForEllipseLike(1.8f, i);
                BornDemonExplosion(born_pos1);

            }
        
            yield return new WaitForSeconds(0.15f);
            
            for (int i = 45; i < 360; i += 45)
            {
                Vector2 born_pos = GetPosForEllipseLike(2.6f, i);
                BornDemonExplosion(born_pos);
            }
        
            yield return new WaitForSeconds(0.15f);
            
            for (int i = 0; i < 360; i += 30)
            {
                Vector2 born_pos = GetPosForEllipseLike(3.6f, i);
                BornDemonExplosion(born_pos);
            }
        
           

        }

        /// <summary>
        /// Gives a point on a flattened ellipse around this monster, with the Y offset halved. For
        /// dist 1.8 at 90 degrees the result is (x, y + 0.9); at 0 degrees it is (x + 1.8, y).
        /// </summary>
        private Vector2 GetPosForEllipseLike(float dist, float degree)
        {
            Vector2 born_pos = transform.position;
            born_pos.x += dist * Mathf.Cos(degree * Mathf.Deg2Rad);
            born_pos.y += dist * Mathf.Sin(degree * Mathf.Deg2Rad) * 0.5f;
            return born_pos;
        }

        /// <summary>
        /// Takes a 'demon_power_explode' effect and moves it to born_pos. It gives the effect's
        /// damageObject this monster's damage value and tags it eDamage_collider. The
        /// noumenon/damageObject path must exist on both this monster and the effect.
        /// </summary>
        private void BornDemonExplosion(Vector2 born_pos)
        {
            //实例化一个爆炸点
            DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();


            GameObject eff = ddSystem.effectsMgr.getEffectByName("demon_power_explode");
            eff.transform.position = born_pos;
            DamageInfo eff_damageInfo = eff.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            eff_damageInfo.damage = damageInfo.damage;
            eff_damageInfo.tag = "eDamage_collider";
        }

        #endregion
    }
}

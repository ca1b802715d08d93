/*
 * Runs a caster with two attacks: a fissure effect placed in front of it and a lightning volley
 * laid out around the target's position. Lightning has its own cooldown timer and does not use
 * doAttack. The owner rolls a random seed and broadcasts it; CreateLightning then broadcasts the
 * target position, so each client builds the formation that the shared seed picks. Both attacks
 * fetch effects by name from the effects manager, place them, and fill each effect's DamageInfo
 * from the monster's attack stat and Attack_Data through setDamageInfo.
 */
using UnityEngine;

namespace Solvenex
{
    public class AI_Forgotten_HouseKeeper : MonsterAI
    {
        /// <summary>
        /// Seconds left before lightning is allowed; it counts down only in attack().
        /// </summary>
        float evilLightningTimer = 0f;
        /// <summary>
        /// Last seed received over RPC. Its value mod 10 picks the formation, and the starting
        /// value 0 selects formation A.
        /// </summary>
        int randomSeed = 0;

        public string attack0EffectName = "ruin_skill_evilFissure";
        public float attack0XShift = 1f;
        /// <summary>
        /// Seconds the lightning timer restarts from after each cast.
        /// </summary>
        public float evilLightningCD = 10f;
        public string attack1EffectName = "ruin_lightning_evil";

        public AI_Forgotten_HouseKeeper()
        {
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void resetTarget()
        {
            base.resetTarget();

            // With no target: the nearest hero within 9. Engaged: a random discovered hero within
            // 15, keeping the current target when none is found.
            if (null == attack_target)
            {
                attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 9);
            }
            else
            {
                var t = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 15);

                if (null != t)
                {
                    attack_target = t;
                }
            }
        }

        protected override void discoverTarget()
        {
            base.discoverTarget();
            // After the base discovery logic, the target re-pick interval is set to 3.
            this.reset_target_time = 3;
        }

        protected override void move()
        {
            base.move();

            if (MyAI.MoveNothing == m_moveType)
            {
                // r 0–1 rests (20%). Otherwise a muzzy target more than 2.5 away is approached and
                // a target under 3.5 away is backed off from; failing both, r 2–5 approaches and r
                // 6–9 circles.
                int r = Random.Range(0, 10);

                if (r < 2)
                {
                    beginRest(Random.Range(0.5f, 1.5f));
                }
                else if (isTargetMuzzy && dist_2_target > 2.5f)
                {
                    beginMoveToTargetYPrefered(2f, 10, 2.5f);
                }
                else if (dist_2_target < 3.5f)
                {
                    beginMoveAwayTargetXAwayYNear(2f);
                }
                else if (r < 6)
                {
                    beginMoveToTargetYPrefered(3f, 5, 2f);
                }
                else
                {
                    beginMoveAroundForTargetOneSideAnotherWay(4f, 5f, 0.12f);
                }
            }

            if (monster.moveHandler.isBlock())
            {
                beginBlockMove(2f);
            }
        }

        protected override void attack()
        {
            base.attack();
            // The timer counts down only while positive, so it stays at or just below zero until
            // it is reset.
            evilLightningTimer -= evilLightningTimer > 0 ? Time.deltaTime : 0;

            // Lightning skips the doAttack and isCanAtk checks and needs a distance between 3 and
            // 2 × AttackDis; with AttackDis 4 that is 3 to 8. If 2 × AttackDis is 3 or less it
            // never fires. Returning skips the fissure check for that frame.
            if (evilLightningTimer <= 0f &&
                dist_2_target < monster.AttackDis * 2f &&
                dist_2_target > 3f)
            {
                LightningAttack();
                return;
            }

            if (!doAttack || !monsterAnim.isCanAtk())
            {
                return;
            }

            if (dist_2_target < monster.AttackDis &&
                diff_y_abs < 0.5f)
            {
                FissureAttack();
            }
        }

        void FissureAttack()
        {
            doAttack = false;
            turnToTarget();
            monsterAnim.attack0();
            beginRest(Random.Range(2f, 3f));
        }

        void CreateFissure()
        {
            GameObject ef = ddSystem.effectsMgr.getEffectByName(attack0EffectName);

            if (ef == null)
            {
                return;
            }

            // Placed attack0XShift units ahead in the facing direction and mirrored by facing:
            // facing -1 with shift 1 puts it one unit left with its x scale negated.
            ef.transform.position = transform.position + Vector3.right * monster.getDir() * attack0XShift;
            ef.transform.SetLocalScaleX(ef.transform.localScale.x * monster.getDir());
            float damageFator = 1f; // 暂时直接用攻击数据里的第一个（0下标）的数据
            float hardValueDamage = 1f;
            float fellDownHeight = -1f;
            float fellDownDis = -1f;
            float backDis = -1f;

            // Uses Attack_Data[0] when the list has any entry, otherwise the defaults above. The
            // -1 values leave the effect's own knock-down and knock-back settings in place.
            if (monster.monsterData.Attack_Data.Count > 0)
            {
                MonsterData.ActionData ad = monster.monsterData.Attack_Data[0];
                damageFator = ad.damage_factor;
                hardValueDamage = ad.hardValue;
                fellDownHeight = ad.fell_down_height;
                fellDownDis = ad.fell_down_dis;
                backDis = ad.back_dis;
            }

            setDamageInfo(ef, damageFator, hardValueDamage, ActionInfo.AttackDir.Front, fellDownHeight, fellDownDis, backDis);
        }

        void LightningAttack()
        {
            doAttack = false;
            turnToTarget();
            monsterAnim.attack1();

            // Only the owner rolls 0–99 and sends it to all clients, itself included, so they all
            // agree on the formation.
            if (monster.IsOwner)
            {
                int ran = Random.Range(0, 100);

                DDSystem.FuncRpcInt lambda = RpcSyncRandomSeed;

                ddSystem.CallRpcByViewID(PhotonTargets.All, lambda, photonView.viewID, ran);
            }

            // The cooldown restarts here regardless of ownership.
            evilLightningTimer = evilLightningCD;
            beginRest(Random.Range(2f, 3f));
        }

        void RpcSyncRandomSeed(int num)
        {
            randomSeed = num;
        }

        void CreateLightning()
        {
            // Only the owner sends. The RPC makes each client, the owner included, run
            // CreateLightning_Event with the same position.
            if (!ddSystem || !monster.IsOwner)
            {
                return;
            }

            // The target must carry an Entity; the position sent is that component's transform
            // position.
            Entity e = attack_target.GetComponent<Entity>();

            if (!e)
            {
                return;
            }

            DDSystem.FuncRpcVector3 lambda = CreateLightning_Event;
            ddSystem.CallRpcByViewID(PhotonTargets.All, lambda, monster.photonView.viewID, e.transform.position);
        }

        void CreateLightning_Event(Vector3 pos)
        {
            if (!ddSystem)
            {
                return;
            }

            // Seed mod 10: 0–1 gives A (20%), 2–4 gives B (30%), 5 gives C (10%), 6–7 gives D
            // (20%) and 8–9 gives E (20%), for seeds drawn evenly from 0–99.
            switch (randomSeed % 10)
            {
                case 8:
                case 9:
                    this.LightningFormationE(pos);
                    break;

                case 6:
                case 7:
                    this.LightningFormationD(pos);
                    break;

                case 5:
                    this.LightningFormationC(pos);
                    break;

                case 2:
                case 3:
                case 4:
                    this.LightningFormationB(pos);
                    break;

                default:
                    this.LightningFormationA(pos);
                    break;
            }
        }

        /// <summary>
        /// Five bolts: one on the target, two at 2.5 and 6 to its right, and one each 1 above and 1
        /// below. The offsets are in world space and don't follow the facing.
        /// </summary>
        void LightningFormationA(Vector3 attackTarget)
        {
            GameObject effect = CreateEffect4CreateLightning(attackTarget);
            GameObject effect1 = CreateEffect4CreateLightning(attackTarget);
            effect1.transform.position += Vector3.right * (2.5f);
            GameObject effect2 = CreateEffect4CreateLightning(attackTarget);
            effect2.transform.position += Vector3.right * 6f;
            GameObject effect3 = CreateEffect4CreateLightning(attackTarget);
            effect3.transform.position += Vector3.up * 1f;
            GameObject effect4 = CreateEffect4CreateLightning(attackTarget);
            effect4.transform.position += Vector3.up * -1f;
        }

        /// <summary>
        /// Seven bolts: one in the centre, four at (±2, ±1.2) and two at (±4, 0).
        /// </summary>
        void LightningFormationB(Vector3 attackTarget)
        {
            GameObject effect = CreateEffect4CreateLightning(attackTarget);
            GameObject effect1 = CreateEffect4CreateLightning(attackTarget);
            effect1.transform.position += new Vector3(2, 1.2f, 0);
            GameObject effect2 = CreateEffect4CreateLightning(attackTarget);
            effect2.transform.position += new Vector3(2, -1.2f, 0);
            GameObject effect3 = CreateEffect4CreateLightning(attackTarget);
            effect3.transform.position += new Vector3(-2, -1.2f, 0);
            GameObject effect4 = CreateEffect4CreateLightning(attackTarget);
            effect4.transform.position += new Vector3(-2, 1.2f, 0);
            GameObject effect5 = CreateEffect4CreateLightning(attackTarget);
            effect5.transform.position += new Vector3(4, 0, 0);
            GameObject effect6 = CreateEffect4CreateLightning(attackTarget);
            effect6.transform.position += new Vector3(-4, 0, 0);
        }

        /// <summary>
        /// Four bolts: one in the centre, one 1.2 above, and two 1.2 below at x ±1.5.
        /// </summary>
        void LightningFormationC(Vector3 attackTarget)
        {
            GameObject effect = CreateEffect4CreateLightning(attackTarget);
            GameObject effect1 = CreateEffect4CreateLightning(attackTarget);
            effect1.transform.position += new Vector3(0, 1.2f, 0);
            GameObject effect2 = CreateEffect4CreateLightning(attackTarget);
            effect2.transform.position += new Vector3(1.5f, -1.2f, 0);
            GameObject effect3 = CreateEffect4CreateLightning(attackTarget);
            effect3.transform.position += new Vector3(-1.5f, -1.2f, 0);
        }

        /// <summary>
        /// Four bolts: one in the centre plus a column of three 5.5 to the right, at heights -1.2,
        /// 0 and 1.2.
        /// </summary>
        void LightningFormationD(Vector3 attackTarget)
        {
            GameObject effect = CreateEffect4CreateLightning(attackTarget);
            GameObject effect1 = CreateEffect4CreateLightning(attackTarget);
            effect1.transform.position += new Vector3(5.5f, -1.2f, 0);
            GameObject effect2 = CreateEffect4CreateLightning(attackTarget);
            effect2.transform.position += new Vector3(5.5f, 0, 0);
            GameObject effect3 = CreateEffect4CreateLightning(attackTarget);
            effect3.transform.position += new Vector3(5.5f, 1.2f, 0);
        }

        /// <summary>
        /// Six bolts: one in the centre, two at x -2.5 (y ±1.2) and three at x -5 (y -1.2, 0, 1.2).
        /// </summary>
        void LightningFormationE(Vector3 attackTarget)
        {
            GameObject effect = CreateEffect4CreateLightning(attackTarget);
            GameObject effect1 = CreateEffect4CreateLightning(attackTarget);
            effect1.transform.position += new Vector3(-2.5f, -1.2f, 0);
            GameObject effect2 = CreateEffect4CreateLightning(attackTarget);
            effect2.transform.position += new Vector3(-2.5f, 1.2f, 0);
            GameObject effect3 = CreateEffect4CreateLightning(attackTarget);
            effect3.transform.position += new Vector3(-5.0f, -1.2f, 0);
            GameObject effect4 = CreateEffect4CreateLightning(attackTarget);
            effect4.transform.position += new Vector3(-5.0f, 1.2f, 0);
            GameObject effect5 = CreateEffect4CreateLightning(attackTarget);
            effect5.transform.position += new Vector3(-5, 0, 0);
        }

        /// <summary>
        /// Fetches one lightning effect and places it on the given point. Its damage comes from
        /// Attack_Data[1] when there are at least two entries. Returns null when no effect is
        /// available.
        /// </summary>
        GameObject CreateEffect4CreateLightning(Vector3 attackTargetPos)
        {
            GameObject effect = ddSystem.effectsMgr.getEffectByName(attack1EffectName);

            if (effect == null)
            {
                return null;
            }

            effect.transform.position = attackTargetPos;

            float damageFator = 1f;
            float hardValueDamage = 1f;
            float fellDownHeight = -1f;
            float fellDownDis = -1f;
            float backDis = -1f;

            if (monster.monsterData.Attack_Data.Count > 1)
            {
                MonsterData.ActionData ad = monster.monsterData.Attack_Data[1];
                damageFator = ad.damage_factor;
                hardValueDamage = ad.hardValue;
                fellDownHeight = ad.fell_down_height;
                fellDownDis = ad.fell_down_dis;
                backDis = ad.back_dis;
            }

            setDamageInfo(effect, damageFator, hardValueDamage, ActionInfo.AttackDir.Explode, fellDownHeight, fellDownDis, backDis);

            return effect;
        }

        /// <summary>
        /// Finds the DamageInfo on the child noumenon/damageObject and does nothing if the child or
        /// the component is missing.
        /// </summary>
        void setDamageInfo(GameObject effect, float damageFator, float hardValueDamage, ActionInfo.AttackDir attackDir, float fellDownHeight = -1f, float fellDownDis = -1f, float backDis = -1f)
        {
            DamageInfo di = null;

            if (effect.transform.Find("noumenon/damageObject") != null)
            {
                di = effect.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            }

            if (!di)
            {
                return;
            }

            // Damage is attack times factor, truncated: attack 37 with factor 1.5 gives 55.
            di.damage = (int)((float)monster.propertiesInspector.attack * damageFator);
            di.hard_value = (int)hardValueDamage;
            di.creature = transform;
            di.atk_dir = attackDir;
            // Only positive overrides replace the effect's values, so the -1 defaults keep what
            // the effect already had.
            di.fell_dowm_dis = fellDownDis > 0 ? fellDownDis : di.fell_dowm_dis;
            di.fell_down_height = fellDownHeight > 0 ? fellDownHeight : di.fell_down_height;
            di.back_dis = backDis > 0 ? backDis : di.back_dis;
        }
    }
}

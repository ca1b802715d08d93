/*
 * Runs a boss monster as a state machine that makes its decisions only on the Photon master
 * client. It stays in Ready until a hero comes within 12 units on x or the boss takes damage.
 * After that it cycles between Rest, Normal (following a hero) and Rampage (running to a fixed
 * floor point, then closing in). In every active state it ticks four cooldown-gated attacks, each
 * of which only starts an animation on MonsterAnim. Update also keeps a poison debuff on the
 * damage object in step with the attack1 animation, and gives attack targets to monsters that
 * newly appear in the stage's monster layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using Photon;
using OPS.Obfuscator.Attribute;

namespace Solvenex{
    public class AI_Boss_DevilSpider : BossAI
    {
        /// <summary>
        /// Spawned by name through PhotonNetwork.Instantiate in MsgBornEggs, so a prefab with this
        /// name must be loadable by Photon.
        /// </summary>
        public GameObject spider_egg_prefab;

        DDSystem ddSystem;
        Monster monster;
        MonsterAnim monsterAnim;

        /// <summary>
        /// Ready waits for a hero, Rest idles for m_state_timer seconds, Normal follows
        /// move_target, and Rampage runs to a point from rampageMove_points and then approaches.
        /// </summary>
        enum DevilSpiderState{
            Ready,
            Rest,
            Normal,
            Rampage
        }

        DevilSpiderState m_state;
        /// <summary>
        /// Counts down only while in Rest; at zero or below, Rest is free to pick the next state.
        /// </summary>
        float m_state_timer = 0f;
        /// <summary>
        /// Set on the first frame death is seen, so minion cleanup runs once and every later Update
        /// returns early.
        /// </summary>
        bool isBossDIe = false;
        DamageInfo m_damageInfo;

        /// <summary>
        /// Child count of the monster layer at the last rescan; makesureSpidersHaveTargetWhenBorn
        /// rescans only when the count differs.
        /// </summary>
        int monster_num;

        /// <summary>
        /// Cooldowns tick down only while their method is called (active states on the master). The
        /// start values stagger first use: attack0 at once, attack1 after 5 s, venom after 10 s,
        /// eggs after 15 s.
        /// </summary>
        float attack0_timer = 0f;

        float attack0_interval = 5f;

        float attack1_timer = 5f;

        float attack1_interval = 10f;

        float shootVenom_timer = 10f;

        float shootVenom_interval = 10f;

        float layEggs_timer = 15f;

        float layEggs_interval = 20f;
        

        /// <summary>
        /// In Normal, the target is re-evaluated every 1–2 s when this runs out.
        /// </summary>
        float reset_move_target_timer = 0f;
        Transform move_target = null;
        /// <summary>
        /// Normal switches to Rampage if its aim point lies within 10 units of an edge, and
        /// Rampage's approach stops within 6. With 21, Normal accepts x in [-11, 11] and the
        /// approach accepts x in [-15, 15].
        /// </summary>
        public float stage_width_half = 21f;

        List<Vector3> rampageMove_points;
        Vector3 rampageMove_p;
        /// <summary>
        /// False while running to rampageMove_p, true during the approach phase that follows.
        /// </summary>
        bool is_reach_p;
        List<Vector3> rampageMove_path;


        // Start is called before the first frame update
        protected override void Start()
        {
            base.Start();
            // Needs a scene object named "system" that carries DDSystem; otherwise the
            // GetComponent call fails.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            monster = GetComponent<Monster>();
            monsterAnim = GetComponent<MonsterAnim>();
            m_state = DevilSpiderState.Ready;
            m_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

            // Nightmare scales attack intervals by 0.8: attack0 5→4 s, attack1 10→8 s, venom 10→8
            // s.
            if(GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare){
                attack0_interval = attack0_interval * 0.8f;
                attack1_interval = attack1_interval * 0.8f;
                shootVenom_interval = shootVenom_interval * 0.8f;
                layEggs_interval = layEggs_interval * 1.0f;
            }
        }

        IEnumerator startLayEggs(){
            yield return new WaitForSeconds(1f);
            monsterAnim.attack3();
        }

        [DoNotRename]
        public override void PaintingEnd(){
            base.PaintingEnd();
        }

        public override void StartAnim(){
            base.StartAnim();
            // Plays the same attack3 animation that layEggs uses.
            monsterAnim.attack3();
        }

        IEnumerator DelayCheckIsDead(){
            yield return new WaitForSeconds(2f);
            if(monsterAnim.isNotInState("die")){
                monsterAnim.die();
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(!photonView.isActived){
                return;
            }
            if(isBossDIe){
                return;
            }
            // On the first dead frame, every non-boss child of the monster layer is cross-faded
            // into its die animation. Each child is expected to carry a Monster component.
            if(!monster.IsAlive){
                isBossDIe = true;
                //杀死地图上的其它小怪
                //直接杀死小怪
                for(int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++){
                    Transform child = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i);
                    Monster m = child.GetComponent<Monster>();
                    if(!m.m_isBoss){
                        m.GetComponent<Animator>().CrossFade("die", 0.1f);
                    }
                }
                return;
            }

            // Runs on every client before the master check, so each peer's poison debuff follows
            // its local animation state.
            UpdateDamagePoison();

            if(!PhotonNetwork.isMasterClient){
                return;
            }

            //大boss的ai
            if(m_state == DevilSpiderState.Ready){
                foreach(Hero hero in ddSystem.heros){
                    float dis = Mathf.Abs(hero.transform.position.x - transform.position.x);
                    if(dis < 12){
                        m_state = DevilSpiderState.Rest;
                        break;
                    }
                }
                if(monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp){
                    m_state = DevilSpiderState.Rest;
                }
            }else if(m_state == DevilSpiderState.Rest){
                // Attacks keep ticking while resting, so the boss still strikes at heroes that
                // enter its bands.
                attack0();
                attack1();
                shootVenom();
                layEggs();

                monsterAnim.idle();
                if(m_state_timer > 0f){
                    m_state_timer -= Time.deltaTime;
                }else{
                    // Rest ends only after the timer runs out and no live hero stands 3.5–6.5
                    // ahead. Random.Range(0, 10) yields 0–9, so 7 in 10 go to Normal while HP is
                    // above 30%, and the rest go to Rampage. For example, 250 of 1000 HP always
                    // means Rampage.
                    if(!hasHeroInFront(3.5f, 6.5f, 0f, 1f)){
                        int p_x = Random.Range(0, 10);
                        if(p_x > 2){
                            if(monster.propertiesInspector.CurrentHp > monster.propertiesInspector.maxHp * 0.3f){
                                m_state = DevilSpiderState.Normal;
                                move_target = null;
                            }else{
                                m_state = DevilSpiderState.Rampage;
                                move_target = null;
                            }
                        }else{
                            m_state = DevilSpiderState.Rampage;
                            move_target = null;
                        }
                    }
                }
            }else if(m_state == DevilSpiderState.Normal){
                // Once an attack animation plays, the boss rests 0.5–2.5 s. The return also skips
                // the target upkeep at the end of Update for this frame.
                if(monsterAnim.isAttacking()){
                    m_state = DevilSpiderState.Rest;
                    m_state_timer = Random.Range(0.5f, 2.5f);
                    return;
                }
                normalMove();
                attack0();
                attack1();
                shootVenom();
                layEggs();
            }else if(m_state == DevilSpiderState.Rampage){
                rampageMove();
                attack0();
                attack1();
                shootVenom();
                layEggs();
            }

            makesureSpidersHaveTargetWhenBorn();
        }

        protected override void BeAttackedManyTimes()
        {
            base.BeAttackedManyTimes();
            // Zeroing the cooldown lets attack0 fire on the next frame if a hero is in its band.
            attack0_timer = 0f;
        }

        void makesureSpidersHaveTargetWhenBorn(){
            Transform monster_layer = ddSystem.stageCtrl.cur_stage.monster_layer;
            // Only a change in count triggers a rescan, so a monster that later loses its target
            // keeps none until the count changes again. Targets come from heroes within 25 units
            // of the boss.
            if(monster_layer.childCount != monster_num){
                monster_num = monster_layer.childCount;
                for(int i = 0; i < monster_layer.childCount; i++){
                    Transform child = monster_layer.GetChild(i);
                    MonsterAI child_ai = child.GetComponent<MonsterAI>();
                    if(child_ai != null && child_ai.getAttackTarget() == null){
                        Transform target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer.transform, transform, 25f);
                        child_ai.setAttackTarget(target);
                    }
                }
            }
        }

        void normalMove(){
            if(monsterAnim.isAttacking()){
                return;
            }

            reset_move_target_timer -= Time.deltaTime;
            if(reset_move_target_timer < 0 || move_target == null){
                // A dead target is dropped only when the timer has expired, not on every frame.
                if(reset_move_target_timer < 0 && move_target != null){
                    Creature c = move_target.GetComponent<Creature>();
                    if(c != null && !c.IsAlive){
                        move_target = null;
                    }
                }
                reset_move_target_timer = Random.Range(1f, 2f);
                // With no target, it takes the nearest hero. Otherwise it switches to whatever
                // getRandomTransformDiscovered returns within 8 units, and keeps the current
                // target if that is null.
                if(move_target == null){
                    //找最近的对手
                    Transform target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform);
                    move_target = target;
                }else{
                    //找看见的玩家
                    Transform target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8f);
                    if(target != null){
                        move_target = target;
                    }
                }
            }
            if(move_target == null){
                return;
            }

            Vector3 target_p = move_target.position;
            // The aim point is 5 units behind the target against getDir(), so the hero ends up 5
            // units in front, inside the x bands of attack0 (3.5–7) and attack1 (3.5–6). Example:
            // hero at x=4 and dir 1 give aim x=-1.
            target_p.x -= monster.getDir() * 5;
            // An aim point near an edge cannot be reached, so the boss rampages instead.
            if(target_p.x < -this.stage_width_half + 10f || target_p.x > this.stage_width_half - 10f){
                m_state = DevilSpiderState.Rampage;
                move_target = null;
                return;
            }

            if(MyMath.Distance(target_p, transform.position) < 0.3f){
                m_state = DevilSpiderState.Rest;
                m_state_timer = Random.Range(0.5f, 2.5f);
                move_target = null;
                return;
            }
            // Velocity is written only when move() reports that movement is allowed.
            bool isMoved = monsterAnim.move();
            if(isMoved){
                Vector3 direction = target_p - transform.position;
                // Tripling y before normalising makes vertical gaps close faster. For example,
                // (4,1) becomes (4,3), which normalises to (0.8,0.6).
                direction.y *= 3;
                direction.z = 0;
                // Moving in the facing direction uses MoveSpeed, and backing away uses 1.5×, which
                // keeps the boss facing the hero.
                if(direction.x * monster.getDir() > 0){
                    direction = direction.normalized * monster.MoveSpeed;
                }else{
                    direction = direction.normalized * monster.MoveSpeed * 1.5f;
                }
                monster.moveHandler.offset_x = direction.x;
                monster.moveHandler.offset_y = direction.y;
            }
        }

        void rampageMove(){
            if(monsterAnim.isAttacking()){
                return;
            }

            if(move_target == null){
                // A new run starts only when there is no target; it heads for the farthest hero.
                move_target = MyAI.getFarthestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 2147483647f);
                if(move_target == null){
                    return;
                }

                if(rampageMove_path == null){
                    rampageMove_path = new List<Vector3>();
                }

                // Built lazily: five floor points at y=-4 with x = 0, 8, 16, -8 and -16.
                if(rampageMove_points == null){
                    rampageMove_points = new List<Vector3>();
                    rampageMove_points.Add(new Vector3(0f, -4f));
                    rampageMove_points.Add(new Vector3(8f, -4f));
                    rampageMove_points.Add(new Vector3(16f, -4f));
                    rampageMove_points.Add(new Vector3(-8f, -4f));
                    rampageMove_points.Add(new Vector3(-16f, -4f));
                }

                //找个目标点，离目标最近且没有人踩的点
                rampageMove_p = Vector3.zero;
                foreach(Vector3 v3 in rampageMove_points){
                    bool p_canUse = true;
                    foreach(Hero hero in ddSystem.heros){
                        if(MyMath.Distance(hero.transform.position, v3) < 12){
                            p_canUse = false;
                            break;
                        }
                    }
                    if(p_canUse){
                        if(rampageMove_p == Vector3.zero){
                            rampageMove_p = v3;
                        }else{
                            if(MyMath.Distance(rampageMove_p, move_target.position) > MyMath.Distance(v3, move_target.position)){
                                rampageMove_p = v3;
                            }
                        }
                    }
                }
                if(rampageMove_p == Vector3.zero){
                    rampageMove_p = rampageMove_points[0];
                }
                is_reach_p = false;
            }

            
            bool isMoved = monsterAnim.move();
            if(isMoved){
                // The run to the point uses y×2 and 1.4× speed.
                if(!is_reach_p){
                    Vector3 direction = rampageMove_p - transform.position;
                    direction.y *= 2;
                    direction.z = 0;
                    direction = direction.normalized * monster.MoveSpeed * 1.4f;
                    monster.moveHandler.offset_x = direction.x;
                    monster.moveHandler.offset_y = direction.y;
                    // On arrival, the boss turns toward the target if it faces away. It then
                    // forces either eggs (Range(0,100) < 35, i.e. 35 of 100) or venom by setting
                    // that timer to -1. The chosen attack still has to pass its own checks.
                    if(MyMath.Distance(transform.position, rampageMove_p) < 0.3f){
                        is_reach_p = true;
                        float x_diff = move_target.position.x - transform.position.x;
                        if(x_diff * monster.getDir() < 0){
                            monster.moveHandler.needTurn = true;
                        }
                        //随机移动时，35%概率释放小怪，65%概率释放蜘蛛网
                        if(UnityEngine.Random.Range(0, 100) < 35){
                            layEggs_timer = -1f;
                        }else{
                            shootVenom_timer = -1f;
                        }
                    }
                }else{
                    // The approach aims like Normal's, but with a 6-unit edge margin and an
                    // arrival test on x only.
                    Vector3 target_p = move_target.position;
                    target_p.x -= monster.getDir() * 5;
                    if(target_p.x < -this.stage_width_half + 6f || target_p.x > this.stage_width_half - 6f){
                        // Ends the rampage and rests, clearing the target.
                        m_state = DevilSpiderState.Rest;
                        // The rest after a rampage lasts 1–4 s, longer than Normal's 0.5–2.5 s.
                        m_state_timer = Random.Range(1f, 4f);
                        move_target = null;
                        return;
                    }

                    Vector3 direction = target_p - transform.position;
                    direction.y *= 3;
                    if(direction.x * monster.getDir() > 0){
                        direction = direction.normalized * monster.MoveSpeed;
                    }else{
                        direction = direction.normalized * monster.MoveSpeed * 1.5f;
                    }
                    monster.moveHandler.offset_x = direction.x;
                    monster.moveHandler.offset_y = direction.y;
                    if(Mathf.Abs(target_p.x - transform.position.x) < 0.3f){
                        m_state = DevilSpiderState.Rest;
                        m_state_timer = Random.Range(1f, 4f);
                        move_target = null;
                    }
                }
            }
        }

        void attack0(){
            // After cooldown, the check repeats every frame until it fires. All bounds are
            // exclusive, and dead heroes and heroes behind the boss are ignored.
            if(attack0_timer > 0){
                attack0_timer -= Time.deltaTime;
                return;
            }
            bool heroInFront = false;
            foreach(Hero hero in ddSystem.heros){
                if(!hero.IsAlive){
                    continue;
                }
                Vector3 targetPos = hero.transform.position;
                float x_diff = targetPos.x - transform.position.x;
                float y_diff = targetPos.y - transform.position.y;
                if(x_diff * monster.getDir() < 0){
                    continue;
                }
                float x_diff_abs = Mathf.Abs(x_diff);
                float y_diff_abs = Mathf.Abs(y_diff);
                // Close band: 3.5–7 ahead and less than 0.8 apart vertically.
                if(x_diff_abs > 3.5f && x_diff_abs < 7f && y_diff_abs < 0.8f){
                    heroInFront = true;
                    break;
                }
            }
            if(heroInFront){
                // Attacks start only from idle or move. Returning here keeps the cooldown at zero,
                // so it retries on the next frame.
                if(monsterAnim.isNotInState("idle") && monsterAnim.isNotInState("move")){
                    return;
                }
                monsterAnim.attack0();
                attack0_timer = attack0_interval;
            }
        }

        void attack1(){
            if(attack1_timer > 0){
                attack1_timer -= Time.deltaTime;
                return;
            }
            bool heroInFront = false;
            foreach(Hero hero in ddSystem.heros){
                if(!hero.IsAlive){
                    continue;
                }
                Vector3 targetPos = hero.transform.position;
                float x_diff = targetPos.x - transform.position.x;
                float y_diff = targetPos.y - transform.position.y;
                if(x_diff * monster.getDir() < 0){
                    continue;
                }
                float x_diff_abs = Mathf.Abs(x_diff);
                float y_diff_abs = Mathf.Abs(y_diff);
                // A slightly narrower band (3.5–6, y < 1). While this attack's animation plays,
                // UpdateDamagePoison adds poison.
                if(x_diff_abs > 3.5f && x_diff_abs < 6f && y_diff_abs < 1f){
                    heroInFront = true;
                    break;
                }
            }
            if(heroInFront){
                if(monsterAnim.isNotInState("idle") && monsterAnim.isNotInState("move")){
                    return;
                }
                monsterAnim.attack1();
                attack1_timer = attack1_interval;
            }
        }

        void shootVenom(){
            if(shootVenom_timer > 0){
                shootVenom_timer -= Time.deltaTime;
                return;
            }
            bool heroInFront = false;
            foreach(Hero hero in ddSystem.heros){
                if(!hero.IsAlive){
                    continue;
                }
                Vector3 targetPos = hero.transform.position;
                float x_diff = targetPos.x - transform.position.x;
                float y_diff = targetPos.y - transform.position.y;
                if(x_diff * monster.getDir() < 0){
                    continue;
                }
                float x_diff_abs = Mathf.Abs(x_diff);
                float y_diff_abs = Mathf.Abs(y_diff);
                // Unlike the others, this needs a vertical gap above 0.4, so it targets heroes on
                // a different level, 4–12 ahead.
                if(x_diff_abs > 4f && x_diff_abs < 12f && y_diff_abs > 0.4f){
                    heroInFront = true;
                    break;
                }
            }
            if(heroInFront){
                if(monsterAnim.isNotInState("idle") && monsterAnim.isNotInState("move")){
                    return;
                }
                monsterAnim.attack2();
                shootVenom_timer = shootVenom_interval;
            }
        }

        void layEggs(){
            if(layEggs_timer > 0){
                layEggs_timer -= Time.deltaTime;
                return;
            }
            // No hero check here: it fires whenever the boss is idle, or moving with a target.
            if(!monsterAnim.isNotInState("idle") || (!monsterAnim.isNotInState("move") && move_target != null)){
                monsterAnim.attack3();
                layEggs_timer = layEggs_interval;
            }
        }

        /// <summary>
        /// 是否面前有对手，X轴差值(diff_x_abs_min,diff_x_abs_max)，Y轴差值(diff_y_abs_min_,diff_y_abs_max)
        /// </summary>
        /// <returns></returns>
        bool hasHeroInFront(float diff_x_abs_min, float diff_x_abs_max, float diff_y_abs_min_, float diff_y_abs_max){
            bool heroInFront = false;
            foreach(Hero hero in ddSystem.heros){
                if(!hero.IsAlive){
                    continue;
                }
                Vector3 targetPos = hero.transform.position;
                float x_diff = targetPos.x - transform.position.x;
                float y_diff = targetPos.y - transform.position.y;
                if(x_diff * monster.getDir() < 0){
                    continue;
                }
                float x_diff_abs = Mathf.Abs(x_diff);
                float y_diff_abs = Mathf.Abs(y_diff);
                // All four bounds are exclusive, so a min of 0 on y excludes a hero exactly level
                // with the boss.
                if(x_diff_abs > diff_x_abs_min && x_diff_abs < diff_x_abs_max && y_diff_abs > diff_y_abs_min_ && y_diff_abs < diff_y_abs_max){
                    heroInFront = true;
                    break;
                }
            }
            return heroInFront;
        }
        [DoNotRename]
        void MsgBornEggs(){
            // Only the master spawns, so each egg is created once across the network.
            if(!PhotonNetwork.isMasterClient){
                return;
            }
            var damageObject = transform.Find("noumenon/damageObject");
            Vector3 born_p = damageObject.position;
            GameObject monster = PhotonNetwork.Instantiate(spider_egg_prefab.name, born_p, Quaternion.identity, 0);
            // The position is set again and "born" is played from its first frame.
            monster.transform.position = born_p;
            monster.GetComponent<Animator>().Play("born", 0, 0);
            // Random.Range with an int maximum is exclusive, so the index is always valid. With no
            // heroes, the egg gets no target.
            if(ddSystem.heros.Count > 0){
                Transform target = ddSystem.heros[Random.Range(0, ddSystem.heros.Count)].transform;
                monster.GetComponent<AI_Spider_Egg>().atk_target = target;
            }
        }

        public override void BossDie(){
            base.BossDie();
            monster.die();
        }

        public void discoverHero(){
            monsterAnim.discover();
        }

        void UpdateDamagePoison(){
            // The debuff is created once on entering attack1 and cleared in any other state, so
            // each new attack1 gets a fresh one.
            if(monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1")){
                if(m_damageInfo.debuff_obj == null){
                    m_damageInfo.debuff_obj = Debuff.DebuffInfo.GetDebuffInfoByType(Debuff.DebuffType.Poisoned, monster.propertiesInspector.attack / 4 + 1, -1f, -1f);
                }
            }else{
                m_damageInfo.debuff_obj = null;
            }
        }
    }
}

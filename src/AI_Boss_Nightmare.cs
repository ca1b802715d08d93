/*
 * Runs a networked boss enemy. Death handling runs on every client, but state logic and attacks
 * run only on the Photon master client, and only after the intro sequence has finished and a short
 * delay has passed. Update moves the boss between Ready, Battle, Rest and Rampage. Each state
 * ticks a set of cooldown-gated attacks aimed at heroes drawn from a target list that is rebuilt
 * once per second. An attack that fires pushes every other cooldown up to at least one second
 * through FlushAttackCD and starts an animation; UpdateAttackingMove then steers the skill A and B
 * dashes while those animation states play. Battle movement picks a grid point inside the
 * LB_corner/RT_corner rectangle near a hero, approaches it, then either picks a new point or
 * retreats and rests, and animation events summon maggot minions or chain a dash combo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
namespace Solvenex{
/// <summary>
/// Boss AI that reads its components in Start and then drives the Monster's move handler and
/// animator from Update; the maggot prefab and the corner fields are set in the inspector.
/// </summary>
public class AI_Boss_Nightmare : BossAI
{
    #region 说明
    //boss杀死所有小怪
    #endregion
    [SerializeField]private GameObject m_maggot_obj;
    /// <summary>
    /// LB_corner and RT_corner are the inclusive bounds of the movement grid built in Start; each x
    /// and y value of LB_corner must not exceed the matching value of RT_corner, or the grid is
    /// empty and getSuitMoveP has no point to pick.
    /// </summary>
    public Vector2 LB_corner;
    public Vector2 RT_corner;

    /// <summary>
    /// Ready waits for a hero to come close or for the boss to take damage; Battle and Rampage move
    /// and attack on a countdown; Rest idles while attack timers keep ticking.
    /// </summary>
    protected enum Nightmare_State{ None = -1, Ready, Rest, Battle,Rampage}//idle 与 battle

    private DDSystem _ddSystem;
    private Monster _monster;  //获取怪物的组件
    private MonsterAnim _monsterAnim;  //怪物动画的组件
    private BodyCollideDetector _bodyCollideDetector;
    private Extra_DamageObject _extraDamageObject;
    private DamageInfo _damageInfo; //技能的伤害
    private Animator _animator;
    private bool _isStartAI;
    private bool _isBossDead; //是否死亡
    /// <summary>
    /// Grid of points spaced one unit apart, built once in Start and sampled by getSuitMoveP.
    /// </summary>
    private List<Vector2> _move_points_list;  //每个点的坐标
    /// <summary>
    /// Living heroes collected by UpdateAttackTargetList; entries can die or be destroyed between
    /// refreshes.
    /// </summary>
    private List<Creature> _attack_target_list; //可以攻击的目标

    /// <summary>
    /// Left unassigned, so it starts as Ready, the enum value 0.
    /// </summary>
    private Nightmare_State _state;  //默认状态
    /// <summary>
    /// Seconds left in the current state; FlushAttackCD raises it to at least 1, so any attack that
    /// fires keeps the state alive at least one more second.
    /// </summary>
    private float _state_timer;  //状态时间
    private bool _isHadStartAnim;  //默认动画状态
    
    /// <summary>
    /// Base dash speed, multiplied by 1.3 for skill A and by 1.5 for skill B.
    /// </summary>
    private float _atk_move_speed = 8f;
    //攻击0到攻击3的计时与间隔
    private float _attack0_timer,_attack0_interval,_attack1_timer,_attack1_interval,_attack2_timer,_attack2_interval,_attack3_timer,_attack3_interval;
    private float _skillA_timer, _skillA_interval;
    private float _skillB_timer,_skillB_interval;
    private float _skillC_timer,_skillC_interval;
    private float _reset_target_list_timer;
    private Transform _attack0_target;
    private Transform _attack1_target;
    private Transform _attack2_target;
    private Transform _attack3_target;
    /// <summary>
    /// Only the skill A and skill B targets are read back, by UpdateAttackingMove; when that target
    /// is null, the dash steering is skipped.
    /// </summary>
    private Transform _skillA_target;
    private Transform _skillB_target;
    private Transform _skillC_target;
    //loop 
    private bool _magic_loopOnce;
    private bool _sync_dash_info_flag;
    //skillA
    private Vector3 _skillA_to_pos;

    //battle move关键存储
    private Transform move_target; //持续向目标移动
    /// <summary>
    /// Counts down a random 1 to 2 seconds between re-evaluations of move_target.
    /// </summary>
    private float reset_move_target_timer;
    /// <summary>
    /// Starts true so the first battle move picks a grid point; after that it is set again only by
    /// the close-range roll in UpdateBattleMove.
    /// </summary>
    private bool isNeedResetMoveP = true;  //是否需要重置p
    private Vector2 move_2_p;
    /// <summary>
    /// True while the boss is heading to move_2_p, before it switches to chasing move_target.
    /// </summary>
    private bool isMoveToP;
    /// <summary>
    /// Retreat phase; moveAway_timer holds how many seconds the retreat still lasts.
    /// </summary>
    private bool isMoveAway;
    private float moveAway_timer;
    

    /// <summary>
    /// Caches components and builds the movement grid; it relies on a scene object named "system"
    /// and on child objects "noumenon" and "noumenon/damageObject".
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        _monster = GetComponent<Monster>();
        _monsterAnim = GetComponent<MonsterAnim>();
        _bodyCollideDetector = transform.Find("noumenon").GetComponent<BodyCollideDetector>();
        _extraDamageObject = GetComponent<Extra_DamageObject>();
        _damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        _animator = GetComponent<Animator>();
        _move_points_list = new List<Vector2>();
        // The float loops step by 1 from the lower corner. For example, LB_corner (0,0) and
        // RT_corner (2,1) give six points: (0,0), (0,1), (1,0), (1,1), (2,0), (2,1). A fractional
        // corner such as LB_corner.x 0.5 shifts every column to 0.5, 1.5 and so on.
        for (float i = LB_corner.x; i <= RT_corner.x; i++)
        {
            for (float j = LB_corner.y; j <= RT_corner.y; j++)
            {
                _move_points_list.Add(new Vector2(i, j));
            }
        }
        
        _attack_target_list = new List<Creature>();
        _attack0_interval = 5f;
        _attack1_interval = 5f;
        _attack2_interval = 20f;
        _attack3_interval = 5f;
        _skillA_interval = 3f;
        _skillB_interval = 3f;
        _skillC_interval = 5f;
        // Each timer starts at a random point inside its interval, so the first attacks do not all
        // come due on the same frame.
        _attack0_timer = Random.Range(0f, _attack0_interval);
        _attack1_timer = Random.Range(0f, _attack1_interval);
        _attack2_timer = Random.Range(0f, _attack2_interval);
        _attack3_timer = Random.Range(0f, _attack3_interval);
        _skillA_timer = Random.Range(0f, _skillA_interval);
        _skillB_timer = Random.Range(0f, _skillB_interval);
        _skillC_timer = Random.Range(0f, _skillC_interval);
    }

    /// <summary>
    /// Order matters here: intro gate, network gate, death handling on all clients, master-only
    /// gate, spawn delay, hero check, then state logic, then target refresh and dash steering.
    /// </summary>
    private void Update()
    {
        Update_Begin_Hotfix();
        if (!_isStartAI)
        {
            return;
        }

        if (this.photonView.isActived == false)
        {
            return;
        }

        // Once the death flag is set, every later frame starts killMaggots again and skips the
        // rest.
        if(_isBossDead == true)
        {
            StartCoroutine(killMaggots());
            return;
        }

        // Runs on the first frame the monster is no longer alive: it sets the flag, turns off the
        // boss's body-blocking pieces and asks each hero's move handler to reset direction.
        if ( !_monster.IsAlive)  //是否死亡
        {
            _isBossDead = true; //boss 死亡标志为 true
            {

                OthersOut_MoveCollideDetector others_out = GetComponentInChildren<OthersOut_MoveCollideDetector>();
                if (others_out != null)
                {
                    others_out.DisableDelay(5f);
                }
                if(_monster.ShadowCollider != null)
                    _monster.ShadowCollider.enabled = false;
            }
            foreach (var hero in _ddSystem.heros)  //不能携带boss继续移动 
            {
                if(hero != null)
                    hero.moveHandler.needResetDir = true;
            }

            return;
        }
    #region
        // Everything below runs only on the master client.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // delay_ai_timer is inherited. While it is positive the AI waits; on the frame it runs
        // out, the move handler is told to reset direction, and the AI starts on the next frame.
        if(delay_ai_timer > 0f)
        {
            delay_ai_timer -= Time.deltaTime;
            if(delay_ai_timer <= 0f)
            {
                _monster.moveHandler.needResetDir = true;
            }
            return;
        }

        if (_ddSystem.isHerosDie())
        {
            return;
        }

        // Ready switches to Battle when any hero is within 12 units on x or when current HP is
        // below max HP. The HP check runs even after the distance check has matched, and then
        // simply rolls a new 3 to 10 second timer.
        if (_state == Nightmare_State.Ready)  //如果没有发现敌人
        {
            foreach (var hero in _ddSystem.heros)
            {
                if(Mathf.Abs(hero.transform.position.x - transform.position.x) < 12f)
                {
                    _state = Nightmare_State.Battle;
                    _state_timer = Random.Range(3f,10f);
                    break;
                }
            }
            if(_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp)
            {
                _state = Nightmare_State.Battle;
                _state_timer = Random.Range(3f, 10f);
            }
        }
        else if (_state == Nightmare_State.Rest)   //休息状态
        {
            // Attacks can still fire during Rest; only movement is skipped.
            _monsterAnim.idle();  
            UpdateAttack0();
            UpdateAttack1();  
            UpdateAttack2();   
            UpdateAttack3();  
            // The countdown is frozen while the die animation state is active.
            if (_monsterAnim.isNotInState("die"))
            {
                _state_timer -= Time.deltaTime;  //状态的时间
                if (_state_timer < 0f)   //状态时间小于0
                {
                    _state_timer = Random.Range(3f, 10f);
                    // For example, with max HP 1000, HP 400 is below 500 and leads to Rampage,
                    // while HP 600 returns to Battle.
                    if (_monster.propertiesInspector.CurrentHp < _monster.propertiesInspector.maxHp * 0.5f) //如果当前血条数值 小于 最大血量的一半
                    {
                        _state = Nightmare_State.Rampage;  //boss状态变为Rampage
                    }
                    else  //否则 变为 battle状态
                    {
                        _state = Nightmare_State.Battle;
                    }
                }
            }
        }
        else if (_state == Nightmare_State.Battle)  //如果发现敌人
        {
            UpdateBattleMove();
            UpdateAttack0();
            UpdateAttack1();  
            UpdateAttack2();
            UpdateAttack3();
            // When the timer runs out, Battle drops to a 0.5 to 2 second Rest.
            _state_timer -= Time.deltaTime;  //状态时间
            if (_state_timer < 0f)
            {
                _state = Nightmare_State.Rest;
                _state_timer = Random.Range(0.5f, 2f);
            }
        }
        else if(_state == Nightmare_State.Rampage)   //Ramppage状态
        {
            // Rampage adds skills A, B and C on top of the Battle set, then rests the same way.
            UpdateBattleMove();
            UpdateAttack0();
            UpdateAttack1();
            UpdateAttack2();
            UpdateAttack3();
            UpdateSkillA();
            UpdateSkillB();
            UpdateskillC(false);
            _state_timer -= Time.deltaTime;  //状态时间
            if(_state_timer < 0f)
            {
                _state = Nightmare_State.Rest;
                _state_timer = Random.Range(0.5f, 2f);
            }
        }


        // These two run on every master frame that reaches this point, including in Ready and
        // Rest.
        UpdateAttackTargetList();  
        UpdateAttackingMove();
#endregion
        Update_End_Hotfix();
    }


    private void Start_Hotfix()
    {
    }

    private void Update_Begin_Hotfix()
    {
    }

    private void Update_End_Hotfix()
    {
    }
    

    /// <summary>
    /// Marks that the intro ran and starts the intro coroutine by its string name, so StopPainting
    /// can stop it by that same name.
    /// </summary>
    public override void StartAnim() {
        base.StartAnim();
        _isHadStartAnim = true;
        StartCoroutine("StartAnimProcess");
    }

    private IEnumerator StartAnimProcess() {
        // Cross-fades into "born", then shakes the camera and the joystick 0.5 seconds later.
        _animator.CrossFade("born", 0.5f);
        yield return new WaitForSeconds(0.5f);
        _ddSystem.camCtrl.Shake(0.5f, 0.05f);
        _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
    }


    /// <summary>
    /// Cancels the intro coroutine. If StartAnim was never called, it plays the born animation and
    /// the shake directly instead.
    /// </summary>
    public override void StopPainting() {
        base.StopPainting();
        StopCoroutine("StartAnimProcess");
        if (!_isHadStartAnim) {
            _monsterAnim.born();
            _ddSystem.camCtrl.Shake(0.5f, 0.05f);
            _ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
        }
    }

    /// <summary>
    /// The AI stays idle until DelayStartAI sets _isStartAI, 0.5 seconds after this call.
    /// </summary>
    [DoNotRename]
    public override void PaintingEnd() {
        base.PaintingEnd();
        StartCoroutine(DelayStartAI());
    }


    private IEnumerator DelayStartAI() {
        yield return new WaitForSeconds(0.5f);
        _isStartAI = true;
    }
    
    public override void BossDie() {
        base.BossDie();
        _monster.die();
    }

    
    /// <summary>
    /// The frame on which the timer reaches zero only finishes the countdown; the attack can fire
    /// on a later frame. This uses the narrow close-range window.
    /// </summary>
    private void UpdateAttack0() {
        if (_attack0_timer > 0f) {
            _attack0_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {
            return;
        }

        if (_attack_target_list.Count == 0) {
            return;
        }
        // One random target is tried per frame. If it is null, dead or out of range, nothing
        // happens, and because the timer stays at or below zero, another target is tried next
        // frame.
        int num = Random.Range(0, _attack_target_list.Count);  //随机选取目标
        Creature creature = _attack_target_list[num];
        if (creature == null) {  //没有获取到英雄 包含英雄脚本的物体
            return;
        }

        if (!creature.IsAlive) {  //如果目标为死亡 就跳出方法
            return;
        }
        
        float dis_x = Mathf.Abs(creature.transform.position.x - transform.position.x);  //获取位置的差距
        float dis_y = Mathf.Abs(creature.transform.position.y - transform.position.y);  //获取位置的差距  
        // For example, a hero 2 units away on x and 0.3 on y is hit; one 0.8 away on x is too
        // close.
        if (dis_x > 1f && dis_x < 3.5f && dis_y < 0.4f) {   //如果 离目标的x轴 大于1 小于3.5 y轴 小于0.4 则攻击
            // FlushAttackCD runs before this attack's own timer is set, so this attack gets its
            // full cooldown (for example 5 × 0.8..1.2 = 4 to 6 seconds), while the others are held
            // at least 1 second.
            FlushAttackCD();  //计数器开始CD
            _attack0_timer = _attack0_interval * Random.Range(0.8f, 1.2f);   //attack0_timer 与攻击间隔 cd 数值为0.8到1.2随机数倍数
            TurnToTransform(creature.transform); //转向方向  
            _monsterAnim.attack0(); //攻击0
            _attack0_target = creature.transform; //修改目标
        }
    }

    /// <summary>
    /// Mid-range attack with a taller y window (3 to 8 on x, under 4 on y). It also passes its
    /// target to Extra_DamageObject.
    /// </summary>
    private void UpdateAttack1() {
        if (_attack1_timer > 0f) {
            _attack1_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {
            return;
        }

        if (_attack_target_list.Count == 0) {
            return;
        }
        int num = Random.Range(0, _attack_target_list.Count);  //随机选取目标
        Creature creature = _attack_target_list[num];
        if (creature == null) {  //没有获取到英雄 包含英雄脚本的物体
            return;
        }

        if (!creature.IsAlive) {   //死亡目标不能进行攻击
            return;
        }
        
        float dis_x = Mathf.Abs(creature.transform.position.x - transform.position.x);  //获取位置的差距
        float dis_y = Mathf.Abs(creature.transform.position.y - transform.position.y);  //获取位置的差距
        if (dis_x > 3f && dis_x < 8f && dis_y < 4f) { //如果 离目标的x轴 大于3 小于8 y轴 小于4 则攻击
            FlushAttackCD();
            _attack1_timer = _attack1_interval * Random.Range(0.8f, 1.2f);
            TurnToTransform(creature.transform); //转向方向
            _monsterAnim.attack1(); //攻击1
            _attack1_target = creature.transform;  //修改目标
            GetComponent<Extra_DamageObject>().MsgSetupAttackTarget(_attack1_target);
        }
    }

    /// <summary>
    /// Long-cooldown attack with a 20 second base interval. Unlike attack0 and attack1, it loops
    /// over the whole list without stopping, so when several heroes match, the block re-runs for
    /// each, and the last match becomes the target and facing.
    /// </summary>
    private void UpdateAttack2() {
        if (_attack2_timer > 0f) {
            _attack2_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {
            return;
        }

        // Skipped while the stage's monster layer holds more than 14 children; for example, 15
        // children block it.
        if(_ddSystem.stageCtrl.cur_stage.monster_layer.childCount > 14)
        {
            return;
        }

        foreach(Creature _creatru in _attack_target_list)  //判断范围内的角色
        {
            if (_creatru == null) {
                continue;
            }
            float dis_x = Mathf.Abs(_creatru.transform.position.x - transform.position.x);
            float dis_y = Mathf.Abs(_creatru.transform.position.y - transform.position.y);
            if (dis_x > 2f && dis_x < 7f && dis_y < 2f)
            {
                FlushAttackCD();
                _attack2_timer = _attack2_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(_creatru.transform);
                _monsterAnim.attack2();
                _attack2_target = _creatru.transform;
            }
        }

    }

    /// <summary>
    /// Animation event; only the master client spawns the maggots, through
    /// PhotonNetwork.Instantiate, which creates them over the network by prefab name.
    /// </summary>
    [DoNotRename]
    public void AnimEvtSummonMaggot() {
        if (!PhotonNetwork.isMasterClient) {
            return;
        }

        StartCoroutine(SummonMaggot_Process());
    }

    private IEnumerator SummonMaggot_Process() {
        // Two waves of three, 0.3 seconds apart: the first lands within ±1.5 x and ±0.5 y of the
        // boss, the second within ±3 x and ±1 y, so six maggots over about 1.8 seconds.
        for (int i = 0; i < 3; i++) {
            GameObject tmp = PhotonNetwork.Instantiate(m_maggot_obj.name, transform.position, Quaternion.identity, 0);
            tmp.transform.position += new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-0.5f, 0.5f), 0f);
            // Parenting to the monster layer is what makes them count toward attack2's cap and
            // what lets killMaggots reach them.
            tmp.transform.SetParent(_ddSystem.stageCtrl.cur_stage.monster_layer);
            MonsterAI maggotAI = tmp.GetComponent<MonsterAI>();
            maggotAI.IsDiscover = true;
            // The integer Random.Range excludes its upper bound, so any index into a non-empty
            // hero list is valid; an empty list would leave no index to use.
            int random = Random.Range(0, _ddSystem.heros.Count);  //获取 英雄列表 创造敌人的时候 都 随机附带一个玩家
            maggotAI.setAttackTarget(_ddSystem.heros[random].transform);
            yield return new WaitForSeconds(0.3f);
        }

        for (int i = 0; i < 3; i++) {  
            GameObject tmp = PhotonNetwork.Instantiate(m_maggot_obj.name, transform.position, Quaternion.identity, 0);
            tmp.transform.position += new Vector3(Random.Range(-3f, 3f), Random.Range(-1f, 1f), 0f);
            tmp.transform.SetParent(_ddSystem.stageCtrl.cur_stage.monster_layer);
            MonsterAI maggotAI = tmp.GetComponent<MonsterAI>();
            maggotAI.IsDiscover = true; // IsDiscover改为true 
            int random = Random.Range(0, _ddSystem.heros.Count);  //随机附带一个玩家作为目标
            maggotAI.setAttackTarget(_ddSystem.heros[random].transform);
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Closest-range attack (1 to 2.5 on x, under 0.4 on y); like attack2, the last matching target
    /// in the list wins.
    /// </summary>
    private void UpdateAttack3() {
        if (_attack3_timer > 0f) {
            _attack3_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {
            return;
        }

        foreach(Creature _creature in _attack_target_list)  //可以攻击的目标
        {
            if (_creature == null) {
                continue;
            }
            float dis_x = Mathf.Abs(_creature.transform.position.x - transform.position.x);
            float dis_y = Mathf.Abs(_creature.transform.position.y - transform.position.y);
            if (dis_x > 1f && dis_x < 2.5f && dis_y < 0.4f)
            {
                FlushAttackCD();
                _attack3_timer = _attack3_interval * Random.Range(0.8f, 1.2f); //更改timer的时间
                TurnToTransform(_creature.transform);  //向目标转向
                _monsterAnim.attack3();  
                _attack3_target = _creature.transform;
            }
        }

    }

    /// <summary>
    /// Rampage-only dash. Its destination is the target's current x minus 8 times the facing value
    /// read now; for example, facing 1 with the target at x 10 gives a destination x of 2.
    /// </summary>
    private void UpdateSkillA()
    {
        if (_skillA_timer > 0f) {
            _skillA_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {  //判断是否可以攻击
            return;
        }

        foreach(Creature _creature in _attack_target_list)  //遍历可攻击的目标
        {
            if (_creature == null) {
                continue;
            }
            float dis_x = Mathf.Abs(_creature.transform.position.x - transform.position.x);
            float dis_y = Mathf.Abs(_creature.transform.position.y - transform.position.y);

            if (dis_x > 0f && dis_x < 4f && dis_y < 1f)
            {
                FlushAttackCD();
                _skillA_timer = _skillA_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(_creature.transform);
                _monsterAnim.animator.CrossFade("Base Layer.skillA", 0.1f);
                _skillA_target = _creature.transform;
                _skillA_to_pos = _skillA_target.position;
                _skillA_to_pos.x = _skillA_to_pos.x - _monster.getDir() * 8;
            }
        }
    }

    /// <summary>
    /// Rampage-only dash for far targets (5 to 10 on x, under 2 on y); steering follows the
    /// target's live position in UpdateAttackingMove.
    /// </summary>
    private void UpdateSkillB()
    {
        if (_skillB_timer > 0f) {
            _skillB_timer -= Time.deltaTime;
            return;
        }

        if (!_monsterAnim.isCanAtk()) {
            return;
        }

        foreach(Creature _creature in _attack_target_list)
        {
            if (_creature == null) {
                continue;
            }
            float dis_x = Mathf.Abs(_creature.transform.position.x - transform.position.x);
            float dis_y = Mathf.Abs(_creature.transform.position.y - transform.position.y);

            if (dis_x > 5f && dis_x < 10f && dis_y < 2f)
            {
                FlushAttackCD();
                _skillB_timer = _skillB_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(_creature.transform);
                _monsterAnim.animator.CrossFade("Base Layer.skillB", 0.1f);
                _skillB_target = _creature.transform;
            }
        }

    }

    /// <summary>
    /// Animation event that chains a follow-up move. It skips isCanAtk, the distance windows and
    /// FlushAttackCD, and it resets only the timer of the move it picks.
    /// </summary>
    [DoNotRename]
    private void AnimEvtSkillDashComboCheck()
    {
        if (!_monster.IsAlive) {
            return;
        }

        if (_isBossDead) {
            return;
        }

        // A skill A timer under 1 second gets 0 to 1 interval added; for example, 0.4 with
        // interval 3 becomes somewhere from 0.4 to 3.4.
        if (_skillA_timer < 1f) {
            _skillA_timer += _skillA_interval * Random.Range(0f, 1f);
        }

        // The follow-up happens only when this returns a hero transform, using a 3.5 radius
        // argument.
        Transform tt = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, transform, 3.5f);
        if (tt != null) {
            // Rolls 0 to 99: below 50 gives skill C (50%), 50 to 74 gives attack0 (25%), 75 to 99
            // gives attack3 (25%).
            int random = Random.Range(0, 100);   //随机数范围 0 -100 
            if (random < 50) {
                _skillC_timer = _skillC_interval * Random.Range(0.8f, 1.2f);
                _monsterAnim.animator.CrossFade("skillC", 0.1f);
                _monster.DoAttack("skillC");
            } else if (random < 75) {
                _attack0_timer = _attack0_interval * Random.Range(0.8f, 1.2f);
                _monsterAnim.animator.CrossFade("attack0", 0.1f);
                _monster.DoAttack("attack0");
            } else {
                _attack3_timer = _attack3_interval * Random.Range(0.8f, 1.2f);
                _monsterAnim.animator.CrossFade("attack3", 0.1f);
                _monster.DoAttack("attack3");
            }
        }
    }

    /// <summary>
    /// With combo true, only the boss being alive is checked instead of isCanAtk; the shown caller
    /// passes false.
    /// </summary>
    private void UpdateskillC(bool combo = false)   //技能C
    {
        if (_skillC_timer > 0f) {
            _skillC_timer -= Time.deltaTime;
            return;
        }

        if (combo) {
            if (!_monster.IsAlive) {
                return;
            }
        } else {
            if (!_monsterAnim.isCanAtk()) {
                return;
            }
        }

        foreach(Creature _creature in _attack_target_list)
        {
            if (_creature == null) {
                continue;
            }
            float dis_x = Mathf.Abs(_creature.transform.position.x - transform.position.x);
            float dis_y = Mathf.Abs(_creature.transform.position.y - transform.position.y);

            if (dis_x > 0f && dis_x < 2.5f && dis_y < 0.5f)
            {
                FlushAttackCD();
                _skillC_timer = _skillC_interval * Random.Range(0.8f, 1.2f);
                TurnToTransform(_creature.transform);
                _monsterAnim.animator.CrossFade("skillC", 0.1f);
                _monster.DoAttack("skillC");
                _skillC_target = _creature.transform;
            }
        }

    }

    /// <summary>
    /// A negative product means the target lies on the side opposite the facing. For example,
    /// facing 1 with the target 2 units to the left gives -2, which requests a turn. A target at
    /// exactly the same x gives 0 and no turn.
    /// </summary>
    private void TurnToTransform(Transform target)   //转向目标的位置
    {
        if (_monster.getDir() * (target.position.x - transform.position.x) < 0f) {
            _monster.moveHandler.needTurn = true;
        }
    }

    /// <summary>
    /// Runs at most once per second, which is why each attack still checks entries for null and
    /// IsAlive.
    /// </summary>
    private void UpdateAttackTargetList()   //每秒刷新可攻击的目标
    {
        if(_reset_target_list_timer > 0f)
        {
            _reset_target_list_timer -= Time.deltaTime;
            return;
        }
        _reset_target_list_timer = 1f;

        _attack_target_list.Clear();
        for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)  //遍历英雄层
        {
            Creature creature = _ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();  //获取角色
            if (creature != null && creature.IsAlive)
            {
                _attack_target_list.Add(creature);  //加入目标组
            }
        }
    }

    /// <summary>
    /// Steers the dashes by overwriting the move handler's offsets during a time window inside each
    /// animation state.
    /// </summary>
    private void UpdateAttackingMove() {
        if(_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillA"))  //对比animator.layer.skill动画的状态码
        {
            if (_skillA_target != null) {
                // Seconds elapsed in the state; for example, normalizedTime 0.5 of a 1 second clip
                // gives 0.5, which falls inside skill A's 0.278 to 0.778 window.
                float normalizedTime = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;   //动画已播放的时间
                if (normalizedTime > 0.278f && normalizedTime < 0.778f) {
                    Vector2 sub = _skillA_to_pos - transform.position;
                    // Tripling y before normalising makes the dash lean more toward vertical gaps.
                    sub.y *= 3f;
                    // When the destination is in front of the current facing, the boss is flipped,
                    // so it dashes facing away from the destination.
                    if (sub.x * _monster.getDir() > 0f) {
                        _monster.changeDir(-1 * _monster.getDir());
                    }
                    // Steering stops within 0.2 units; otherwise the speed is 8 × 1.3 = 10.4.
                    if (sub.magnitude > 0.2f) {
                        sub = sub.normalized * _atk_move_speed * 1.3f;
                        _monster.moveHandler.offset_x = sub.x;
                        _monster.moveHandler.offset_y = sub.y;
                    }
                }
            }
        }
        else if (_monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skillB")) {
            if (_skillB_target != null) {
                float normalizedTime = _monsterAnim.cur_stateInfo.normalizedTime * _monsterAnim.cur_stateInfo.length;
                if (normalizedTime > 0.352f && normalizedTime < 0.833f) {
                    Vector3 v3 = _skillB_target.position;
                    // Aims 1.5 units short of the target on the facing side; for example, facing 1
                    // with the target at x 10 aims at x 8.5, at speed 8 × 1.5 = 12.
                    v3.x -= _monster.getDir() * 1.5f;
                    Vector2 sub = v3 - transform.position;
                    if (sub.magnitude > 0.2f) {
                        sub = sub.normalized * _atk_move_speed * 1.5f;
                        _monster.moveHandler.offset_x = sub.x;
                        _monster.moveHandler.offset_y = sub.y;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Raises each timer that is below 1 up to 1 and leaves larger ones alone; for example, 0.3
    /// becomes 1 and 4 stays 4. Skill A and B timers are not touched.
    /// </summary>
    private void FlushAttackCD() {
        if (_attack0_timer < 1f) {
            _attack0_timer = 1f;
        }
        if (_attack1_timer < 1f) {
            _attack1_timer = 1f;
        }
        if (_attack2_timer < 1f) {
            _attack2_timer = 1f;
        }
        if (_attack3_timer < 1f) {
            _attack3_timer = 1f;
        }
        if (_skillC_timer < 1f) {
            _skillC_timer = 1f;
        }
        if (_state_timer < 1f) {
            _state_timer = 1f;
        }
    }

    #region //Attack move 
    /// <summary>
    /// Three phases: move to a chosen grid point, then chase move_target until close, then either
    /// pick a new point or retreat and rest.
    /// </summary>
    private void UpdateBattleMove() {  //攻击模式下的移动
        reset_move_target_timer -= Time.deltaTime;


        // A dead target is dropped only when the timer expires; a missing target triggers an
        // immediate search.
        if ((reset_move_target_timer < 0f) || (move_target == null)) {
            if(reset_move_target_timer < 0f)
            {
                if (move_target != null)  //如果目标已死亡 则清空目标
                {
                    Creature _targeted = move_target.GetComponent<Creature>();
                    if (_targeted != null && !_targeted.IsAlive)
                    {
                        move_target = null;
                    }
                }
            }
            
            reset_move_target_timer = Random.Range(1f, 2f);

            // With no target, it takes the one returned by getNearestTransform. Otherwise it may
            // switch to one from getRandomTransformDiscovered (6 radius), keeping the current
            // target when that returns null.
            if (move_target == null) {
                move_target = MyAI.getNearestTransform(_ddSystem.stageCtrl.cur_stage.hero_layer, transform);
            } else {
                Transform tt = MyAI.getRandomTransformDiscovered(_ddSystem.stageCtrl.cur_stage.hero_layer, transform, 6f);
                if (tt != null) {
                    move_target = tt;
                }
            }
        }

        if (move_target == null) {
            return;
        }

        if(isNeedResetMoveP)
        {
            isNeedResetMoveP = false;
            isMoveToP = true;
            // The arguments are a maximum distance of 8 from the target and a minimum distance of
            // 4 from the boss.
            move_2_p = getSuitMoveP(move_target, 8f, 4f);
        }
        // Offsets and turns are applied only on frames when move() returns true.
        bool isMove = _monsterAnim.move();
        if(isMove)
        {
            if(isMoveToP)
            {
                Vector2 v_0 = (move_2_p - (Vector2)transform.position);
                // y is scaled by 4 before normalising; for example, an offset of (4,1) becomes
                // (4,4), a 45 degree heading, moved at 1.2 times MoveSpeed.
                v_0.y *= 4f;
                v_0 = v_0.normalized * _monster.MoveSpeed * 1.2f;
                _monster.moveHandler.offset_x = v_0.x;
                _monster.moveHandler.offset_y = v_0.y;   //y轴方向 
                if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)
                {
                    _monster.moveHandler.needTurn = true;   //方向相反 的话 需要转向
                }
                // Arrival within 0.2 ends the approach, and the next moving frames chase
                // move_target.
                float dis_0 = MyMath.DistanceYHalf((Vector3)move_2_p, transform.position);
                if(dis_0 < 0.2f)
                {
                    isMoveToP = false;
                }
            }
            else
            {
                float dis_y = MyMath.DistanceYHalf(move_target.position, transform.position); //距离目标的距离
                float dis_x = Mathf.Abs(move_target.position.x - transform.position.x);  //获取玩家的x轴距离
                float dis_z = Mathf.Abs(move_target.position.y - transform.position.y);  //获取玩家z轴的距离
                if (isMoveAway == true)
                {
                    // Retreat: x is reversed, y still heads toward the target and is tripled,
                    // speed is 1.3 times MoveSpeed, and the boss keeps facing the target.
                    Vector2 v_0 = (move_target.position - transform.position);
                    v_0.x *= -1f;
                    v_0.y *= 3f;
                    v_0 = v_0.normalized * _monster.MoveSpeed * 1.3f;
                    _monster.moveHandler.offset_x = v_0.x;  //x轴
                    _monster.moveHandler.offset_y = v_0.y;  //y轴
                    if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)  //如果怪兽与目标的x差值 是小于0 说明转到了对立的方向
                    {
                        _monster.moveHandler.needTurn = true;  //修改转向状态
                    }
                    // When the retreat ends, the boss rests for a shorter time: 0.5 to 1.5 seconds
                    // from Battle, 0.5 to 0.8 from Rampage.
                    moveAway_timer -= Time.deltaTime;
                    if (moveAway_timer < 0f)
                    {
                        isMoveAway = false;
                        if(_state == Nightmare_State.Battle)
                        {
                            _state_timer = Random.Range(0.5f, 1.5f);
                        } 
                        else if(_state == Nightmare_State.Rampage)
                        {
                            _state_timer = Random.Range(0.5f, 0.8f);
                        }
                        _state = Nightmare_State.Rest;
                    }
                }
                else
                {
                    Vector2 v_0 = (move_target.position - transform.position);
                    v_0.y *= 4f;
                    v_0 = v_0.normalized * _monster.MoveSpeed;
                    _monster.moveHandler.offset_x = v_0.x;
                    _monster.moveHandler.offset_y = v_0.y;
                    if ((move_target.position.x - transform.position.x) * _monster.getDir() < 0f)
                    {
                        _monster.moveHandler.needTurn = true;  //对立方向 如果切换到对立转向的话 转向变更 
                    }
                    // Fires when the half-y distance is under 4 or the target is more vertical
                    // than horizontal from the boss. Values 0 to 3 of 0 to 9 (40%) pick a new
                    // point; the other 60% retreat for 0.5 to 2 seconds.
                    if (dis_y < 4f || dis_x < dis_z)
                    {
                        if (Random.Range(0, 10) < 4)
                        {
                            isNeedResetMoveP = true;   //是否重置坐标  概率重置 或者远离目标
                        }
                        else
                        {
                            isMoveAway = true;
                            moveAway_timer = Random.Range(0.5f, 2f);  
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries up to 10 random grid points and returns the first one that is more than 3 and less
    /// than away_2_target_max from the target, more than away_2_self_min from the boss, and more
    /// horizontal than vertical from the target. Otherwise it falls back to the rectangle's centre;
    /// for example, corners (0,0) and (20,6) give (10,3).
    /// </summary>
    private Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min) {
        Vector2 v = new Vector2((LB_corner.x + RT_corner.x) / 2, (LB_corner.y + RT_corner.y) / 2);  //区域的中心点
        for (int i = 0; i < 10; i++) {
            int num = Random.Range(0, _move_points_list.Count);
            Vector2 v_0 = _move_points_list[num];
            float dis_0 = MyMath.DistanceYHalf(target.position, v_0);  //目标的距离
            float dis_1 = MyMath.DistanceYHalf(transform.position, v_0); //自身的距离
            float dis_x = Mathf.Abs (target.position.x - v_0.x); //目标的x轴距离
            float dis_y = Mathf.Abs (target.position.y - v_0.y); //yz
            if (dis_0 < away_2_target_max && dis_0 > 3f && dis_1 > away_2_self_min && dis_x > dis_y) { //离目标适中 离自身足够远 且在目标的水平方向
                return v_0;
            }
        }
        Debug.Log("boss to center");
        return v;
    }

    /// <summary>
    /// Calls die on the MonsterAnim of every child of the monster layer that has one. Update starts
    /// this each frame after the boss dies.
    /// </summary>
    private IEnumerator killMaggots() {
        for (int i = 0; i < _ddSystem.stageCtrl.cur_stage.monster_layer.childCount; i++) {
            MonsterAnim monsterAnim = _ddSystem.stageCtrl.cur_stage.monster_layer.GetChild(i).GetComponent<MonsterAnim>();
            if (monsterAnim != null) {
                monsterAnim.die();
            }
        }
        yield return new WaitForEndOfFrame();
    }

}
#endregion
}

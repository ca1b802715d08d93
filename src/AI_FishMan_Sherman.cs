/*
 * Drives a fish-man enemy that keeps a middle distance from a hero, lunges with its normal attack,
 * leaps toward or away from its target, and on a long cooldown buffs the other fish-men on the
 * stage. move() and attack() choose actions; attack() then routes the current animator state
 * ("attack0", "skillA" or "skill") to the per-frame routine that applies a lunge offset, jump
 * movement or the buff. taticalJump and taticalJumpBack fill tacticalJumpPoint, jumpDis and
 * jumpingTime, which taticalJumpProcess then reads while "skillA" plays. Buffed fish-men are
 * tracked by view ID, the list is sent to every client over RPC, and OnDestroy uses it to undo the
 * buff.
 */
using System.Collections.Generic;
using UnityEngine;
using Solvenex;
using MiniJSON;
using LitJson;

public class AI_FishMan_Sherman : Solvenex.MonsterAI {
    public GameObject inspireObjectPrefab;
    /// <summary>
    /// Search radius for the nearest hero, used only when there is no target yet.
    /// </summary>
    public float searchingScan = 15;

    /// <summary>
    /// Horizontal offset applied once per normal attack, signed by facing direction, so the attack
    /// lunges forward.
    /// </summary>
    public float normalAttackForwardDis = 18;

    public float jumpMoveStartRate = 0.38f;
    /// <summary>
    /// Time over which easeOutQuint spreads the jump distance in taticalJumpProcess.
    /// </summary>
    public float jumpDuration = .87f;

    /// <summary>
    /// A tactical jump is considered only when the target is farther than AttackDis plus this value
    /// but nearer than tacticalJumpMaxDis; with AttackDis 3 and the defaults, that means 5 &lt;
    /// distance &lt; 6.
    /// </summary>
    public float tacticalJumpConsiderDis = 2;
    public float tacticalJumpMaxDis = 6;
    /// <summary>
    /// Reloaded into tacticalJumpCD by both the forward jump and the jump back.
    /// </summary>
    public float tacticalJumpCDDefault = 5;

    /// <summary>
    /// Copied into skill_rate in Start, so it sets the spacing between buffs.
    /// </summary>
    public float inspireCD = 300;

    /// <summary>
    /// Landing point and the displacement from the jump start; both are set before "skillA" is
    /// entered and read every frame of the jump.
    /// </summary>
    Vector2 tacticalJumpPoint = Vector2.zero;
    Vector2 jumpDis = Vector2.zero;

    float tacticalJumpCD;
    bool isForward;
    float jumpingTime;

    /// <summary>
    /// Countdown between smoke puffs during the last part of a jump.
    /// </summary>
    float smokerTimer;

    /// <summary>
    /// Gates the buff; it is set by the first hit taken, by doSkill, or by a destroyed fellow
    /// shaman.
    /// </summary>
    bool isRevenge;
    bool isWantJumpBack = false;
    /// <summary>
    /// Seconds the target has stayed within 2 units; jumpBackTimes caps the retreats at 4 until the
    /// target leaves that range.
    /// </summary>
    float dangerWatchTime;
    int jumpBackTimes;

    /// <summary>
    /// View IDs of already buffed fish-men; this list blocks a second buff and drives removal
    /// later.
    /// </summary>
    List<int> inspiredFishmanViewIdList = new List<int>();
    /// <summary>
    /// Child path under each fish-man where the buff icon is parented; an icon found there also
    /// marks that fish-man as already buffed.
    /// </summary>
    string iconPosition = "noumenon/fishMan_shaman/body/head";

    protected override void Start() {
        base.Start();
        this.skill_rate = inspireCD;
        this.skill_timer = 30;
        inspiredFishmanViewIdList = new List<int>();
        MonsterBeAttackedSub.Instance.addObserver(this);
    }
    protected override void Update() {
        base.Update();
        // After death, animator speed and its factor are forced back to 1 every frame, overriding
        // multipliers such as the buff's 1.15.
        if (!monster.IsAlive) {
            monsterAnim.animator.speed = 1;
            monster.AnimatorSpeedFactor = 1;
        }
    }
    protected override void resetTarget() {
        base.resetTarget();
        // With no target it takes the nearest hero within searchingScan; otherwise it may switch
        // to a random discovered hero within 5 and keeps the current target when none is returned.
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, this.transform, searchingScan);
        } else {
            Transform tt = MyAI.getRandomTransformDiscovered(hero_layer.transform, this.transform, 5);
            if (tt != null) {
                attack_target = tt;
            }
        }
    }
    protected override void move() {
        base.move();
        // A jump-back requested by a hit is consumed on the first frame the animator allows an
        // attack; if the target is 3 or more units away by then, the request is simply dropped.
        if (isWantJumpBack && monsterAnim.isCanAtk()) {
            isWantJumpBack = false;
            if (dist_2_target < 3f) {
                taticalJumpBack(3);
                return;
            }
        }

        //战术跳：在跳距范围内随机跳
        if (tacticalJumpCD > 0) {
            tacticalJumpCD -= Time.deltaTime;
        } else {
            if (dist_2_target > (monster.AttackDis + tacticalJumpConsiderDis) &&
                dist_2_target < (tacticalJumpMaxDis)) {
                taticalJump();
            }

        }
        if (dist_2_target < 2f) {
            dangerWatchTime += Time.deltaTime;
        } else {
            dangerWatchTime = 0;
            jumpBackTimes = 0;
        }
        // Retreat when the target is almost level and close (|dx| < 1.5, |dy| < 0.2) for more than
        // 0.7 s; the HP comparison picks a jump of 3 or 2.2 units.
        if (diff_x_abs < 1.5f && diff_y_abs < .2f && monsterAnim.isCanAtk() && dangerWatchTime > .7f && jumpBackTimes < 4) {
            isWantJumpBack = false;
            dangerWatchTime = 0;
            jumpBackTimes++;
            taticalJumpBack(this.monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.CurrentHp * .5f ? 3f : 2.2f);
        }
        // On a shift action: 1 chance in 10 to rest for 0.2–1.5 s, otherwise a three-way approach.
        if (m_moveType == ActionType.shift) {

            int rate = Random.Range(0, 10);
            if (rate == 0) {
                beginRest(Random.Range(0.2f, 1.5f));
            } else {
                beginMoveToTargetThreeWay(3f, 2.5f);
            }
        }

        if (this.monster.moveHandler.isBlock()) {
            beginBlockMove(2);
        }
    }

    protected override void attack() {
        base.attack();

        // Strikes only when the target is in reach, on the same row, and more than half of
        // AttackDis away horizontally, which leaves room for the lunge; e.g. AttackDis 4 needs 2 <
        // |dx| and distance < 4. No strike while a jump-back is pending.
        if (dist_2_target < monster.AttackDis &&
            diff_y_abs < .2f &&
            diff_x_abs > monster.AttackDis / 2 &&
            doAttack && monsterAnim.isCanAtk() && !isWantJumpBack) {
            doAttack = false;
            turnToTarget();
            this.normalAttack();

            // After a strike: a 20% chance to back away, otherwise a short rest.
            if (Random.Range(0, 100) < 20) {
                beginMoveAwayForTarget(Random.Range(1F, 3F), Random.Range(2F, 5F), 0.12f);
            } else {
                beginRest(Random.Range(0.2f, 1f));
            }
        }

        // A ready skill marks revenge, so the buff starts as soon as the animator allows.
        if (doSkill) {
            isRevenge = true;
        }
        if (isRevenge && doSkill && monsterAnim.isCanAtk()) {
            inspireFishMan();
        }

        // isNotInState returns false while that state plays, so each branch runs while its
        // animation is active.
        if (!monsterAnim.isNotInState("attack0")) {
            normalAttackForward();
        } else if (!monsterAnim.isNotInState("skillA")) {
            taticalJumpProcess();
        } else if (!monsterAnim.isNotInState("skill")) {
            inspireFishManProcess();
        }
    }

    /// <summary>
    /// The first hit queues a jump-back, clears doSkill and sets skill_timer to 1.3. Later hits
    /// queue a jump-back with 6 chances in 10, since Random.Range(0, 10) &gt; 3 holds for 4 through
    /// 9.
    /// </summary>
    protected override void monsterBeAttackedBefore(AttackInfo attackInfo) {
        if (!isRevenge) {
            isWantJumpBack = true;
            skill_timer = 1.3f;
            doSkill = false;
            isRevenge = true;
        } else if (Random.Range(0, 10) > 3) { isWantJumpBack = true; }

    }
    /// <summary>
    /// Clears isForward so normalAttackForward can apply this attack's lunge.
    /// </summary>
    void normalAttack() {
        monsterAnim.attack0();
        isForward = false;
    }
    void normalAttackForward() {
        // After 27% of the attack0 animation, the lunge offset is applied exactly once.
        if (monsterAnim.cur_stateInfo.normalizedTime > 0.27f && !isForward) {
            this.monster.moveHandler.offset_x = normalAttackForwardDis * monster.getDir();
            isForward = true;
        }
    }


    void taticalJump() {
        if (null == attack_target) {
            return;
        }
        turnToTarget();
        tacticalJumpCD = this.tacticalJumpCDDefault;
        monsterAnim.animator.CrossFade("skillA", .1f);
        // dirTT points from the target to the monster, so the landing point sits AttackDis in
        // front of the target on its row; e.g. target x 10, monster x 15, AttackDis 3 gives x 13.
        Vector2 dirTT = (monster.transform.position - attack_target.position).normalized;
        tacticalJumpPoint = new Vector2(attack_target.position.x + (dirTT * monster.AttackDis).x, attack_target.position.y);

        jumpingTime = 0;
        jumpDis = tacticalJumpPoint - (Vector2)monster.transform.position;
    }

    void taticalJumpBack(float jumpPow = 3) {
        if (null == attack_target) {
            return;
        }
        turnToTarget();
        tacticalJumpCD = this.tacticalJumpCDDefault;
        monsterAnim.animator.CrossFade("skillA", .1f);
        Vector2 dirTT = (monster.transform.position - attack_target.position).normalized;
        // Lands jumpPow units farther from the target, measured from the monster's own x and kept
        // on its row; e.g. monster x 15, target x 10 and jumpPow 3 give x 18.
        tacticalJumpPoint = new Vector2(monster.transform.position.x + (dirTT * jumpPow).x, monster.transform.position.y);

        jumpingTime = 0;
        jumpDis = tacticalJumpPoint - (Vector2)monster.transform.position;
    }

    void taticalJumpProcess() { //战术跳
        jumpingTime += Time.deltaTime;
        // Movement is applied only between 38% and 95% of the "skillA" animation.
        if (monsterAnim.cur_stateInfo.normalizedTime > 0.38f && monsterAnim.cur_stateInfo.normalizedTime < 0.95f) {
            // With b = 0 and c = |jumpDis|, the value falls from 2c at t = 0 to c at t = d.
            // Dividing by elapsed time gives the speed; e.g. jumpDis 3, d 0.87 and t 0.435 give 3
            // × 1.25 = 3.75, so about 8.62.
            float momentumScale = easeOutQuint(jumpingTime, 0f, jumpDis.magnitude, jumpDuration);
            float dx = momentumScale / jumpingTime;
            Vector2 jumpMomentum = jumpDis.normalized * dx;
            this.monster.moveHandler.offset_x = jumpMomentum.x;
            this.monster.moveHandler.offset_y = jumpMomentum.y;
        }
        // Past 80% of the jump, a smoke puff is spawned every 0.15–0.3 s.
        if (monsterAnim.cur_stateInfo.normalizedTime > 0.8f) {
            smokerTimer -= Time.deltaTime;
            if (smokerTimer < 0.0f) {
                smokerTimer = UnityEngine.Random.Range(0.15f, 0.3f);
                monster.BornSmoke(this.transform.position);
            }
        }
    }
    float easeOutQuint(float t, float b, float c, float d) {
        return (c * (Mathf.Pow(t / d - 1, 2) + 1) + b);
    }

    /// <summary>
    /// Only starts the "skill" animation; inspireFishManProcess applies the buff while that state
    /// plays.
    /// </summary>
    void inspireFishMan() {
        isRevenge = true;
        monsterAnim.animator.CrossFade("skill", .1f);
    }

    void inspireFishManProcess() {

        // Waits until 80% of the animation has played. The doSkill check, cleared at the end,
        // limits each cast to a single application.
        if (this.monsterAnim.cur_stateInfo.normalizedTime < 0.8f || !doSkill || null == ddSystem) {
            return;
        }
        Transform monsterRoot = ddSystem.stageCtrl.cur_stage.monster_layer;
        for (int i = 0; i < monsterRoot.childCount; i++) {
            Transform slave = monsterRoot.GetChild(i);
            // Only children whose name contains "fishMan", that carry no icon and whose view ID is
            // not listed get +0.2 move speed, +0.2 damage, ×1.15 animation speed and this AI's
            // target.
            Transform existIcon = slave.Find(iconPosition + "/" + inspireObjectPrefab.transform.name);
            if (slave.name.Contains("fishMan") && null == existIcon) {
                Monster monsterSlave = slave.GetComponent<Monster>();
                if (!inspiredFishmanViewIdList.Contains(monsterSlave.photonView.viewID)) {
                    monsterSlave.moveSpeed_factor += 0.2f;
                    monsterSlave.attack_damage_factor += 0.2f;
                    inspiredFishmanViewIdList.Add(monsterSlave.photonView.viewID);
                    //anim speed
                    monsterSlave.multiplyAnimSpeedFactor(1.15f);

                    MonsterAI monsterAI = slave.GetComponent<MonsterAI>();
                    monsterAI.setAttackTarget(attack_target);
                }
            }
        }

        //同步专门的函数 list传进去，然后再调用封装函数――设置特效
        DDSystem.FuncRpcString funcSetState = new DDSystem.FuncRpcString(syncInspiredFishmenList);
        ddSystem.CallRpcByViewID(PhotonTargets.All, funcSetState, monster.photonView.viewID, new object[] { MiniJSON.Json.Serialize(inspiredFishmanViewIdList) });
        DDSystem.FuncRpcVoid funcSetAllInspireEffect = new DDSystem.FuncRpcVoid(setAllInspireEffect);
        ddSystem.CallRpcByViewID(PhotonTargets.All, funcSetAllInspireEffect, monster.photonView.viewID, new object[] {});

        doSkill = false;
    }


    /// <summary>
    /// A null payload yields an empty list; the received list replaces the local one rather than
    /// merging with it.
    /// </summary>
    void syncInspiredFishmenList(string monsterDataJson) {
        List<int> list = new List<int>();
        if (monsterDataJson != null) {
            list = JsonMapper.ToObject<List<int>>(monsterDataJson);
        }
        inspiredFishmanViewIdList = list;
    }
    /// <summary>
    /// Attaches an icon for each listed view ID.
    /// </summary>
    void setAllInspireEffect() {
        if (inspiredFishmanViewIdList.Count < 1) {
            return;
        }
        for (int i = inspiredFishmanViewIdList.Count - 1; i > -1; i--) {
            setInspireEffect(inspiredFishmanViewIdList[i]);
        }
    }
    /// <summary>
    /// Returns when there is no prefab, no view with this ID, or an existing icon. The copy is
    /// named after the prefab, so the later Find calls recognize it.
    /// </summary>
    void setInspireEffect(int netId) {
        if (inspireObjectPrefab == null) {
            return;
        }
        PhotonView go = PhotonView.Find(netId);
        if (go != null) {
            //Create the Prefab
            Transform existIcon = go.transform.Find(iconPosition + "/" + inspireObjectPrefab.transform.name);
            if (null != existIcon) {
                return;
            }

            GameObject newInstance = GameObject.Instantiate(inspireObjectPrefab) as GameObject;
            newInstance.transform.name = inspireObjectPrefab.transform.name;
            newInstance.transform.parent = go.transform.Find(iconPosition);
            newInstance.transform.localPosition = new Vector3(0.2f, 0.85f, -0.25f);
            newInstance.transform.localScale = inspireObjectPrefab.transform.localScale;
            newInstance.transform.localRotation = inspireObjectPrefab.transform.localRotation;
        }
    }
    /// <summary>
    /// For each listed fish-man still present, it destroys the icon and undoes the buff by
    /// subtracting the same 0.2 factors and dividing animation speed by 1.15. The list itself is
    /// left as is.
    /// </summary>
    void removeAllInspire() {
        if (null == ddSystem) { return; }
        if (inspiredFishmanViewIdList.Count < 1) {
            return;
        }
        for (int i = inspiredFishmanViewIdList.Count - 1; i > -1; i--) {
            int netId = inspiredFishmanViewIdList[i];
            PhotonView slave = PhotonView.Find(netId);
            if (null != slave) {
                Transform existIcon = slave.transform.Find(iconPosition + "/" + inspireObjectPrefab.transform.name);
                Monster monsterSlave = slave.GetComponent<Monster>();
                if (existIcon) {
                    Destroy(existIcon.gameObject);
                }
                if (monsterSlave) {
                    monsterSlave.moveSpeed_factor -= 0.2f;
                    monsterSlave.attack_damage_factor -= 0.2f;
                    monsterSlave.divideByAnimSpeedFactor(1.15f);
                }
            }
        }
    }
    /// <summary>
    /// After undoing its own buffs, it gives every other shaman on the stage revenge, clears its
    /// doSkill and sets its skill_timer to 2.
    /// </summary>
    void OnDestroy() {
        if (null == ddSystem) { return; }
        removeAllInspire();
        //改变其它在场的狂鱼人的状态
        Transform monsterRoot = ddSystem.stageCtrl.cur_stage.monster_layer;
        for (int i = 0; i < monsterRoot.childCount; i++) {
            Transform slave = monsterRoot.GetChild(i);
            if (slave.name.Contains("fishMan_Shaman") && slave != this.transform) {
                AI_FishMan_Sherman slaveAI = slave.GetComponent<AI_FishMan_Sherman>();
                if (null != slaveAI) {
                    slaveAI.isRevenge = true;
                    slaveAI.doSkill = false;
                    float workOutCD = 2f;
                    slaveAI.skill_timer = workOutCD;
                }
            }
        }
    }

}

/*
 * Runs the final boss body, which coordinates eight heads across Photon clients. Start gathers the
 * heads into head_list in a fixed order: main, then A to G. That position is the index sent in
 * attack RPCs, so every client must build the same order. StartAI has the master client send one
 * random seed to all clients, and each head derives its own seed from it. Every frame, each client
 * refreshes the target list, checks for death and pins the camera, while only the master picks
 * which heads attack and mirrors each pick to the others through OnEventHeadAttack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Holds no attack logic of its own; it decides when each head's Attack is called and keeps the
    /// boss-wide state: started, died, and Normal or Angry.
    /// </summary>
    public class AI_Boss_DeathSpiritFinal_MainBody : BossAI
    {
        public Vector2 LB_corner, RT_corner;

        //-------------------------------------------- external component
        private DDSystem ddSystem;
        private Monster monster;
        private MonsterAnim monsterAnim;
        private DamageInfo m_damageInfo;
        //-------------------------------------------- external component

        //-------------------------------------------- inner component
        [System.NonSerialized]
        public bool isStartAI;
        /// <summary>
        /// Set once death has been handled, so Update returns before running the death sequence a
        /// second time.
        /// </summary>
        [System.NonSerialized]
        public bool isBossDied;
        /// <summary>
        /// Rebuilt at most once per second by UpdateAttackTargetList with the living creatures
        /// under the stage's hero layer.
        /// </summary>
        [System.NonSerialized]
        public List<Creature> attack_target_list;
        //-------------------------------------------- inner component

        //-------------------------------------------- head
        public AI_Boss_DeathSpiritFinal_Head_Main head_main;
        public AI_Boss_DeathSpiritFinal_Head_A head_A;
        public AI_Boss_DeathSpiritFinal_Head_B head_B;
        public AI_Boss_DeathSpiritFinal_Head_C head_C;
        public AI_Boss_DeathSpiritFinal_Head_D head_D;
        public AI_Boss_DeathSpiritFinal_Head_E head_E;
        public AI_Boss_DeathSpiritFinal_Head_F head_F;
        public AI_Boss_DeathSpiritFinal_Head_G head_G;
        /// <summary>
        /// Filled in Start as main, A, B, C, D, E, F, G. OnEventHeadAttack indexes it directly, so
        /// index 0 is head_main and the order must match on every client.
        /// </summary>
        private List<AI_Boss_DeathSpiritFinal_Head_Base> head_list;
        //-------------------------------------------- head

        private int atking_number;
        /// <summary>
        /// Only read and changed on the master client; it moves from Normal to Angry once and never
        /// back.
        /// </summary>
        private DeathSpiritFinal_State m_state;
        private enum DeathSpiritFinal_State
        {
            Normal = 0,
            Angry = 1,
        }

        /// <summary>
        /// Base gap between lightning casts by head_main. Each reset scales it by a random factor
        /// of 0.8 to 1.2, giving 8 to 12 seconds.
        /// </summary>
        private float cast_lightning_interval = 10.0f;
        /// <summary>
        /// Starts at 5, so the first lightning comes after about 5 seconds of head_main being idle
        /// on the master.
        /// </summary>
        private float cast_lightning_timer = 5.0f;

        //---------------------------------------------
        private CameraEffectCtrl cameraEffectCtrl;

        protected override void Start()
        {
            base.Start();

            this.monster = this.GetComponent<Monster>();
            this.monsterAnim = this.GetComponent<MonsterAnim>();
            // Expects a scene object named system that carries DDSystem; GameObject.Find returns
            // null otherwise and the GetComponent call would throw.
            this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            this.m_damageInfo = this.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            this.attack_target_list = new List<Creature>();
            //简化遍历
            this.head_list = new List<AI_Boss_DeathSpiritFinal_Head_Base>();
            this.head_list.Add(this.head_main);
            this.head_list.Add(this.head_A);
            this.head_list.Add(this.head_B);
            this.head_list.Add(this.head_C);
            this.head_list.Add(this.head_D);
            this.head_list.Add(this.head_E);
            this.head_list.Add(this.head_F);
            this.head_list.Add(this.head_G);

            this.m_state = DeathSpiritFinal_State.Normal;
        }

        public void StartAI()
        {
            this.isStartAI = true;
            this.cameraEffectCtrl = Camera.main.GetComponent<CameraEffectCtrl>();
            // Only the master rolls the seed, and the RPC goes to all clients including the
            // master, so every client seeds the heads with the same value.
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("OnEventSetHeadSeed", PhotonTargets.All, new object[] { Random.Range(int.MinValue, int.MaxValue) });
            }
        }

        //生成
        public void Born()
        {
            //让头部生成出来
            foreach (AI_Boss_DeathSpiritFinal_Head_Base head in head_list)
            {
                head.Born();
            }
            // Players become attackable only once the heads are born; BossDie turns this off
            // again.
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (ddSystem.heros[i] != null)
                {
                    ddSystem.heros[i].SetIsCanBeAttacked(true);
                }
            }
        }

        void Update()
        {
            if (!this.photonView.isActived)
            {
                return;
            }
            if (!this.isStartAI)
            {
                return;
            }
            if (this.isBossDied)
            {
                return;
            }

            // Everything up to the master check runs on every client, not only the master.
            this.UpdateAttackTargetList();
            // Each client detects death from its own HP value; setting isBossDied below makes this
            // happen only once per client.
            if (this.monster.propertiesInspector.CurrentHp <= 0)
            {
                this.monster.IsAlive = false;
                this.monster.die();
                this.BossDie();
                this.isBossDied = true;
                this.ddSystem.achievementMgr.GainAchievement(AchievementType.The_Terminator);
            }
            //摄像机抖动还原
            if (this.cameraEffectCtrl != null && !this.cameraEffectCtrl.IsShaking)
            {
                // While no shake is playing, the camera is set to this fixed position every frame.
                Camera.main.transform.position = new Vector3(34.2f, 1.8f, -10);
            }

            // From here on only the master selects attacks; other clients replay them through
            // OnEventHeadAttack.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // No new attacks are started while isHerosDie reports true.
            if (this.ddSystem.isHerosDie())
            {
                return;
            }
            this.UpdateAttackJob();

            // Checked after UpdateAttackJob, so the higher cap of 5 applies from the next frame.
            // For example, with maxHp 1000 the switch happens once CurrentHp drops below 500.
            if (this.m_state == DeathSpiritFinal_State.Normal && this.monster.propertiesInspector.CurrentHp < 0.5f * this.monster.propertiesInspector.maxHp)
            {
                this.m_state = DeathSpiritFinal_State.Angry;
            }
            
        }

        //每帧检查
        private void UpdateAttackJob()
        {
            // Counted once at the start of the call; heads started later in this call do not add
            // to it, so the cap is compared against this snapshot.
            this.atking_number = 0;
            for (int i = 0; i < head_list.Count; i++)
            {
                if (head_list[i].isAtking)
                {
                    atking_number++;
                }
            }
            int max_atk_num = 0;
            if (this.m_state == DeathSpiritFinal_State.Normal)
            {
                max_atk_num = 4;
            }
            else if (this.m_state == DeathSpiritFinal_State.Angry)
            {
                max_atk_num = 5;
            }
            // The lightning countdown only runs while head_main is idle, so time spent on its
            // other attacks does not count.
            if (!head_main.isAtking && cast_lightning_timer > 0)
            {
                cast_lightning_timer -= Time.deltaTime;
            }
            if (this.atking_number < max_atk_num)
            {
                // Lightning is held back while head_main, A or F is attacking. It is sent with
                // index 0, which is head_main in head_list.
                if (cast_lightning_timer <= 0 && !head_main.isAtking && !head_A.isAtking && !head_F.isAtking)
                {
                    cast_lightning_timer = cast_lightning_interval * Random.Range(0.8f, 1.2f);
                    int key = Random.Range(int.MinValue, int.MaxValue);
                    // key*2+1 is always odd and key*2 always even, even when the multiply wraps in
                    // unchecked int arithmetic, so lightning and ordinary head attacks get seeds
                    // of different parity. For example, a roll of 3 gives 7 here, while the same
                    // roll below would give 6.
                    this.head_main.Attack(key * 2 + 1);
                    // The master has already started the attack above, and OnEventHeadAttack
                    // returns on the master, so the attack is not started twice.
                    this.photonView.RPC("OnEventHeadAttack", PhotonTargets.All, new object[] { 0, key * 2 + 1 });
                }
                // Makes head_list.Count random picks; the same index can come up more than once
                // and some heads may not be picked at all.
                for (int i = 0; i < head_list.Count; i++)
                {
                    int index = Random.Range(0, head_list.Count);

                    AI_Boss_DeathSpiritFinal_Head_Base test_head = head_list[index];
                    //正在攻击？
                    if (test_head.isAtking)
                    {
                        continue;
                    }
                    //可以攻击？
                    if (!test_head.isCanAtk)
                    {
                        continue;
                    }
                    //如果类型相同不能攻击 或 隔壁在攻击不能发动攻击
                    switch (test_head.head_type)
                    {
                        // Main is blocked by A, E or F; each other case lists its own blockers.
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.Main:
                            {
                                if (head_A.isAtking)
                                {
                                    continue;
                                }
                                if (head_E.isAtking)
                                {
                                    continue;
                                }
                                if (head_F.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.A:
                            {
                                if (head_main.isAtking)
                                {
                                    continue;
                                }
                                if (head_B.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.B:
                            {
                                if (head_main.isAtking)
                                {
                                    continue;
                                }
                                if (head_A.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.C:
                            {
                                if (head_B.isAtking)
                                {
                                    continue;
                                }
                                if (head_D.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.D:
                            {
                                if (head_A.isAtking)
                                {
                                    continue;
                                }
                                if (head_C.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.E:
                            {
                                if (head_main.isAtking)
                                {
                                    continue;
                                }
                                if (head_F.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.F:
                            {
                                if (head_main.isAtking)
                                {
                                    continue;
                                }
                                if (head_E.isAtking)
                                {
                                    continue;
                                }
                                break;
                            }
                        // G has no blockers and attacks whenever it is idle and isCanAtk is true.
                        case AI_Boss_DeathSpiritFinal_Head_Base.HeadType.G:
                            {
                                break;
                            }
                    }
                    int key2 = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                    test_head.Attack(key2 * 2);
                    // index is the head's position in head_list, which OnEventHeadAttack uses to
                    // find the same head on the other clients.
                    this.photonView.RPC("OnEventHeadAttack", PhotonTargets.All, new object[] { index, key2 * 2});
                }
            }
        }

        //每帧更新玩家
        private float reset_target_list_timer;
        /// <summary>
        /// Returns early while the 1-second timer runs; the first call, with the timer at 0, builds
        /// the list at once. Between rebuilds the list can still hold creatures that have died
        /// since.
        /// </summary>
        private void UpdateAttackTargetList()
        {
            if(reset_target_list_timer > 0)
            {
                reset_target_list_timer -= Time.deltaTime;
                return;
            }
            reset_target_list_timer = 1.0f;
            this.attack_target_list.Clear();
            // Only children of the hero layer that have a Creature component with IsAlive true are
            // kept.
            for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
            {
                Transform child = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                if (child != null)
                {
                    Creature creature = child.GetComponent<Creature>();
                    if (creature != null)
                    {
                        if (creature.IsAlive)
                        {
                            this.attack_target_list.Add(creature);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each head gets seed plus a multiple of 100, from main +0 up to G +700, so all clients
        /// derive the same distinct seed for each head. For example, seed 42 gives head_C 342.
        /// </summary>
        [PunRPC]
        protected void OnEventSetHeadSeed(int seed)
        {
            this.head_main.SetSeed(seed + 0);
            this.head_A.SetSeed(seed + 100);
            this.head_B.SetSeed(seed + 200);
            this.head_C.SetSeed(seed + 300);
            this.head_D.SetSeed(seed + 400);
            this.head_E.SetSeed(seed + 500);
            this.head_F.SetSeed(seed + 600);
            this.head_G.SetSeed(seed + 700);
        }

        /// <summary>
        /// Replays an attack chosen by the master on the other clients; index 0 is head_main and 1
        /// to 7 are A to G.
        /// </summary>
        [PunRPC]
        protected void OnEventHeadAttack(int index, int seed)
        {
            // The master ran Attack itself before sending the RPC, so it returns here.
            if (PhotonNetwork.isMasterClient)
            {
                return;
            }
            this.head_list[index].Attack(seed);
        }

        //被杀死
        public GameObject born_soul_obj;
        /// <summary>
        /// Called from Update on every client once HP reaches 0. Head shutdown, player protection
        /// and revive run on every client, while the soul drop runs only on the master.
        /// </summary>
        public override void BossDie()
        {
            base.BossDie();
            Debug.LogWarning("BossDie");
            foreach (AI_Boss_DeathSpiritFinal_Head_Base head in head_list)
            {
                head.BossDie();
            }
            //让玩家不能被攻击
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                Hero hero = ddSystem.heros[i];
                if (hero != null)
                {
                    hero.SetIsCanBeAttacked(false);
                }
            }
            //让玩家复活
            this.StartCoroutine(RebornALlDiePlayer());

            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            //BOSS死了掉落10个大球魂
            for (int k = 0; k < 10; k++)
            {
                // Each of the 10 big souls starts at born_soul_obj, is shifted by up to 1 unit in
                // x and 0.5 in y, and is dropped with a random speed of -3 to 3 in x and -2 to 2
                // in y.
                Soul soul = this.ddSystem.soulMgr.GetBigSoul();
                soul.transform.position = born_soul_obj.transform.position;
                soul.gameObject.SetActive(true);
                DropEntity dropEntity = soul.GetComponent<DropEntity>();
                float speedX = UnityEngine.Random.Range(-3f, 3f);
                float speedY = UnityEngine.Random.Range(-2f, 2f);
                Vector3 startPos = soul.transform.position;
                startPos.x += UnityEngine.Random.Range(-1f, 1f);
                startPos.y += UnityEngine.Random.Range(-0.5f, 0.5f);
                soul.transform.position = startPos;
                dropEntity.Drop(speedX, speedY, startPos);
            }
        }

        /// <summary>
        /// Revives in two steps. After 2 seconds, dead heroes show the revive effect, plus a revive
        /// UI success when there is more than one hero. After 2 more seconds the effect is hidden
        /// and they are reborn; only the owner calls Reborn(1), while every client calls
        /// RebornWithProps.
        /// </summary>
        private IEnumerator RebornALlDiePlayer()
        {
            yield return new WaitForSeconds(2.0f);
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                Hero hero = ddSystem.heros[i];
                if (hero != null && !hero.IsAlive)
                {
                    // The revive UI is looked up by the hero's transform name and is only used
                    // when more than one hero is present.
                    if (ddSystem.heros.Count > 1)
                    {
                        UIMgr.Instance.reviveUIMgr.GetReviveUI(hero.transform.name).ReviveSucceed();
                    }
                    hero.ShowReviveEffect(true);
                }
            }
            UIMgr.Instance.tipBoxMgr.HideAll();
            yield return new WaitForSeconds(2.0f);
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                Hero hero = ddSystem.heros[i];
                // IsAlive is checked again, so only heroes still dead after the second wait are
                // reborn.
                if (hero != null && !hero.IsAlive)
                {
                    hero.ShowReviveEffect(false);
                    if (hero.IsOwner)
                    {
                        hero.Reborn(1);
                    }
                    hero.RebornWithProps();
                }
            }
        }
    }

}

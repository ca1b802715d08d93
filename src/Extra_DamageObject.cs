/*
 * Spawns extra damage objects (projectiles and similar) from a creature, either locally with
 * Instantiate or, for networked prefabs, through PhotonNetwork.Instantiate on the master client. A
 * random seed is handed to every spawned object; with Photon it is spread by the
 * OnEventChangeExtraSeed RPC and only goes live one second after it arrives, which Update counts
 * down. Callers can set one-shot shot settings before a spawn: fan count, angle and speed,
 * fall-down arrows, fly_angle and fly_height. EachBornExtraDamangeObj uses them for one batch and
 * then clears them. The attack target, position and follow flag live in entity_state, and the
 * owner replicates them to other peers whenever they change. Start must run before any spawn,
 * because it finds the DDSystem and creates or fetches entity_state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
namespace Solvenex
{
    public class Extra_DamageObject : Photon.MonoBehaviour
    {
        /// <summary>
        /// One-shot fly direction in degrees. When it is nonzero, every object in the next batch
        /// flies at this angle instead of fanning out. It is reset to 0 after each batch.
        /// </summary>
        [System.NonSerialized]
        public float fly_angle;
        [System.NonSerialized]
        public float fly_Dist = 5f;
        [System.NonSerialized]
        public float fly_height = 0f;
        [System.NonSerialized]
        public bool isFallenHunter = false;
        /// <summary>
        /// Prefab used by the local spawn paths, both the fan batch and the special burst.
        /// </summary>
        public GameObject extra_damageObject;
        /// <summary>
        /// Prefab for the networked path. When it carries a PhotonView it is spawned by name
        /// through PhotonNetwork.Instantiate, so it must be findable under that name.
        /// </summary>
        private GameObject extra_damageObject_inNet;
        public GameObject Extra_damageObject_inNet { get { return extra_damageObject_inNet; } set { extra_damageObject_inNet = value; } }

        /// <summary>
        /// Looked up in Start from the GameObject named "system". Spawned objects are parented
        /// under its current stage's temp_objs_layer.
        /// </summary>
        private DDSystem ddSystem;
        /// <summary>
        /// Number of objects the special burst spawns. Index 0 goes forward, index 1 goes to one
        /// side, and every later index shares the other side's angle and offsets.
        /// </summary>
        ObscuredInt flyingObj_count = 3;
        /// <summary>
        /// Spread of the special burst. Each side object is turned by half of it, 12.5 degrees with
        /// the default.
        /// </summary>
        ObscuredFloat maxAngle = 25f;
        //===
        ///多重發射 物件數量 與 發射角度
        [System.NonSerialized]
        public int born_extra_number = 1;
        [System.NonSerialized]
        public float born_extra_angle = 0;
        /// <summary>
        /// the speed of the fly obj
        /// </summary>
        [System.NonSerialized]
        public float born_extra_speed;
        /// <summary>
        /// m_random_seed is the seed currently handed to spawned objects. m_random_seed_toSet holds
        /// a seed received by RPC that is not yet live.
        /// </summary>
        private int m_random_seed = 0, m_random_seed_toSet = 0;
        /// <summary>
        /// Seconds left before m_random_seed_toSet replaces m_random_seed. A value of 0 or less
        /// means no seed is pending.
        /// </summary>
        private float reset_random_seed_timer = 0;
        
        /// <summary>
        /// True when this GameObject has a PhotonView. It gates every RPC and every
        /// replicated-state broadcast.
        /// </summary>
        private bool isHasPun = false;
        //===
        /// <summary>
        /// Entity State( for PUN) // when isHasPun use this
        /// </summary>
        public EntityStatePun entity_state;
        #region Extra Obj Attack ID
        /// <summary>
        /// PUN
        /// </summary>
        public int ExtraObj_Attack_id { get { return entity_state.extraObj_attack_id; } set { this.entity_state.extraObj_attack_id = value; if (isHasPun && photonView.isMine) photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_attack_id"), value); } }
        public Vector3 ExtraObj_Attack_pos { get { return entity_state.extraObj_attack_pos; } set { this.entity_state.extraObj_attack_pos = value; if (isHasPun && photonView.isMine) photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_attack_pos"), value); } }
        public bool ExtraObj_isFollow { get { return entity_state.extraObj_isFollow; } set { this.entity_state.extraObj_isFollow = value; if (isHasPun && photonView.isMine) photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_isFollow"), value); } }                                                             
        #endregion

        /// <summary>
        /// Fall-down settings filled by SetFallDownObjAngle. They are consumed by the next fan
        /// batch and then switched off.
        /// </summary>
        private bool isFallDownObj = false;
        private float fallDown_angle = 0;
        private float fallDownEnd_height = 0;
        
        #region on Init
        /// <summary>
        /// Detects Photon and picks entity_state: from the Entity component when one exists,
        /// otherwise a fresh instance. Non-Photon objects always get a fresh instance.
        /// </summary>
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            if (GetComponent<PhotonView>() != null)
            {
                isHasPun = true;
            }
            //===
            if (isHasPun)
            {
                if (photonView.isMine)
                {
                    // The owner sends the first seed to All, itself included, so every peer goes
                    // through the same one-second pending step. Random.Range with ints excludes
                    // the upper bound.
                    photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                }
                var temp = GetComponent<Entity>();
                if (temp != null)
                {
                    this.entity_state = temp.entity_state;
                }
                else
                {
                    this.entity_state = new EntityStatePun();
                }
            }
            else
            {
                this.entity_state = new EntityStatePun();
            }
        }

        /// <summary>
        /// Promotes the pending seed once the countdown crosses zero. The timer is not touched
        /// again until the next RPC.
        /// </summary>
        void Update()
        {
            if (reset_random_seed_timer > 0)
            {
                reset_random_seed_timer -= Time.deltaTime;
                if (reset_random_seed_timer <= 0)
                    m_random_seed = m_random_seed_toSet;
            }
        }
        #endregion
        #region MAJOR
        [PunRPC]
        protected void OnEventChangeExtraSeed(int seed)
        {
            if (reset_random_seed_timer > 0)
                m_random_seed = m_random_seed_toSet;
            m_random_seed_toSet = seed;
            reset_random_seed_timer = 1;
        }

        /// <summary>
        /// Expects "angle_endHeight" parsed with invariant culture, e.g. "45_-2.5" gives angle 45
        /// and end height -2.5. Input without an underscore throws IndexOutOfRangeException. The
        /// setting applies only to the next fan batch.
        /// </summary>
        public void SetFallDownObjAngle(string angle_endHeight)
        {
            isFallDownObj = true;
            string[] extraDatas = angle_endHeight.Split('_');
            float angle = float.Parse(extraDatas[0], System.Globalization.CultureInfo.InvariantCulture);
            float endHeight = float.Parse(extraDatas[1], System.Globalization.CultureInfo.InvariantCulture);
            fallDown_angle = angle;
            fallDownEnd_height = endHeight;
        }

        /// <summary>
        /// Waits two end-of-frame points and then disables every FlyingObj on the object except
        /// Anim_FallDownArrow, so only the fall-down motion keeps driving it. It does nothing if
        /// the object has been destroyed by then.
        /// </summary>
        IEnumerator DelayDestroyOtherFlyObj(GameObject flyObj)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();//跳兩幀
            if (flyObj != null)
            {
                var components = flyObj.GetComponents<FlyingObj>();
                foreach (FlyingObj flyingObj in components)
                {
                    if (flyingObj is Anim_FallDownArrow)
                        continue;
                    flyingObj.enabled = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a DamageSourceInfo only when a Hero component is present, taking the weapon name
        /// and the English skill name when they exist. For non-heroes it passes null.
        /// </summary>
        public void bornExtraDamageObj_inNet(Creature.CreatureType creature_type)
        {
            Hero hero = GetComponent<Hero>();
            DamageSourceInfo damageSource = null;
            if (hero != null)//英雄
            {
                damageSource = new DamageSourceInfo()
                {
                    owner = this.transform,
                    source = DamageSourceType.Skill
                };

                if (hero.Weapon != null)
                {
                    damageSource.weaponName = hero.Weapon.itemName;
                }
                if (hero.Skill != null)
                {
                    damageSource.skillName = hero.Skill.skillName[GameLanguage.English];
                }
            }
            bornExtraDamageObj_inNet(creature_type, damageSource);
        }

        /// <summary>
        /// Same damage-source construction as the networked overload, then the local fan spawn. The
        /// spawned list is discarded.
        /// </summary>
        public void bornExtraDamageObj(Creature.CreatureType creature_type)
        {
            Hero hero = GetComponent<Hero>();
            DamageSourceInfo damageSource = null;
            if (hero != null)//英雄
            {
                damageSource = new DamageSourceInfo()
                {
                    owner = this.transform,
                    source = DamageSourceType.Skill
                };

                if (hero.Weapon != null)
                {
                    damageSource.weaponName = hero.Weapon.itemName;
                }
                if (hero.Skill != null)
                {
                    damageSource.skillName = hero.Skill.skillName[GameLanguage.English];
                }
            }
            bornExtraDamageObj(creature_type, damageSource);
        }

        /// <summary>
        /// Same as bornExtraDamageObj(type) but returns the spawned objects. The result is null
        /// when the prefab is unset.
        /// </summary>
        public List<GameObject> bornExtraDamageObj_returnObj(Creature.CreatureType creature_type)
        {
            Hero hero = GetComponent<Hero>();
            DamageSourceInfo damageSource = null;
            if (hero != null)//英雄
            {
                damageSource = new DamageSourceInfo()
                {
                    owner = this.transform,
                    source = DamageSourceType.Skill
                };

                if (hero.Weapon != null)
                {
                    damageSource.weaponName = hero.Weapon.itemName;
                }
                if (hero.Skill != null)
                {
                    damageSource.skillName = hero.Skill.skillName[GameLanguage.English];
                }
            }
            return this.bornExtraDamageObj(creature_type, damageSource);
        }

        #region IN NET generate extra damage object
        /// <summary>
        /// With a PhotonView prefab, only the master client spawns, and the owner data travels as
        /// instantiation data in the token. On other clients nothing is created, obj stays null,
        /// and no damage source is attached. Without a PhotonView the object is created locally and
        /// receives its owner data by BroadcastMessage.
        /// </summary>
        public void bornExtraDamageObj_inNet(Creature.CreatureType creature_type, DamageSourceInfo damageSourceInfo)
        {
            if (isFallenHunter)
            {
                creature_type = Creature.CreatureType.Enemy;
                //奶媽是英雄對移除障礙物(FlagObj)也有傷害,所以獵人召喚物要改攻擊類型
            }
            //===
            if (extra_damageObject_inNet == null)
            {
                Debug.LogError("extra damageObj :  is  null" + transform.name);
                return;
            }
            ExtraObjInNet obj = null;
            if (extra_damageObject_inNet.GetComponent<PhotonView>() != null)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    var creature_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();

                    ExtraObjInNetToken token = new ExtraObjInNetToken();
                    token.sync_view_id = photonView.viewID;
                    // The object gets the seed that is live now. The fresh seed broadcast below
                    // only takes effect for later spawns.
                    token.sync_seed = m_random_seed;
                    token.OwnerType = creature_type;
                    token.TeamType = creature_damageInfo.attacker_team_type;
                    GameObject extratemp = PhotonNetwork.Instantiate(extra_damageObject_inNet.name, creature_damageInfo.transform.position, Quaternion.identity, 0, token.data);
                    extratemp.name = extratemp.name.Replace("(Clone)", string.Empty);
                    obj = extratemp.GetComponent<ExtraObjInNet>();
                    extratemp.transform.position = creature_damageInfo.transform.position;
                    // Requires an Entity component on this object. getDir's sign picks the facing
                    // applied by changeDir.
                    int dir = GetComponent<Entity>().getDir();
                    changeDir(extratemp.transform, dir);

                    // Both branches broadcast a fresh seed to all peers. Only the owner branch
                    // first draws and discards one random value.
                    if (isHasPun && photonView.isMine)
                    {
                        Random.Range(0, 10);//refresh the random object
                        photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                    }
                    else
                    {
                        photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                    }
                    var hero = GetComponent<HeroBase>();
                    if (hero != null)
                    {
                        hero.CheckIsHadUseSkill();  //against cd bug
                    }
                }

            }
            else
            {
                // Local spawn without a PhotonView. Its damage info is copied from this creature's
                // noumenon/damageObject, which both objects must have.
                GameObject extra_obj = Instantiate(extra_damageObject_inNet) as GameObject;
                extra_obj.name = extra_obj.name.Replace("(Clone)", string.Empty);
                var creature_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                var extra_damageInfo = extra_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                this.SetDamageInfo(creature_damageInfo, extra_damageInfo);
                extra_obj.transform.position = creature_damageInfo.transform.position;
                int dir = GetComponent<Entity>().getDir();
                changeDir(extra_obj.transform, dir);
                extra_obj.BroadcastMessage("MsgSetupOwner", photonView.viewID);
                extra_obj.BroadcastMessage("MsgSetupOwnerType", creature_type);
                extra_obj.BroadcastMessage("MsgSetupOwnerTeamType", creature_damageInfo.attacker_team_type);
                obj = extra_obj.GetComponent<ExtraObjInNet>();
                // As in the networked branch, the current live seed is used before a new one is
                // requested.
                obj.setSeed(m_random_seed);

                if (isHasPun && photonView.isMine)
                {
                    Random.Range(0, 10);//refresh the random object
                    photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                }

            }
            if (obj != null)
            {
                obj.damageSourceInfo = damageSourceInfo;
            }
        }
        #endregion

        private void SetDamageInfo(DamageInfo creature_damageInfo, DamageInfo extra_damageInfo)
        {
            extra_damageInfo.setupExtraDamageObjectInfo(creature_damageInfo);
        }

        #region IN GAME generate extra damage object
        /// <summary>
        /// Offsets every spawned object after the batch. x is mirrored by the sign of the object's
        /// scale.x, which changeDir set. Example: relativePosition (1, 0.5) on a left-facing
        /// creature moves each object 1 left and 0.5 up. z is ignored.
        /// </summary>
        public void bornExtraDamageObj(Creature.CreatureType creature_type, Vector3 relativePosition)
        {
            Hero hero = GetComponent<Hero>();
            DamageSourceInfo damageSource = null;
            if (hero != null)//英雄
            {
                damageSource = new DamageSourceInfo()
                {
                    owner = this.transform,
                    source = DamageSourceType.Skill
                };

                if (hero.Weapon != null)
                {
                    damageSource.weaponName = hero.Weapon.itemName;
                }
                if (hero.Skill != null)
                {
                    damageSource.skillName = hero.Skill.skillName[GameLanguage.English];
                }
            }
            var temp_extraObjs = bornExtraDamageObj(creature_type, damageSource);
            if (temp_extraObjs != null && temp_extraObjs.Count > 0)
            {
                temp_extraObjs.ForEach((extraObj) =>
                {
                    extraObj.transform.position += new Vector3(Mathf.Sign(extraObj.transform.localScale.x) * relativePosition.x, relativePosition.y, 0);
                });
            }
        }

        /// <summary>
        /// This is in game we need it
        /// </summary>
        /// <param name="creature_type"></param>
        public List<GameObject> bornExtraDamageObj(Creature.CreatureType creature_type, DamageSourceInfo damageSourceInfo)
        {
            if (isFallenHunter)
            {
                creature_type = Creature.CreatureType.Enemy;
            }
            if (extra_damageObject == null)
            {
                Debug.LogError(name + " extra damageObj :  is  null");
                return null;
            }
            if (isHasPun)
            {
                if (photonView.isMine)
                {
                    Random.Range(0, 10);//refresh the random object
                    photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                }
            }
            else
            {
                m_random_seed = Random.Range(-2147483647, 2147483646);
            }
            var result_extraObjs = EachBornExtraDamangeObj(creature_type, m_random_seed, born_extra_number, born_extra_angle, born_extra_speed);
            HeroBase heroBase = GetComponent<HeroBase>();
            if (result_extraObjs != null && heroBase != null)
            {
                foreach (var extraobj in result_extraObjs)
                {
                    FlyingObj flyingObj = extraobj.GetComponent<FlyingObj>();
                    if (flyingObj == null)
                    {
                        DamageSourceCom damageSourceCom = extraobj.AddComponent<DamageSourceCom>();
                        damageSourceCom.damageSourceInfo = damageSourceInfo;
                    }
                    else
                    {
                        flyingObj.damageSourceInfo = damageSourceInfo;

                    }

                }
            }
            return result_extraObjs;
        }

        /// <summary>
        /// Format "count_angle[_speed]", e.g. "3_30_8" gives 3 objects, a 30-degree spread and
        /// speed 8. The count uses int.Parse without invariant culture. Values below the minimums
        /// are clamped to 1 object and 0 degrees.
        /// </summary>
        public void SetExtraDamageObjNum(string number_angle)
        {
            string[] extraDatas = number_angle.Split('_');
            int born_number = int.Parse(extraDatas[0]);
            float born_angle = float.Parse(extraDatas[1], System.Globalization.CultureInfo.InvariantCulture);
            //===
            born_extra_number = born_number;
            born_extra_angle = born_angle;
            if (born_extra_number < 1) born_extra_number = 1;
            if (born_extra_angle < 0) born_extra_angle = 0;
            if (extraDatas.Length > 2)//可設置飛行物件的速度
            {
                float born_speed = float.Parse(extraDatas[2], System.Globalization.CultureInfo.InvariantCulture);
                born_extra_speed = born_speed;
            }
        }

        /// <summary>
        /// Spawns param_Extra_num copies. Each one is positioned at this creature's damage point,
        /// parented to the stage temp layer, flipped to the creature's facing, given the creature's
        /// damage info, and then aimed. All one-shot settings are cleared after the loop, even when
        /// the count is 0.
        /// </summary>
        private List<GameObject> EachBornExtraDamangeObj(Creature.CreatureType creature_type, int seed, int param_Extra_num, float param_Extra_angle, float param_Extra_speed)
        {
            List<GameObject> result = new List<GameObject>();
            if (extra_damageObject == null)
            {
                Debug.LogError("extra damageObj :  is  null");
                return result;
            }
            for (int i = 0; i < param_Extra_num; i++)
            {
                GameObject extra_obj = Instantiate(extra_damageObject) as GameObject;
                result.Add(extra_obj);

                extra_obj.name = extra_obj.name.Replace("(Clone)", string.Empty);
                // Both this creature and the prefab need a noumenon/damageObject child with a
                // DamageInfo, or Find returns null and the next access throws.
                var creature_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                var extra_damageInfo = extra_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                extra_obj.transform.position = creature_damageInfo.transform.position;
                extra_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                if (GetComponent<Entity>())
                {
                    int dir = GetComponent<Entity>().getDir();
                    changeDir(extra_obj.transform, dir);
                }
                extra_damageInfo.atk_dir = creature_damageInfo.atk_dir;
                extra_obj.BroadcastMessage("MsgSetupOwnerTeamType", creature_damageInfo.attacker_team_type);
                //至此 判定 主角已轉向完成
                extra_damageInfo.setupExtraDamageObjectInfo(creature_damageInfo);
                //伤害调整
                var creature = GetComponent<Creature>();
                // Scales hard_value and rounds half up. Example: 10 * 1.25 = 12.5, and 12.5 + 0.5
                // floors to 13.
                if (creature != null)
                    extra_damageInfo.hard_value = Mathf.FloorToInt((extra_damageInfo.hard_value * creature.attack_hardValue_factor) + 0.5f);
                //
                var flyingObj = extra_obj.GetComponent<FlyingObj>();
                // In fall-down mode the other FlyingObj components are disabled two frames later.
                // An Anim_FallDownArrow is added if missing and becomes the component configured
                // below.
                if (isFallDownObj)
                {
                    this.StartCoroutine(DelayDestroyOtherFlyObj(extra_obj));
                    var fallDownArrow = extra_obj.GetComponent<Anim_FallDownArrow>();
                    if (fallDownArrow == null)
                    {
                        fallDownArrow = extra_obj.AddComponent<Anim_FallDownArrow>();
                    }
                    fallDownArrow.fallDownAngle = fallDown_angle;
                    fallDownArrow.fallDownEnd_height = fallDownEnd_height;
                    flyingObj = fallDownArrow;
                }

                // Objects spawned on the master client are flagged as server objects.
                if (PhotonNetwork.isMasterClient) { flyingObj.isServerObj = true; }
                if (flyingObj != null)
                {
                    flyingObj.seed = seed;
                }

                // Cleared right after use, so later iterations of the same loop skip this block.
                if (fly_height != 0)
                {
                    flyingObj.fly_height = fly_height;
                    fly_height = 0;
                }
                if (param_Extra_speed != 0)
                {
                    flyingObj.speed = param_Extra_speed;
                }
                // A nonzero fly_angle or a single object sends every object in one direction at
                // the full fly_Dist. Otherwise the spread uses the born_extra_angle field.
                if (fly_angle != 0 || param_Extra_num == 1)
                {
                    flyingObj.SetFlyDir(fly_angle);
                    flyingObj.fly_Dist = fly_Dist;
                }
                  
                else
                {
                    bool is_oddNum = false;
                    if (param_Extra_num % 2 == 1)
                        is_oddNum = true;
                    if (is_oddNum)
                    {
                        // Odd count: the step is angle/(n-1) and the index is centred with integer
                        // n/2. Example n=3, 30 degrees: the step is 15, giving -15, 0 and 15, so
                        // the outer pair spans the full angle.
                        float balanceAngle = born_extra_angle / (param_Extra_num - 1);
                        float temp_angle = (i - param_Extra_num / 2) * balanceAngle;
                        flyingObj.SetFlyDir(temp_angle);
                        // Shortens angled shots by cos(angle), so each shot's forward reach
                        // matches fly_Dist. At 15 degrees the distance is about 0.966 * fly_Dist.
                        flyingObj.fly_Dist = fly_Dist * Mathf.Cos(Mathf.Abs(temp_angle) * Mathf.Deg2Rad);
                    }
                    else
                    {
                        // Even count: the step is angle/n around a half-index centre. Example n=2,
                        // 30 degrees: the step is 15, giving -7.5 and 7.5, so the outer pair spans
                        // angle*(n-1)/n.
                        float balanceAngle = born_extra_angle / param_Extra_num;
                        float temp_angle = (i - (param_Extra_num - 1) / 2f) * balanceAngle;
                        flyingObj.SetFlyDir(temp_angle);
                        flyingObj.fly_Dist = fly_Dist * Mathf.Cos(Mathf.Abs(temp_angle) * Mathf.Deg2Rad);
                    }
                }

                if (flyingObj is Anim_FallDownArrow)
                {
                    var fallDown = (flyingObj as Anim_FallDownArrow);
                    // The arrow is moved to the damage point's x at this creature's own y, and its
                    // fly_height is set to the damage point's y.
                    fallDown.transform.position = new Vector3(creature_damageInfo.transform.position.x, this.transform.position.y, 0);
                    fallDown.fly_height = creature_damageInfo.transform.position.y;
                }
                // Only non-default replicated values are forwarded, and receivers are optional.
                // The owner view id is always sent on Photon objects.
                if (isHasPun)
                {
                    if (ExtraObj_Attack_id > 0)
                        extra_obj.BroadcastMessage("MsgSetupAttackTarget", ExtraObj_Attack_id, SendMessageOptions.DontRequireReceiver);

                    if (ExtraObj_Attack_pos != Vector3.zero)
                        extra_obj.BroadcastMessage("MsgSetupAttackPos", ExtraObj_Attack_pos, SendMessageOptions.DontRequireReceiver);

                    if (ExtraObj_isFollow)
                        extra_obj.BroadcastMessage("MsgIsFollowing", ExtraObj_isFollow, SendMessageOptions.DontRequireReceiver);

                    extra_obj.BroadcastMessage("MsgSetupOwner", photonView.viewID, SendMessageOptions.DontRequireReceiver);
                }
                if (extra_damageInfo.gameObject.tag.Equals("damage_collider"))//自己的tag不在detection下存在
                {
                }
                else
                {
                    // Creature types other than Hero and Enemy leave the tag unchanged.
                    if (creature_type == Creature.CreatureType.Hero)//is player
                    {
                        extra_damageInfo.gameObject.tag = "mDamage_collider";

                    }
                    else if (creature_type == Creature.CreatureType.Enemy)
                    {
                        extra_damageInfo.gameObject.tag = "eDamage_collider";
                    }
                }
                // Sent last, after position, facing, damage info, seed and tag are all set on the
                // object.
                extra_obj.BroadcastMessage("ExtraObjGenerator", transform, SendMessageOptions.DontRequireReceiver);
            }
            //
            this.fly_angle = 0;
            this.born_extra_number = 1;
            this.born_extra_angle = 0;
            this.born_extra_speed = 0;
            isFallDownObj = false;

            return result;
        }

        /// <summary>
        /// Draws or requests a seed the same way as bornExtraDamageObj, then starts the staggered
        /// special burst. No damage source is attached here.
        /// </summary>
        public void bornSpecialExtraDamageObj(Creature.CreatureType creature_type)
        {
            if (isFallenHunter)
            {
                creature_type = Creature.CreatureType.Enemy;
            }
            if (isHasPun)
            {
                if (photonView.isMine)
                {
                    Random.Range(0, 10);//refresh the random object
                    photonView.RPC("OnEventChangeExtraSeed", PhotonTargets.All, Random.Range(-2147483647, 2147483646));
                }
            }
            else
            {
                m_random_seed = Random.Range(-2147483647, 2147483646);
            }
            EachBornSpecialExtraDamangeObj(creature_type, m_random_seed);
            
        }

        private void EachBornSpecialExtraDamangeObj(Creature.CreatureType creature_type, int seed)
        {
            StartCoroutine(BornObj(creature_type, seed));
        }

        IEnumerator BornObj(Creature.CreatureType creature_type, int seed)
        {
            // The prefab is captured once, so changing extra_damageObject mid-burst does not
            // affect the objects still to come.
            var origin_obj = extra_damageObject;
            for (int i = 0; i < flyingObj_count; i++)
            {
                if (origin_obj == null)
                {
                    Debug.LogError("extra damageObj :  is  null");
                }
                else
                {
                    GameObject extra_obj = Instantiate(origin_obj) as GameObject;
                    // Replaces "(Clone)" with the index, so the copies get names ending in 0, 1,
                    // 2.
                    extra_obj.name = extra_obj.name.Replace("(Clone)", (i + string.Empty));
                    var creature_damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    var extra_damageInfo = extra_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
                    extra_obj.BroadcastMessage("MsgSetupOwnerTeamType", creature_damageInfo.attacker_team_type);
                    //===
                    Vector3 born_pos = creature_damageInfo.transform.position;
                    extra_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                    int dir = GetComponent<Entity>().getDir();
                    changeDir(extra_obj.transform, dir);//使子彈的生成角度正確
                    extra_damageInfo.setupExtraDamageObjectInfo(creature_damageInfo);//copy root to child
                    //伤害调整
                    var creature = GetComponent<Creature>();
                    if (creature != null)
                        extra_damageInfo.hard_value = Mathf.FloorToInt((extra_damageInfo.hard_value * creature.attack_hardValue_factor) + 0.5f);

                    // Appends the index to action_name, so each burst member gets a distinct
                    // action name.
                    extra_damageInfo.action_name += i;
                    FlyingObj flyingObj = extra_obj.GetComponent<FlyingObj>();
                    flyingObj.fly_Dist = fly_Dist;
                    float angle = 0;
                    // Example with dir=1, fly_Dist 5 and maxAngle 25: i=0 flies at 0 degrees over
                    // 5. i=1 flies at -12.5 degrees, starts 0.2 ahead and covers 4.6. i=2 flies at
                    // 12.5 degrees, starts 0.4 ahead and covers 4.1.
                    if (i == 0)
                    {
                        angle = 0;//往前的物件
                    }
                    else if (i == 1)
                    {
                        angle = -dir * maxAngle / 2;
                        born_pos.x += dir * 0.2f;
                        flyingObj.fly_Dist -= 0.4f;
                    }
                    else
                    {
                        angle = dir * maxAngle / 2;
                        born_pos.x += dir * 0.4f;
                        flyingObj.fly_Dist -= 0.9f;
                    }
                    extra_obj.transform.position = born_pos;
                    if (flyingObj != null)
                    {
                        flyingObj.seed = seed;
                    }
                    flyingObj.SetFlyDir(angle);
                    if (isHasPun)
                    {
                        if (ExtraObj_Attack_id > 0)
                            extra_obj.BroadcastMessage("MsgSetupAttackTarget", ExtraObj_Attack_id);
                        if (ExtraObj_isFollow)
                            extra_obj.BroadcastMessage("MsgIsFollowing", ExtraObj_isFollow);
                        extra_obj.BroadcastMessage("MsgSetupOwner", photonView.viewID);
                    }
                    // Unlike the fan path, the tag is only changed here when the damage collider
                    // is still Untagged.
                    if (extra_damageInfo.gameObject.tag.Equals("Untagged"))
                    {
                        if (creature_type == Creature.CreatureType.Hero)
                        {
                            extra_damageInfo.gameObject.tag = "mDamage_collider";
                        }
                        else if (creature_type == Creature.CreatureType.Enemy)
                        {
                            extra_damageInfo.gameObject.tag = "eDamage_collider";
                        }
                    }

                    extra_obj.BroadcastMessage("ExtraObjGenerator", transform, SendMessageOptions.DontRequireReceiver);
                    // Spaces the burst members 0.03 seconds apart. When the prefab is null there
                    // is no wait, so the loop just logs each time.
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }
        #endregion
        #region in net generate extra damage object : set target 
        /// <summary>
        /// Runs only on the owner. It stores the target's view id when the target's PhotonView is
        /// active and the id differs. A null target resets the id to -1 only if one was set, so
        /// each real change sends exactly one RPC.
        /// </summary>
        public void MsgSetupAttackTarget(Transform attack_target)
        {
            if (photonView.isMine)//we set view id to extra
            {
                if (attack_target != null)
                {
                    var target = attack_target.GetComponent<PhotonView>();
                    if (target != null && target.isActived && this.ExtraObj_Attack_id != target.viewID)
                    {
                        ExtraObj_Attack_id = target.viewID;
                    }
                }
                else
                {
                    if (ExtraObj_Attack_id > 0)
                        ExtraObj_Attack_id = -1;
                }
            }
        }

        /// <summary>
        /// Owner only. The RPC is sent only when the position actually changes.
        /// </summary>
        public void MsgSetupAttackPos(Vector3 attack_pos)
        {
            if (photonView.isMine)
            {
                if (this.ExtraObj_Attack_pos != attack_pos)
                {
                    ExtraObj_Attack_pos = attack_pos;

                }
            }
        }

        /// <summary>
        /// Owner only. The RPC is sent only when the flag actually changes.
        /// </summary>
        public void MsgSetupIsFollowing(bool isFollowing)
        {
            if (photonView.isMine)
            {
                if (this.ExtraObj_isFollow != isFollowing)
                {
                    ExtraObj_isFollow = isFollowing; 
                }
            }
        }
        #endregion

       
        #region 轉向
        /// <summary>
        /// Normalizes dir to ±1, with 0 counting as facing right, and multiplies scale.x by it.
        /// Example: dir -3 with scale (2,1,1) gives (-2,1,1). A prefab whose scale.x is already
        /// negative is flipped relative to that.
        /// </summary>
        private void changeDir(Transform e_obj, int dir)
        {
            if (dir >= 0)
            {
                dir = 1;
            }
            else
            {
                dir = -1;
            }
            Vector3 temp_scale = e_obj.localScale;
            temp_scale.x *= dir;
            e_obj.localScale = temp_scale;
        }
        #endregion      
    }
}

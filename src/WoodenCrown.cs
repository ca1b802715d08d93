/*
 * A treasure prop that keeps a summoned slime alongside its owner. On pickup, the master client
 * spawns the slime on the network at the owner's position with 1.5× hp and a half-second fade-in.
 * Every client that runs PickUp subscribes the crown to EffectiveStageChangeSub. On each
 * EffectiveStageChange notification, the master spawns a new slime beside the stage's entry way if
 * none exists. Otherwise it refills a living slime's HP and extends its lifetime by 30 seconds.
 * OnDestroy unsubscribes the crown.
 */
using UnityEngine;

namespace Solvenex
{
    public class WoodenCrown : PropTreasure,Observer
    {
        public GameObject slime_prefab;
        GameObject slime_obj;

        protected override void Start()
        {
            base.Start();
        }

        protected override void PickUp()
        {
            base.PickUp();
            if (PhotonNetwork.isMasterClient)
            {
                //（主机）第一次在玩家位置孵化一个史莱姆
                EntityToken et=new EntityToken();
                // The EntityToken carries the owner's network id into the spawn's instantiation
                // data.
                et.sync_view_id = props.owner.NetId;
                slime_obj = PhotonNetwork.Instantiate(slime_prefab.name,props.owner.transform.position, Quaternion.identity, 0,et.data);
                slime_obj.transform.position = props.owner.transform.position;
                // Parented to the owner's parent, so the slime shares the owner's layer.
                slime_obj.transform.parent = props.owner.transform.parent;
                slime_obj.AddComponent<FadeInObj>();
                slime_obj.GetComponent<FadeInObj>().fade_time = 0.5f;

                //增加史莱姆的生命值上限
                MonsterData md = slime_obj.GetComponent<MonsterData>();
                // The hp is multiplied by 1.5 and truncated, so 33 becomes 49.
                md.hp = (int)(md.hp * 1.5f);
            }
            //订阅特效触发
            EffectiveStageChangeSub.GetInstance().addObserver(this);
        }
        
        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void onNotify(ObEvent obEvent)
        {
            // Unity's overloaded == treats destroyed objects as null, so a notification that
            // reaches a destroyed crown stops here.
            if(this==null || this.gameObject==null||this.transform == null)
            {
                return;
            }
            // Only the master client reacts, and only while the prop has an owner.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (null == props.owner)
            {
                return;
            }
            if (obEvent.type== ObEventType.EffectiveStageChange   )
            {

                //调用触发
                if (props.owner.IsOwner)
                {
                    // This fires only when the prop's owner is owned by this master client.
                    PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                }

                // A destroyed slime also compares equal to null, so it is replaced here.
                if (null == slime_obj)
                {
                    //从复活点刷新一个史莱姆
                    Vector3 born_pos = ddSystem.stageCtrl.cur_stage.entry_way.transform.position;
                    // The spawn point is offset from the entry way by the entry direction: NONE or
                    // LEFT shifts 2.5 right, RIGHT 2.5 left, UP 1.5 down, and DOWN 1.5 up.
                    if (ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.NONE || ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.LEFT)
                    {
                        born_pos.x += 2.5f;
                    }
                    else if (ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.RIGHT)
                    {
                        born_pos.x -= 2.5f;
                    }
                    else if (ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.UP)
                    {
                        born_pos.y -= 1.5f;
                    }
                    else if (ddSystem.stageCtrl.cur_stage.entry_way.inputToMove == DIR.DOWN)
                    {
                        born_pos.y += 1.5f;
                    }


                    EntityToken et = new EntityToken();
                    et.sync_view_id = props.owner.NetId;
                    slime_obj = PhotonNetwork.Instantiate(slime_prefab.name, born_pos, Quaternion.identity, 0, et.data);
                    slime_obj.transform.parent = props.owner.transform.parent;
                    slime_obj.transform.position = born_pos;
                    slime_obj.AddComponent<FadeInObj>();
                    slime_obj.GetComponent<FadeInObj>().fade_time = 0.5f;

                    //增加史莱姆的生命值上限
                    MonsterData md = slime_obj.GetComponent<MonsterData>();
                    md.hp = (int)(md.hp * 1.5f);

                }
                else
                {
                    Monster monster = slime_obj.GetComponent<Monster>();
                    // A slime that exists but is no longer alive is left as it is on this stage
                    // change.
                    if (monster.IsAlive)
                    {
                        //史莱姆回血
                        monster.propertiesInspector.CurrentHp = monster.propertiesInspector.maxHp;

                        //延长史莱姆的存在时间
                        slime_obj.GetComponent<AI_CharacterSummon_Monster>().exist_duration += 30.0f;
                    }
                }
            }
        }
    }
}

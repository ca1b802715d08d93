/*
 * Rolls item drops for one monster when it dies. Start registers it with the EnemyKilledSub
 * singleton, and a MONSTER_DEAD event whose name and position match this object triggers DropItem.
 * On the master client, DropItem rolls treasure props, equipment and one active prop independently
 * at the monster's local position. OnDestroy unregisters it.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class MonsterDeadDropItem : MonoBehaviour,Observer
    {
        //灵魂会发光的道具
        public List<Props> pass_treature_props_list;

        DDSystem ddSystem;

        public List<Equipment> equip_list;

        public Props.ActiveCategory active_props_type;

        public float drop_activeProps_prob;

        public int drop_props_prob_without = 5;

        public int drop_props_prob_had = 20;

        public int drop_equip_prop = 5;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            EnemyKilledSub.getSingleton().addObserver(this);
        }
        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;
            switch (type)
            {
                case ObEventType.MONSTER_DEAD:
                    MonsterValue monsterValue = (MonsterValue)obEvent.obj;
                    // Matches by name and position; Unity's Vector3 equality allows a tiny
                    // tolerance.
                    if(this.transform.name == monsterValue.name && this.transform.position == monsterValue.position)
                    {
                       DropItem(); 
                    }
                    break;
            }
        }

        [DoNotRename]
        public void DropItem() {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (pass_treature_props_list != null)
            {
                for (int i = 0; i < pass_treature_props_list.Count; i++)
                {                
                    int randomProb = UnityEngine.Random.Range(0,100);
                    // The treasure chance depends on the bags: 5 percent if nobody holds the prop,
                    // 20 if someone holds it below level 3, and 0 at level 3 or above.
                    int drop_prob = drop_props_prob_without;
                    Item has_item = ddSystem.bagMgr.IsHadItemInAllBag(pass_treature_props_list[i].name);
                    if (has_item != null)
                    {                   
                        Props haveProps = has_item as Props;
                        if (haveProps.level < 3)
                        {
                            drop_prob = drop_props_prob_had;
                        }
                        else
                        {
                            drop_prob = 0;
                        }
                    }
                    if (randomProb < drop_prob) {
                        ddSystem.itemDropSys.props_dropSys.GetTreaturePropsByType(this.transform.localPosition, pass_treature_props_list[i].treasure_category);
                    }
                }
            }

            if (equip_list != null)
            {
                for (int i = 0; i < equip_list.Count; i++)
                {
                    // Each listed equipment gets its own 5 percent roll, so several can drop
                    // together.
                    int randomProb = UnityEngine.Random.Range(0, 100);
                    //掉落道具
                    if (randomProb < drop_equip_prop)
                    {
                        ddSystem.itemDropSys.equip_dropSys.GetEquipByName(equip_list[i].itemName, this.transform.localPosition);
                    }
                }
            }

            // An integer roll compared with a float percentage.
            if (UnityEngine.Random.Range(0,100) < drop_activeProps_prob)
            {
                ddSystem.itemDropSys.props_dropSys.GetActivePropsByType(this.transform.localPosition, active_props_type);
            }
        }

        public void ClearSelfFromSub()
        {
            EnemyKilledSub.getSingleton().removeObserver(this);
        }
        private void OnDestroy()
        {
            // Unregisters so the singleton stops notifying a destroyed object.
            ClearSelfFromSub();
        }

    }
}

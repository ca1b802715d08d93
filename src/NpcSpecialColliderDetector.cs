/*
 * Sits on a trigger collider of a special NPC and lets heroes take that NPC as their focus. A hero
 * whose hero_shadow collider enters or stays in the trigger is linked to the NPC and kept in
 * focus_list, unless it already focuses a ground item, a scene item or another NPC, or is talking.
 * On exit the link is undone, and the NPC returns to normal once the list is empty. Update mirrors
 * the trigger to follow the NPC's facing, and OnDisable releases every linked hero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
	/// 特殊NPC的探测器
	/// </summary>
	public class NpcSpecialColliderDetector : MonoBehaviour
    {        
        private SpecialNpcFunction npc_func;
        private Npc npc;
        /// <summary>
        /// Heroes currently focused on this NPC; when its count reaches zero, recoverNormal runs.
        /// </summary>
        private List<Hero> focus_list;
        private Vector3 oneV = Vector3.one;
        private Vector3 back = new Vector3(-1f, 1f, 1f);

        void Awake()
        {
            // Both components are found through the collider's attached rigidbody, so they may sit
            // anywhere under that body's GameObject.
            npc_func = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<SpecialNpcFunction>();
            npc = GetComponent<Collider2D>().attachedRigidbody.gameObject.GetComponentInChildren<Npc>();
            focus_list = new List<Hero>();
        }

        /// <summary>
		/// 转场景情况焦点列表
		/// </summary>
        public void ChangeSceneClear()
        {
            focus_list.Clear();
        }

        void Update()
        {
            // The trigger keeps normal scale when getDir() is negative and is mirrored on x
            // otherwise, so it flips whenever the NPC turns.
            if(npc.entity.getDir()<0)
            {
                transform.localScale = oneV;
            }
            else
            {
                transform.localScale = back;
            }            
        }

        //主角进入探测范围
        void OnTriggerEnter2D(Collider2D other)
        {
            if(!npc_func.IsCanDetect())
            {
                return;
            }
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                if(hero.FocusItemOnGround != null)//检测Npc只需要在检测是否拾取物品中将FocusNpc置为该Npc
                {
                    return;
                }
                if (hero.FocusSceneItem != null)
                {
                    return;
                }
                // Only a hero with no focused NPC that is not talking is claimed. Its FocusNpc
                // then keeps other NPCs from claiming it.
                if(hero.FocusNpc==null&&!hero.m_isTalking)
                {
                    npc_func.detectPlayer();
                    hero.FocusNpc = npc;
                    focus_list.Add(hero);
                    if(!npc_func.m_isMeet)
                    {
                        npc_func.FirstMeetting();

                        hero.FocusNpc = npc;
                    }
                }                
            }
        }

        /// <summary>
        /// 发现了玩家
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (!npc_func.IsCanDetect())
            {
                return;
            }
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                if (hero.FocusItemOnGround != null)//检测Npc只需要在检测是否拾取物品中将FocusNpc置为该Npc
                {
                    return;
                }
                if (hero.FocusSceneItem != null)
                {
                    return;
                }
                // For the hero the NPC already serves, only facing is corrected. With the hero at
                // x 2 and the NPC at x 5, n is -3; with getDir() at 1 the product is negative, so
                // the NPC turns toward the hero.
                if (npc_func.focus_hero == hero)
                {
                    float n = hero.transform.position.x - npc.transform.position.x;
                    if (n * npc.entity.getDir() < 0)
                    {
                        npc.entity.moveHandler.needTurn = true;
                    }
                }
                else if (hero.FocusNpc == null&&!hero.m_isTalking)
                {
                    // A hero that is still inside can be claimed later, once it becomes free,
                    // which OnTriggerEnter2D alone would not catch.
                    npc_func.detectPlayer();
                    hero.FocusNpc = npc;
                    focus_list.Add(hero);
                    if(!npc_func.m_isMeet)
                    {
                        npc_func.FirstMeetting();

                        hero.FocusNpc = npc;
                    }
                }
            }
        }

        /// <summary>
        /// 主角离开探测范围
        /// </summary>
        void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow"))
            {
                Hero hero = other.attachedRigidbody.GetComponent<Hero>();
                // Only a hero linked to this NPC is removed and released, and the last one to
                // leave triggers recoverNormal.
                if(hero.FocusNpc== npc)
                {
                    focus_list.Remove(hero);
                    if(focus_list.Count==0)
                    {
                        npc_func.recoverNormal();
                    }
                    hero.EndTalk2NPC();
                    hero.FocusNpc = null;
                }

                // Checked separately, so a talk with focus_hero ends even if its FocusNpc no
                // longer points here.
                if(npc_func.focus_hero==hero)
                {
                    npc_func.EndTalking();
                }                
            }
        }

        private void OnDisable()
        {
            // Disabling the detector breaks off any talk in progress and clears focus on the
            // talking hero and on every listed hero.
            if(npc_func!=null && npc_func.focus_hero!=null)
            {
                npc_func.focus_hero.InterruptTalking();
                if(npc_func.focus_hero.FocusNpc!=null)
                {
                    npc_func.focus_hero.FocusNpc = null;
                }
            }            

            foreach(Hero hero in focus_list)
            {
                if(hero != null)
                {
                    hero.FocusNpc = null;
                    hero.InterruptTalking();
                }
            }
        }
    }
}

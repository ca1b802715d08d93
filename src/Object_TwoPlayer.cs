/*
 * At Start, removes its own object when DDSystem.heros holds fewer than two entries. This happens
 * in Normal mode on every stage, and in Nightmare mode only on the level_hidden stage; any other
 * mode keeps the object.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Object_TwoPlayer : MonoBehaviour
    {
        private DDSystem ddSystem;
        // Use this for initialization
        void Start()
        {
            // Requires a GameObject named system that carries a DDSystem, otherwise this line
            // throws.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Normal)//普通下只能生成2个人物
            {
                if (ddSystem.heros.Count < 2)
                {
                    // An Entity is removed through its own DestorySelf, and an object without one
                    // is destroyed directly. Example: with one hero in Normal mode, the object is
                    // removed.
                    Entity ent = GetComponent<Entity>();
                    if (ent != null)
                    {
                        ent.DestorySelf();
                    }
                    else
                    {
                        MonoBehaviour.Destroy(this.gameObject);
                    }
                }
            }
            else if(GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)//噩梦只有在隐藏关卡下才生成2个人物
            {

                if (ddSystem.stageCtrl.level == StageLevel.level_hidden)
                {
                    if (ddSystem.heros.Count < 2)
                    {
                        Entity ent = GetComponent<Entity>();
                        if (ent != null)
                        {
                            ent.DestorySelf();
                        }
                        else
                        {
                            MonoBehaviour.Destroy(this.gameObject);
                        }
                    }
                }
            }

        }
    }
}

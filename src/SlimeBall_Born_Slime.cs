/*
 * When a slime ball's EvtBornSlime runs with isBornSlime set, only the copy marked as the server
 * object spawns a networked slime at the ball. The slime faces the ball's direction, starts
 * alerted against a random hero, drops nothing and fades in over 0.3 s.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class SlimeBall_Born_Slime : MonoBehaviour
    {
        public GameObject slime_prefab;
        public bool isBornSlime;

        private DDSystem ddSystem;
        private FlyingObj flyObj;

        // Use this for initialization
        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            flyObj = GetComponent<FlyingObj>();
        }

        [DoNotRenameAttribute]
        private void EvtBornSlime()
        {
            if (!isBornSlime)
            {
                return;
            }

            // The server-object check keeps clients other than the server copy from each spawning
            // their own networked slime.
            if (!flyObj.isServerObj)
            {
                return;
            }
            GameObject prefab = PhotonNetwork.Instantiate(slime_prefab.name, this.transform.position, Quaternion.identity, 0);
            prefab.transform.position = this.transform.position;
            prefab.transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
            prefab.GetComponent<Entity>().changeDir(GetComponent<Entity>().getDir());
            MonsterAI monsterAI = prefab.GetComponent<MonsterAI>();
            monsterAI.IsDiscover = true;
            // A hero list with at least one entry is required, since the index is taken from its
            // count.
            int index = Random.Range(0, ddSystem.heros.Count);
            monsterAI.setAttackTarget(ddSystem.heros[index].transform);

            Monster monster = prefab.GetComponent<Monster>();
            monster.m_isDropThings = false;
            monster.m_dropSoulNum = 0;

            prefab.AddComponent<FadeInObj>();
            prefab.GetComponent<FadeInObj>().fade_time = 0.3f;
        }
    }
}

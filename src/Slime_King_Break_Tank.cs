/*
 * Plays the scripted scene in which a tank breaks open and the slime king appears. A coroutine
 * waits until every client has loaded the scene, activates the goblin king, then after
 * slimeKing_born_delay_timer moves the slime king to the goblin's position and plays its "born"
 * animation. The tank's particle systems are played, fragment prefabs are thrown out around the
 * tank, and the tank is hidden. The goblins play their knock-down and death animations before the
 * goblin boss object is destroyed. StopAnim cuts the scene short, making sure the slime king is
 * born and removing the goblin boss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class Slime_King_Break_Tank : MonoBehaviour
    {

        public float slimeKing_born_delay_timer = 0.0f;

        public GameObject goblinBoss_object;

        public GameObject tank_obj;

        public Animator goblin_king_anim;

        public List<GameObject> m_breakFragmentList;

        public Animator goblin_drudgery_1_anim;

        public Animator goblin_drudgery_2_anim;

        public Animator goblin_drudgery_3_anim;

        public Animator slime_king_anim;

        const float col_speed = 2f;

        const float row_speed = 6f;

        DDSystem ddSystem;

        ParticleSystem[] particle_system_arr;

        void Start()
        {

            // Needs a GameObject named "system" in the scene carrying DDSystem.
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // Also finds particle systems on this object itself, not only on its children.
            particle_system_arr = GetComponentsInChildren<ParticleSystem>();

            slime_king_anim.Play("unactivated");

            breakTank();
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void breakTank()
        {
            // Started by name so that StopCoroutine with the same string in StopAnim can stop it.
            StartCoroutine("BreakTankProcess");
        }

        public void StopAnim()
        {
            StopCoroutine("BreakTankProcess");

            // "born" is played only if the slime king is still in its unactivated state, so a
            // birth already under way is not restarted.
            if (slime_king_anim.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.unactivated"))
            {
                slime_king_anim.Play("born");
            }

            // Removes the goblin boss at once, skipping the rest of the scene.
            UnityEngine.Object.Destroy(goblinBoss_object);
        }

        IEnumerator BreakTankProcess()
        {

            while (true)
            {
                // Checks every 0.1 seconds until all clients have finished loading.
                if (ddSystem.stageCtrl.isEveryClientsLoadSceneOver)
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            slime_king_anim.Play("unactivated");
            yield return new WaitForSeconds(0.1f);
            slime_king_anim.Play("unactivated");

            //活化哥布林王
            goblinBoss_object.GetComponent<GoblinKing_AI>().StartAnim();
            yield return new WaitForSeconds(slimeKing_born_delay_timer);

            slime_king_anim.Play("born");
            Vector3 temp_pos = goblinBoss_object.transform.position;
            temp_pos.y -= 0.01f;
            // Puts the slime king just below the goblin boss's position.
            slime_king_anim.transform.position = temp_pos;
            slime_king_anim.GetComponent<Entity>().changeDir(-1);
            yield return new WaitForSeconds(0.3f);

            goblinBoss_object.GetComponent<GoblinKing_AI>().StopAllCoroutines();

            for (int a = 0; a < particle_system_arr.Length; a++)
            {
                particle_system_arr[a].Play();

                // Each particle system plays the explode sound twice.
                ddSystem.audioMgr.playSoundEffect(AudioCategory.explode.ToString(), false, false, true);
                ddSystem.audioMgr.playSoundEffect(AudioCategory.explode.ToString(), false, false, true);
            }

            Vector3 tank_pos = tank_obj.transform.position;

            foreach (GameObject obj in m_breakFragmentList)
            {
                // Each fragment starts up to 3 units to the side and 1 unit up or down from the
                // tank.
                float pos_x = UnityEngine.Random.Range(-3.0f, 3.0f);
                float speed_y = UnityEngine.Random.Range(2.0f, 3.0f);
                float pos_offset = UnityEngine.Random.Range(-1.0f, 1.0f);

                Vector3 pos = tank_pos + new Vector3(pos_x, pos_offset, 0);
                Vector3 dir1 = new Vector3(0, speed_y, 0);

                int dir_x_stand = 1;
                if (pos_x < 0)
                {
                    dir_x_stand = -1;
                }
                float speed_x = UnityEngine.Random.Range(-2f, 2f);
                // Sideways speed of 3 to 7 points away from the tank: pos_x -1.2 gives dir_x_stand
                // -1, so the first component of dir2 is between -7 and -3.
                float speed_z = UnityEngine.Random.Range(3f, 7f) * dir_x_stand;
                Vector3 dir2 = new Vector3(speed_z, speed_y, speed_x);

                GameObject instantiate_obj = Instantiate(obj);
                instantiate_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                instantiate_obj.transform.position = pos;

                // speed_y is drawn from 2 to 3, so this flag is false.
                bool changeSortingOrder = speed_y < 0;
                //横にとぶ
                instantiate_obj.GetComponent<PhysicalSimulate>().Init(dir1, dir2, changeSortingOrder);

            }


            yield return new WaitForSeconds(0.2f);
            // The tank is hidden 0.2 seconds after the fragments have been thrown out.
            tank_obj.gameObject.SetActive(false);

            goblin_king_anim.Play("die");

            goblin_drudgery_1_anim.Play("beKnockedDown");
            goblin_drudgery_2_anim.Play("beKnockedDown");
            goblin_drudgery_3_anim.Play("beKnockedDown");
            yield return new WaitForSeconds(1.0f);

            goblin_drudgery_1_anim.Play("die");
            goblin_drudgery_2_anim.Play("die");
            goblin_drudgery_3_anim.Play("die");
            yield return new WaitForSeconds(3.0f);

            UnityEngine.Object.Destroy(goblinBoss_object);
        }
    }
}

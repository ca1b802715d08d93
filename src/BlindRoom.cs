/*
 * Decides once per room, from a seeded roll, whether to spawn a blind cover. If it spawns, the
 * cover is wired to the local player and up to four heroes, and it is removed after every monster
 * of the current stage is dead. Start does the roll and setup, and Update watches the stage and
 * hands off to BlindOverProcess once, guarded by isOver. A failed roll sets isOver at once, so the
 * room then does nothing.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class BlindRoom : MonoBehaviour
    {
        public GameObject blind_cover_prefab;
        BlindCoverCtrl blind_cover;
        DDSystem ddSystem;

        /// <summary>
        /// Set when the roll fails or when removal has begun; nothing here clears it, so Update
        /// starts the coroutine at most once.
        /// </summary>
        bool isOver;
        // 0 - 100
        public int possible = 100;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // The seed key joins the active scene's name and this object's name, and seeding with
            // the same value gives the same roll.
            int cur_seed = ddSystem.GetSyncSeed(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "." + transform.name);
            // The global generator state is saved here and restored at the end, so this seeding
            // leaves other random draws unaffected.
            Random.State cur_state = Random.state;
            Random.InitState(cur_seed);
            // Range(0, 100) yields 0 to 99, so possible 100 always spawns, 50 spawns on 51 of the
            // 100 values, and 0 still spawns on a roll of 0.
            if (Random.Range(0, 100) <= possible)
            {
                blind_cover = (Instantiate(blind_cover_prefab) as GameObject).GetComponent<BlindCoverCtrl>();
                blind_cover.owner = ddSystem.GetLocalPlayer().transform;
                // Only the first four heroes get a slot on the cover; any further heroes are left
                // out.
                for (int i = 0; i < ddSystem.heros.Count; i++)
                {
                    if (i == 0)
                    {
                        blind_cover.f_player = ddSystem.heros[i].transform;
                    }
                    else if (i == 1)
                    {
                        blind_cover.s_player = ddSystem.heros[i].transform;
                    }
                    else if (i == 2)
                    {
                        blind_cover._3_player = ddSystem.heros[i].transform;
                    }
                    else if (i == 3)
                    {
                        blind_cover._4_player = ddSystem.heros[i].transform;
                    }
                }
            }
            else
            {
                isOver = true;
            }

            Random.state = cur_state;
        }

        void Update()
        {
            if (isOver)
            {
                return;
            }

            if (ddSystem.stageCtrl.cur_stage.isAllMonserKill)
            {
                // Remove Cover
                isOver = true;
                StartCoroutine(BlindOverProcess());
            }
        }

        IEnumerator BlindOverProcess()
        {
            // Half a second passes between the last kill being detected and the cover's ToOver
            // call.
            yield return new WaitForSeconds(0.5f);
            blind_cover.ToOver();
        }
    }
}

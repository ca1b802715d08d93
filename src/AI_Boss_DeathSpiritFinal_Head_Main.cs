/*
 * The main head, which chooses between two attacks by seed and runs the fight's closing sequence
 * from animation events. Its Attack replaces the base version: even seeds play attack0, odd seeds
 * attack1, and no target is picked. Lightning strikes are placed from the seed so the same seed
 * yields the same spots. Other events switch the environment, flash or blank the screen, widen the
 * camera and recolour the sky. Recolouring the sky starts a timed sequence that hides the UI,
 * shows the staff list, saves progress and loads the statistics scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_Main : AI_Boss_DeathSpiritFinal_Head_Base 
    {
        public Transform environment;//环境状态组件
        public Animator screen_cover;
        public SpriteRenderer moon_sr;
        public List<SpriteRenderer> cloud_list;
        public List<SpriteRenderer> sky_list;
        public Light sun_light;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (isOver) { return; }
            if (!main_body.isStartAI) { return; }
            if (main_body.isBossDied) { return; }
        }

        /// <summary>
        /// Neither nearest_atk_target nor checkAtking_timer is set here. nearest_atk_target stays
        /// null, so the base movement toward a target does not run for this head.
        /// </summary>
        public override void Attack(int seed)
        {
            m_seed = seed;
            atk_timer = 0f;
            isAtking = true;
            if (seed % 2 == 0)
            {
                m_animator.CrossFade("attack0", 0.1f);
            }
            else
            {
                m_animator.CrossFade("attack1", 0.1f);
            }
        }

        public override void BossDie()
        {
            base.BossDie();
        }

        [DoNotRename]
        void EvtBornLightning()
        {
            // Reseeding Unity's global Random with m_seed makes each strike's spot depend only on
            // the seed. Incrementing m_seed after each strike makes successive strikes differ.
            UnityEngine.Random.InitState(m_seed);
            Vector2 born_point = new Vector2(35f, -0.4f);
            // When m_seed is a multiple of 4, the strike hits a random hero, or this head's
            // position if that entry is null. Otherwise it lands within 8 of (35, -0.4) at a
            // random whole-degree angle, with the vertical part quartered. Example: angle 90 and
            // distance 8 give (35, 1.6).
            if (m_seed % 4 == 0)
            {
                int hero_index = UnityEngine.Random.Range(0, ddSystem.heros.Count);
                if(ddSystem.heros[hero_index]!=null)
                {
                    born_point = ddSystem.heros[hero_index].transform.position;
                }
                else
                {
                    born_point = transform.position;
                }
            }
            else
            {
                float dir_angle = (float)UnityEngine.Random.Range(0, 360);
                float dis = UnityEngine.Random.Range(0f, 8f);
                born_point.x += dis * Mathf.Cos(0.017453292f * dir_angle);
                born_point.y += dis * Mathf.Sin(0.017453292f * dir_angle) / 4f;
            }
            GameObject lightning_obj = ddSystem.effectsMgr.getEffectByName("lightning_evil");
            lightning_obj.transform.position = born_point;
            DamageInfo damageInfo = lightning_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Lightning deals 80% of atk_damage, truncated, with hard_value 15.
            damageInfo.damage = (int)(atk_damage * 0.8f);
            damageInfo.hard_value = 15;
            damageInfo.tag = "eDamage_collider";
            m_seed++;
        }

        [DoNotRename]
        void EvtOpenEnvironment()
        {
            environment.gameObject.SetActive(true);
        }

        [DoNotRename]
        void EvtFlashScreen()
        {
            screen_cover.Play("born",0,0f);
        }

        [DoNotRename]
        void EvtBlankScreen()
        {
            screen_cover.Play("blank", 0, 0f);
        }

        [DoNotRename]
        void EvtChangeSky()
        {
            moon_sr.color = new Color(0.49f, 0.49f, 0.91f, 1f);
            foreach(SpriteRenderer sr in cloud_list)
            {
                if(sr!=null)
                {
                    sr.color = new Color(0.55f, 0.53f, 0.88f, 0.87f);
                }
            }
            foreach (SpriteRenderer sr in sky_list)
            {
                if (sr != null)
                {
                    sr.color = new Color(0.41f, 0.52f, 0.83f, 1f);
                }
            }
            sun_light.color = new Color(0.82f, 0.77f, 1f, 1f);
            // screen_cover is moved under the stage's other layer before environment is
            // deactivated, and then the ending sequence starts.
            screen_cover.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
            environment.gameObject.SetActive(false);
            StartCoroutine(ShowLastStory());
        }

        /// <summary>
        /// Timed ending. After 6 s, input is ignored and the screen is covered. After 3 more s, the
        /// camera is moved far off the stage to (10000, 10000) and the staff list shows for 8 s.
        /// Profile and game data are saved before the cover into the statistics scene.
        /// </summary>
        IEnumerator ShowLastStory()
        {
            UIMgr.Instance.gameUI.Hide();
            UIMgr.Instance.tipBoxMgr.HideAll();
            UIMgr.Instance.reviveUIMgr.HideAll();
            yield return new WaitForSeconds(6f);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            UIMgr.Instance.sceneChange.Cover( SceneChange.LoadScene.Null );
            yield return new WaitForSeconds( 3f );
            UIMgr.Instance.sceneChange.Empty();
            UIMgr.Instance.gameUI.Hide();
            Camera.main.transform.position = new Vector3(10000f, 10000f, 0f);
            UIMgr.Instance.settingUI.ShowStaffOnStroy();
            yield return new WaitForSeconds(8f);
            UIMgr.Instance.settingUI.HideStaffOnStroy();
            ddSystem.profileMgr.SaveProfile(false);
            ddSystem.gameDataMgr.ReadSoulFromBagSystem();
            ddSystem.gameDataMgr.SaveData();
            GameDataPersistance.SaveData();
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.StatisticsUI);
        }

        [DoNotRename]
        void EvtEnlargeCamera()
        {
            StartCoroutine(EnlargeCameraProcess());
        }

        /// <summary>
        /// Grows the main camera's orthographic size by 3 per second, once per end of frame, until
        /// it is at least 8. The last step may pass 8 slightly, and nothing changes if the size
        /// already starts at 8 or more.
        /// </summary>
        IEnumerator EnlargeCameraProcess()
        {
            while(true)
            {
                if(Camera.main.orthographicSize < 8f)
                {
                    float targetSize = Camera.main.orthographicSize + Time.deltaTime * 3f;
                    Camera.main.orthographicSize = targetSize;
                }
                else { break; }
                yield return new WaitForEndOfFrame();
            }
        }

    }
}

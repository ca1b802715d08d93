/*
 * Slides a bookcase aside to open the secret exit. An ItemDrop call starts the slide and turns off
 * this object's trigger. The slide lasts 3.5 s with smoke and camera shake, then enables
 * exit_collider. Until then, the trigger makes each hero say one dialog line the first time its
 * shadow enters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    //打开暗门时触发监听挂载
    public
    class ChapterFinal_OpenSecretDoor : MonoBehaviour
    {
        public GameObject bookcase;
        /// <summary>
        /// Disabled in Start and enabled when the slide ends or this object is destroyed.
        /// </summary>
        public BoxCollider2D exit_collider;
        private BoxCollider2D meet_collider;


        /// <summary>
        /// Heroes that have already spoken, so each talks at most once.
        /// </summary>
        private List<Hero> hero_list;

        void Start()
        {
            exit_collider.enabled = false;
            meet_collider = GetComponent<BoxCollider2D>();
            hero_list = new List<Hero>();
        }

        void ItemDrop()
        {
            StartCoroutine(MoveBookCaseTimer());
            // Disabling the trigger stops further OnTriggerEnter2D greetings.
            meet_collider.enabled = false;
        }

        /// <summary>
        /// Moves the bookcase +x at 0.8 units per second for just over 3.5 s (about 2.8 units),
        /// spawning smoke 1 unit on each side every frame.
        /// </summary>
        IEnumerator MoveBookCaseTimer()
        {
            CameraCtrl cameraCtrl = Camera.main.GetComponent<CameraCtrl>();
            cameraCtrl.SoftShake();
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            yield return new WaitForSeconds(.5f);
            float moveTimer = 0;
            float move_speed = 0.8f;
            while (true)
            {
                Vector3 bookcase_pos = bookcase.transform.localPosition;
                bookcase_pos.x += move_speed * Time.deltaTime;
                bookcase.transform.localPosition = bookcase_pos;

                GameObject smoke_1 = ddSystem.effectsMgr.getEffectByName("movingEffect", transform.localPosition, 5);
                smoke_1.transform.localPosition = new Vector3(bookcase_pos.x - 1, bookcase_pos.y, bookcase_pos.z);

                GameObject smoke_2 = ddSystem.effectsMgr.getEffectByName("movingEffect", transform.localPosition, 5);
                smoke_2.transform.localPosition = new Vector3(bookcase_pos.x + 1, bookcase_pos.y, bookcase_pos.z);

                moveTimer += Time.deltaTime;
                if (moveTimer % 0.1f == 0)
                {
                    cameraCtrl.SoftShake();
                }

                if (moveTimer > 3.5f)
                {
                    exit_collider.enabled = true;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void OnDestroy()
        {
            exit_collider.enabled = true;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("hero_shadow"))
            {
                // The shadow collider's parent carries the Hero component.
                Hero h = other.transform.parent.GetComponent<Hero>();
                if (!hero_list.Contains(h))
                {
                    hero_list.Add(h);
                    h.Talking(NpcDialogCtrl.Instance.status_knight_secret_room_dialog[0][GameSettingMgr.singleton.language]);
                }
            }
        }

    }
}

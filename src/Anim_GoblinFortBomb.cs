/*
 * Lobs a bomb in an arc to a ground point and then plays its explode animation and a boom sound.
 * The target comes from SetTargetPos, or else from attack_pos once that is non-zero. The bomb does
 * nothing until one of these provides it. Init sets up the same arc math as Lilith's fireball and
 * places one warning marker at the target. The bomb removes the marker when it explodes and
 * destroys it along with itself.
 */
using UnityEngine;

namespace Solvenex
{
    public class Anim_GoblinFortBomb : FlyingObj
    {
        [System.NonSerialized]
        public Vector3 target_pos;

        public float start_height = 1.33f;
        private float fly_height_factor = 0.2f;

        private float start_dist;

        private bool isBombed;

        private float A;
        private float K;
        /// <summary>
        /// When true, the target is fixed and Start and Update no longer read attack_pos.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// SetTargetPos can run before Start, so Init is deferred to the next Update.
        /// </summary>
        private bool pendingInit;

        private float move_speed = 5;

        public GameObject bomb_warning_prefab;
        private GameObject bomb_warning_obj;

        protected override void Start()
        {
            base.Start();
            // isInit is left false here, so the first Update still runs Init with this same point.
            if (!isInit && attack_pos != Vector3.zero)
            {
                target_pos = attack_pos;
            }
        }

        private void Init()
        {
            // Init needs a fixed target, because the arc constants depend on start_dist.
            if (!isInit)
                return;

            target_pos.y -= 0.15f;
            start_dist = MyMath.Distance(startPos, target_pos);
            Vector3 t_pos = noumenon.localPosition;
            t_pos.y = start_height;
            noumenon.localPosition = t_pos;

            A = start_dist * fly_height_factor + start_height;

            float sita = Mathf.Asin(start_height / A)/Mathf.PI;

            // As in Lilith's fireball, K/(K+start_dist) equals sita, so the height curve starts at
            // start_height and reaches 0 at the target.
            K = sita * start_dist / (1 - sita);

            if (start_dist < 5)
            {
                move_speed -= move_speed * (5 - start_dist) / 5;
            }

            // Only the first call creates a marker. A later Init, after a new SetTargetPos, leaves
            // the marker at the earlier point.
            bornBombWarning(target_pos);
        }

        protected override void Update()
        {
            base.Update();

            if (pendingInit)
            {
                pendingInit = false;
                Init();
            }

            if (!isInit)
            {
                if (attack_pos != Vector3.zero)
                {
                    target_pos = attack_pos;
                    isInit = true;
                    Init();
                }
                else {
                    // While attack_pos is still zero, the bomb holds still and waits.
                    return;
                }
            }

            if (!isBombed)
            {
                Vector2 delta_p = target_pos - transform.localPosition;
                // The step here is not clamped to the remaining distance; the threshold below
                // catches the arrival.
                delta_p = delta_p.normalized * move_speed * Time.deltaTime;
                transform.localPosition += (Vector3)delta_p;

                float distance = MyMath.Distance(target_pos, transform.localPosition);
                float height_move = A * Mathf.Sin(Mathf.PI*((K + start_dist - distance) / (K + start_dist)));
                Vector3 t_pos = noumenon.localPosition;
                t_pos.y = height_move; 
                noumenon.localPosition = t_pos;

                // This triggers within about two frames of travel: with move_speed 5 and a
                // smoothDeltaTime of 1/60 s, it fires within 0.167 units.
                if (distance < 2*move_speed*Time.smoothDeltaTime)
                {
                    animator.CrossFade("explode", 0.1f);
                    isBombed = true;
                    if (null != bomb_warning_obj)
                    {
                        bomb_warning_obj.SetActive(false);
                    }

                    //爆炸声
                    GameObject explode_SE = ddSystem.effectsMgr.getEffectByName("SE_Boom");
                    Vector3 hiroPos = this.transform.position;
                    // The sound object is placed 0.1 below the bomb's world position.
                    hiroPos.y -= 0.1f;
                    explode_SE.transform.position = hiroPos;
                }
            }
        }

        /// <summary>
        /// Setting isInit here means Start keeps this point over attack_pos; pendingInit makes
        /// the next Update run Init for it.
        /// </summary>
        public void SetTargetPos(Vector3 t_p)
        {
            isInit = true;
            pendingInit = true;
            target_pos = t_p;
        }

        public void bornBombWarning(Vector3 pos)
        {
            if (bomb_warning_obj != null)
                return;

            bomb_warning_obj = Instantiate(bomb_warning_prefab);
            // The marker is parented to the stage's temp layer rather than to the bomb, so it
            // stays at the target while the bomb flies.
            bomb_warning_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            bomb_warning_obj.transform.localPosition = pos;
            bomb_warning_obj.GetComponent<Animator>().Play("default", 0, 0);
        }

        private void OnDestroy()
        {
            if (bomb_warning_obj != null)
            {
                // The marker lives outside this object's hierarchy, so it would stay behind
                // without this.
                Destroy(bomb_warning_obj);
            }
        }
    }
}

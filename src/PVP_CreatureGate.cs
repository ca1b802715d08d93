/*
 * A trigger zone that catches monsters, opens a gate and walks them out in a fixed direction
 * before handing them back to their AI. OnTriggerEnter2D catches objects tagged "monster_shadow",
 * stops their AI, records their Photon view ID in creature_list and calls OpenDoor. Each
 * LateUpdate drops creatures whose views are gone and registers new ones, optionally hiding their
 * sprites. It then moves every creature and advances its per-ID counter through
 * setSpriteRendererAlpha, and releases a creature once that counter reaches move_time. When no
 * creatures remain after the door has opened, it closes the gate two seconds later and accepts a
 * new opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solvenex;

namespace Solvenex
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class PVP_CreatureGate : MonoBehaviour
    {
        /// <summary>
        /// Limit for the per-creature counter. With fading, the counter reaches 1 at full
        /// visibility and then grows one unit per second, so the default 3 releases a creature 2 s
        /// after it is fully shown. Without fading, the counter starts at 0.3, so release comes 2.7
        /// s after the catch.
        /// </summary>
        public float move_time = 3;
        /// <summary>
        /// Chance, in percent, that the gate and position objects are kept. The roll is 0..99, so
        /// 100 always keeps them and 30 keeps them on 30 of the 100 values.
        /// </summary>
        public int show_percent = 100;

        /// <summary>
        /// Stays true until a door opening marks creatures as present. LateUpdate sets it again
        /// when the list empties.
        /// </summary>
        bool all_creature_gone = true;

        /// <summary>
        /// Sprite renderers hidden by getSpriteRendererAndSetAlpha0, keyed by Photon view ID, so
        /// the fade can reach them.
        /// </summary>
        Dictionary<int, List<SpriteRenderer>> creature_spriteRenderer_list;

        /// <summary>
        /// One counter per view ID. While fading it holds the current alpha from 0.3 up to 1, and
        /// after that it counts seconds toward move_time.
        /// </summary>
        Dictionary<int, float> creature_spriteRenderer_alpha;
        List<int> creature_list;

        /// <summary>
        /// Lets only one open/close cycle run at a time; it is cleared by OpenDoor and set again
        /// when the gate closes.
        /// </summary>
        bool isCanOpenDoor = true;
        const float creature_appear_time = 1.5f;
        const float creature_move_speed = 1;
        /// <summary>
        /// The counter starts at 0.3, but the sprites themselves are first set to 0, so the first
        /// fade frame jumps them to about 0.3.
        /// </summary>
        float start_alpha = 0.3f;

        public bool isNeedChangeAlpha;

        public DIR move_dir;

        public Gate gate;
        public Transform posTransform;

        /// <summary>
        /// Seconds counted after the zone empties; the gate closes at 2.
        /// </summary>
        float closeDoorTimer;
        /// <summary>
        /// Set when an opening has finished, so the close countdown cannot run before any opening.
        /// </summary>
        bool isHadOpenDoor;
       
        // Use this for initialization
        void Start()
        {
            creature_spriteRenderer_list = new Dictionary<int, List<SpriteRenderer>>();
            creature_spriteRenderer_alpha = new Dictionary<int, float>();
            creature_list = new List<int>();

            int random = Random.Range(0, 100);
            // The gate and position objects are destroyed when the roll is >= show_percent. The
            // later null checks on gate then see the destroyed object as null through Unity's
            // object equality.
            if (random >= show_percent)
            {
                if (null != gate) Destroy(gate.gameObject);
                if (null != posTransform) Destroy(posTransform.gameObject);

            }
        }

        /// <summary>
        /// Further catches during an open cycle are ignored here until the gate has closed again.
        /// </summary>
        public void OpenDoor()
        {
            if (isCanOpenDoor)
            {
                isCanOpenDoor = false;
                StartCoroutine(OpenDoorTimer());
            }
        }

        /// <summary>
        /// With a gate, this waits 3 seconds after opening before arming the close logic. Without
        /// one, it arms at once. It then starts the move animation on creatures already caught.
        /// </summary>
        IEnumerator OpenDoorTimer()
        {
            if(gate != null)
            {
                gate.OpenGate();
                yield return new WaitForSeconds(3);
            }
            closeDoorTimer = 0;
            all_creature_gone = false;
            isHadOpenDoor = true;

            for (int i = 0; i < creature_list.Count; i++)
            {
                int creature_netID = creature_list[i];
                PhotonView pView = PhotonView.Find(creature_netID);

                if (pView != null)
                {
                    Animator anim = pView.GetComponent<Animator>();
                    anim.CrossFade("move", 0.1f);
                }
            }

        }

        // Update is called once per frame
        void LateUpdate()
        {
            // Walks backwards so RemoveAt does not skip entries. A creature whose view no longer
            // exists is dropped from all three collections.
            for (int i = creature_list.Count - 1; i >= 0; i--)
            {
                int gone_netID = creature_list[i];
                if (PhotonView.Find(gone_netID) == null)
                {
                    creature_spriteRenderer_list.Remove(gone_netID);
                    creature_spriteRenderer_alpha.Remove(gone_netID);
                    creature_list.RemoveAt(i);
                }
            }

            // The registration pass handles newly caught creatures so every entry has renderer and alpha
            // data before the move pass reads them.
            for (int i = 0; i < creature_list.Count; i++)
            {
                int creature_netID = creature_list[i];
                PhotonView pView = PhotonView.Find(creature_netID);
                if (pView != null)
                {
                    if (!creature_spriteRenderer_list.ContainsKey(creature_netID))
                    {
                        List<SpriteRenderer> temp = new List<SpriteRenderer>();
                        creature_spriteRenderer_list.Add(creature_netID, temp);
                        creature_spriteRenderer_alpha.Add(creature_netID, start_alpha);

                        if (isNeedChangeAlpha)
                        {
                            getSpriteRendererAndSetAlpha0(creature_netID, pView.transform);
                        }
                    }
                }
            }

            // Stays -1 unless a creature finishes this frame. Only the last finisher in list order
            // is released per frame, and any others stay finished and are released on later
            // frames.
            int index = -1;

            for (int i = 0; i < creature_list.Count; i++)
            {
                int creature_netID = creature_list[i];
                PhotonView pView = PhotonView.Find(creature_netID);

                if (pView != null)
                {
                    if (!creature_spriteRenderer_list.ContainsKey(creature_netID))
                    {
                        List<SpriteRenderer> temp = new List<SpriteRenderer>();
                        creature_spriteRenderer_list.Add(creature_netID, temp);
                        creature_spriteRenderer_alpha.Add(creature_netID, start_alpha);
                        //可执行的怪保留然后改变alpha
                        if (isNeedChangeAlpha)
                        {
                            getSpriteRendererAndSetAlpha0(creature_netID, pView.transform);
                        }
                    }

                    Animator anim = pView.GetComponent<Animator>();
                    AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
                    // The move animation is restarted only when the animator is not mid-transition
                    // and not already in Base Layer.move, so it is not reset every frame.
                    if (!anim.IsInTransition(0))
                    {
                        if (info.fullPathHash != Animator.StringToHash("Base Layer.move"))
                        {
                            anim.CrossFade("move", 0.1f);
                        }
                    }

                    // Moves one unit per second along move_dir; any other DIR value leaves the
                    // position unchanged.
                    Vector3 pos = pView.transform.position;
                    if(move_dir == DIR.DOWN)
                    {
                        pos.y -= creature_move_speed * Time.deltaTime;
                    }
                    else if(move_dir == DIR.LEFT)
                    {
                        pos.x -= creature_move_speed * Time.deltaTime;
                    }
                    else if(move_dir == DIR.RIGHT)
                    {
                        pos.x += creature_move_speed * Time.deltaTime;
                    }
                    else if(move_dir == DIR.UP)
                    {
                        pos.y += creature_move_speed * Time.deltaTime;
                    }
                    pView.transform.position = pos;

                    bool break_the_loop = setSpriteRendererAlpha(creature_netID);


                    if (break_the_loop)
                    {
                        index = creature_netID;
                    }
                }

            }

            // The release needs a positive view ID. It drops the creature from tracking, returns
            // it to idle, resumes its AI, re-enables body collision on its "noumenon" child and
            // sets IsDiscover.
            if (index > 0)
            {
                creature_spriteRenderer_list[index].Clear();
                creature_spriteRenderer_list.Remove(index);
                creature_spriteRenderer_alpha.Remove(index);
                creature_list.Remove(index);

                PhotonView pView = PhotonView.Find(index);
                Animator anim = pView.GetComponent<Animator>();
                anim.CrossFade("idle", 0.1f);
                if (pView.GetComponent<MonsterAI>())
                {
                    pView.GetComponent<MonsterAI>().resumeAI(0);
                }
                pView.transform.Find("noumenon").GetComponent<BodyCollideDetector>().enabled = true;

                MonsterAI ai = pView.GetComponent<MonsterAI>();
                if (ai != null)
                {
                    pView.GetComponent<MonsterAI>().enabled = true;
                    pView.GetComponent<MonsterAI>().IsDiscover = true;
                }
            }

            if (creature_list.Count <= 0)
            {
                all_creature_gone = true;

            }

            // Example: the last creature is released, so the gate closes 2 s of frames later, and
            // isCanOpenDoor lets the next catch reopen it.
            if(all_creature_gone && isHadOpenDoor)
            {
                closeDoorTimer += Time.deltaTime;
                if (closeDoorTimer >= 2)
                {
                    if (gate != null)
                    {
                        gate.CloseGate();
                    }
                    isHadOpenDoor = false;

                    isCanOpenDoor = true;
                    all_creature_gone = false;


                }
            }

        }

        /// <summary>
        /// Only the first entry of a creature stops its AI (with int.MaxValue as the argument) and
        /// adds it. Every qualifying entry still calls OpenDoor, which ignores calls during a
        /// cycle.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.CompareTag("monster_shadow"))
            {
                Creature c = collision.attachedRigidbody.GetComponent<Creature>();
                if (c != null)
                {
                    PhotonView pv = c.GetComponent<PhotonView>();
                    if (pv != null)
                    {
                        if (!creature_list.Contains(pv.viewID))
                        {
                            if (pv.GetComponent<MonsterAI>())
                            {
                                pv.GetComponent<MonsterAI>().stopAI(2147483647);
                            }
                            creature_list.Add(pv.viewID);

                            if(move_dir == DIR.LEFT)
                            {
                                //不应该直接修改SCALE的X，会导致和本身的SCALE数据不符，血条转向失败
                                c.changeDir(-1);
                            }

                        }

                        OpenDoor();
                    }
                }
            }
        }

        /// <summary>
        /// Recursively hides a creature's sprites by setting their alpha to 0, records them for the
        /// fade and stops playing particle systems. Any transform whose name contains "effect",
        /// "Effect" or "dialog" is skipped together with its whole subtree.
        /// </summary>
        void getSpriteRendererAndSetAlpha0(int netId, Transform transform)
        {
            if (transform.name.Contains("effect") || transform.name.Contains("Effect") || transform.name.Contains("dialog"))
            {
                return;
            }
            SpriteRenderer sr = transform.GetComponent<SpriteRenderer>();
            if (null != sr)
            {
                Color c = sr.color;
                c.a = 0;
                sr.color = c;
                creature_spriteRenderer_list[netId].Add(sr);
            }

            ParticleSystem ps = transform.GetComponent<ParticleSystem>();
            if(ps != null && ps.isPlaying)
            {
                ps.Stop();
            }

            if (transform.childCount == 0)
                return;
            for (int i = 0; i < transform.childCount; i++)
            {
                getSpriteRendererAndSetAlpha0(netId, transform.GetChild(i));
            }
        }

        /// <summary>
        /// Starts every particle system in the subtree of t; a null transform is ignored, which
        /// covers a missing hand or arm.
        /// </summary>
        void ResetParticleSystem(Transform t)
        {
            if (null == t)
                return;
            ParticleSystem ps = t.GetComponent<ParticleSystem>();
            if (null != ps)
            {
                ps.Play();
            }
            if (t.childCount == 0)
                return;
            for (int i = 0; i < t.childCount; i++)
            {
                ResetParticleSystem(t.GetChild(i));
            }
        }

        /// <summary>
        /// Advances the creature's counter and returns true once it should be released. With
        /// fading, alpha rises by deltaTime/1.5, so a fade from 0.3 to 1 takes about 1.05 s, and
        /// the clamp to 1 lets the exact equality below match.
        /// </summary>
        bool setSpriteRendererAlpha(int netId)
        {
            List<SpriteRenderer> srList = creature_spriteRenderer_list[netId];
            float alpha = creature_spriteRenderer_alpha[netId];
            if (isNeedChangeAlpha)
            {
                if (alpha < 1)
                {
                    alpha += Time.deltaTime / creature_appear_time;
                    if (alpha > 1)
                        alpha = 1;
                    creature_spriteRenderer_alpha[netId] = alpha;

                    for (int i = 0; i < srList.Count; i++)
                    {
                        SpriteRenderer srItem = srList[i];
                        Color c = srItem.color;
                        c.a = alpha;
                        srItem.color = c;
                    }
                    // Runs on the one frame alpha reaches 1, because later frames take the else
                    // branch. It replays the particles stopped while hiding, preferring the hands
                    // and falling back to the arms.
                    if (alpha == 1)
                    {
                        PhotonView pView = PhotonView.Find(netId);

                        if (null != pView.transform.Find("noumenon/body/Lhand"))
                        {
                            ResetParticleSystem(pView.transform.Find("noumenon/body/Lhand"));
                        }
                        else
                        {
                            ResetParticleSystem(pView.transform.Find("noumenon/body/Larm"));
                        }

                        if (null != pView.transform.Find("noumenon/body/Rhand"))
                        {
                            ResetParticleSystem(pView.transform.Find("noumenon/body/Rhand"));
                        }
                        else
                        {
                            ResetParticleSystem(pView.transform.Find("noumenon/body/Rarm"));
                        }
                    }
                }
                else
                {
                    alpha += Time.deltaTime;
                    creature_spriteRenderer_alpha[netId] = alpha;
                    if (alpha >= move_time)
                    {
                        return true;
                    }
                    return false;

                }
                return false;

            }
            else
            {
                // Without fading there is no visible phase, and the counter only times the walk.
                alpha += Time.deltaTime;
                creature_spriteRenderer_alpha[netId] = alpha;
                if (alpha >= move_time)
                {
                    return true;
                }
                return false;
            }
        }
    }
}

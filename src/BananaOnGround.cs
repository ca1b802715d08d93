/*
 * A banana skin lying on the ground that trips the creature that steps on it. Update arms the
 * skin's trigger collider once the parent PhysicalSimulate reports it has stopped, and counts down
 * a frame delay. OnTriggerEnter2D then uses IsAttacked to check that the touched body shares a
 * vertical band with the skin. If it does, the creature's owning client broadcasts the skin's
 * removal over Photon and applies a knock-down to that creature. DestroyBananaSkin marks the skin
 * used, disables its collider and plays its animation.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class BananaOnGround : MonoBehaviour
    {
        /// <summary>
        /// Set by DestroyBananaSkin; once true, every later trigger contact is ignored.
        /// </summary>
        private bool isHadUsed;
        /// <summary>
        /// Becomes true on the first frame the simulation reports stopped; until then contacts are
        /// ignored.
        /// </summary>
        private bool isCanUsed;
        /// <summary>
        /// Taken from the grandparent transform, so the skin must sit two levels below the object
        /// that carries PhysicalSimulate.
        /// </summary>
        private PhysicalSimulate physicalSimulate;
        private Animator anim;
        private DDSystem ddsystem;
        /// <summary>
        /// Frames to wait before the skin can trip anyone. It drops by one per Update, so contacts
        /// during about the first 30 frames are rejected whatever the frame rate.
        /// </summary>
        private float i_frame = 30;

        // Use this for initialization
        void Start()
        {
            physicalSimulate = transform.parent.parent.GetComponent<PhysicalSimulate>();
            anim = physicalSimulate.GetComponent<Animator>();
            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        // Update is called once per frame
        void Update()
        {
            // Arming happens at most once: the first stopped frame sets isCanUsed and enables the
            // BoxCollider2D.
            if (!isCanUsed && physicalSimulate.IsStop())
            {
                isCanUsed = true;
                GetComponent<BoxCollider2D>().enabled = true;
            }

            i_frame--;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!isCanUsed)
            {
                return;
            }

            if (isHadUsed)
            {
                return;
            }

            if (i_frame > 0)
            {
                return;
            }

            if (null == ddsystem)
            {
                return;
            }

            // Only body colliders with these two tags react, and their parent transform is taken
            // as the creature.
            if (other.gameObject.CompareTag("eBody_collider") || other.gameObject.CompareTag("mBody_collider"))
            {
                Transform other_transform = other.transform.parent;
                if (IsAttacked(other_transform))
                {
                    Creature cre = other_transform.GetComponent<Creature>();
                    if (null == cre)
                    {
                        return;
                    }
                    // Only the client that owns the creature goes on, so the RPC and the
                    // knock-down are issued once per contact rather than by every client.
                    if (!cre.IsOwner)
                    {
                        return;
                    }
                    // The removal goes to all clients before the monster exemption below, so a
                    // boss, or a monster that cannot fall, still uses up the skin. The skin is
                    // identified by its grandparent's name.
                    ddsystem.photonView.RPC("RpcRemoveBananaSkin", PhotonTargets.All, new object[] { this.transform.parent.parent.name });

                    if (cre is Monster)
                    {
                        Monster m = (Monster)cre;
                        if (m.m_isBoss || !m.m_isCanFellDown || m.m_isHardValueAddUp)
                        {
                            return;
                        }
                    }

                    Vector3 dir_vec = new Vector3(cre.moveHandler.offset_x, cre.moveHandler.offset_y, 0);
                    dir_vec = Vector3.Normalize(dir_vec);
                    // The push is offset_x / 20 capped at 0.3. For example, offset_x 4 gives 0.2,
                    // and offset_x 10 gives 0.5, which is capped to 0.3. A negative offset_x stays
                    // negative because only an upper bound is applied.
                    float move_value = Mathf.Min(cre.moveHandler.offset_x / 20.0f, 0.3f);
                    cre.HardValueHandle(25, 0.1f, dir_vec, move_value);
                    //摔倒时限定不能转身
                    cre.moveHandler.needTurn = false;
                }
            }
        }

        /// <summary>
        /// Uses up the skin locally: marks it used so OnTriggerEnter2D exits early, disables the
        /// collider, and restarts the banana_skin state on layer 0 at time 0 when an Animator
        /// exists.
        /// </summary>
        public void DestroyBananaSkin()
        {
            isHadUsed = true;
            GetComponent<BoxCollider2D>().enabled = false;
            if (anim != null)
            {
                anim.Play("banana_skin", 0, 0);
            }
        }

        /// <summary>
        /// 香蕉皮和受击方判定是否在同一高度
        /// </summary>
        private bool IsAttacked(Transform other)
        {
            // The skin's band is centred on its shadow collider's centre, with half the collider's
            // height as the margin; the simulation's local y is only the starting value.
            float selfSpeicalHeight = physicalSimulate.transform.localPosition.y;

            Transform sTemp = physicalSimulate.transform.Find("shadow");
            BoxCollider2D bColSp = sTemp.GetComponent<BoxCollider2D>();
            if (bColSp != null)
            {
                selfSpeicalHeight = bColSp.bounds.center.y;
            }
            float selfSpeicalHeightOffset = bColSp.bounds.size.y / 2;


            // The other side defaults to its world y with a zero margin when it has no shadow
            // collider, so its band shrinks to a single point.
            float enemySpeicalHeight = other.position.y;
            Transform oTemp = other.Find("shadow");
            float enemySpeicalHeightOffset = 0.0f;
            if (null != oTemp)
            {
                BoxCollider2D bColOp = oTemp.GetComponent<BoxCollider2D>();
                if (bColOp != null)
                {
                    enemySpeicalHeight = bColOp.bounds.center.y;
                    enemySpeicalHeightOffset = bColOp.bounds.size.y / 2;
                }
            }

            // Returns false only when the bands are disjoint. For example, self [0.8, 1.2] and
            // other [1.3, 1.7] miss, while bands that just touch at an edge still count as a hit.
            if (selfSpeicalHeight + selfSpeicalHeightOffset < enemySpeicalHeight - enemySpeicalHeightOffset ||
                selfSpeicalHeight - selfSpeicalHeightOffset > enemySpeicalHeight + enemySpeicalHeightOffset)
            {
                return false;
            }

            return true;
        }
    }
}

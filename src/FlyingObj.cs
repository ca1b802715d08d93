/*
 * Moves a projectile through 2D space and handles its setup. Start caches the system, child and
 * Entity components, mirrors the flight direction to the Entity's facing, and sets a default
 * velocity. After that, subclass Update code can move the object in one of two ways. NormalFlying
 * moves it in a straight line along flyDir. FollowingFlying moves it along speed_vec and turns
 * that vector toward attack_target. The Msg* and Set* methods fill in the target, owner, team and
 * velocity. SetFlyDir and SetSpeedVec must run before Start to change its results, because Start
 * mirrors flyDir and keeps a velocity that is already non-zero.
 */
using System;
using UnityEngine;
namespace Solvenex
{
    public class FlyingObj : MonoBehaviour
    {
        /// <summary>
        /// -1 leaves the global UnityEngine.Random state alone. Any other value reseeds it in
        /// Start, which changes every later UnityEngine.Random result in the game, not only this
        /// object's.
        /// </summary>
        [NonSerialized]
        public int seed = -1;
        public float fly_Dist = 5f;
        public float speed = 9f;
        public float y_a = 3f;
        public float follow_max_angle = 30f;
        public string cast_audio_name;
        [NonSerialized]
        public bool isServerObj;
        protected bool isFollowing;
        [NonSerialized]
        public float fly_height;
        /// <summary>
        /// Velocity used by FollowingFlying. Start fills it only while it is still zero, so a value
        /// set earlier through SetSpeedVec is kept.
        /// </summary>
        protected Vector3 speed_vec = Vector3.zero;
        /// <summary>
        /// Direction used by NormalFlying. Its x sign is multiplied by the Entity's facing in
        /// Start.
        /// </summary>
        protected Vector3 flyDir = new Vector3(1f, 0f, 0f);
        protected DDSystem ddSystem;
        protected UnityEngine.Transform attack_target;
        protected Vector3 attack_pos;
        protected UnityEngine.Transform noumenon;
        protected UnityEngine.Transform shadow;
        protected UnityEngine.Animator animator;
        protected Vector3 startPos;
        protected Entity m_ent;
        protected bool isHit;
        protected Creature.TeamType team_type;
        protected GameObject owner;
        public DamageSourceInfo damageSourceInfo { get; set; }

        protected virtual void Start()
        {
            if (this.seed != -1) { UnityEngine.Random.InitState(this.seed); }

            GameObject systemObj = GameObject.Find("system");
            if (systemObj != null) { this.ddSystem = systemObj.GetComponent<DDSystem>(); }
            this.animator = base.GetComponent<UnityEngine.Animator>();
            this.noumenon = base.transform.Find("noumenon");
            this.shadow = base.transform.Find("shadow");
            this.m_ent = base.GetComponent<Entity>();
            if (speed_vec == Vector3.zero)
            {
                // Uses flyDir.y before the x flip below. After SetFlyDir(30), speed is about 7.79
                // and flyDir.y is 0.5, so the vector becomes (7.79 times the facing, 3.9, 0). The
                // Vector2 converts to a Vector3 with z equal to 0.
                speed_vec = new Vector2(speed * m_ent.getDir(), speed * flyDir.y);
            }
            // Only flips the direction if SetFlyDir ran first. After Start, SetFlyDir leaves x
            // positive whatever the facing.
            flyDir.x *= m_ent.getDir();
            startPos = base.transform.localPosition;
            // Zero keeps the noumenon height from the prefab. Any other value lifts the visible
            // body while the root moves at ground level.
            if (fly_height != 0)
            {
                Vector3 pos = this.noumenon.localPosition;
                pos.y = fly_height;
                this.noumenon.localPosition = pos;
            }
            if (cast_audio_name != string.Empty && cast_audio_name != null)
            {
                if (this.ddSystem != null) { this.ddSystem.audioMgr.playSoundEffect(cast_audio_name, false, false, true); }
            }
            // Turns off only the first Light found among the children.
            Light lightObj = GetComponentInChildren<Light>();
            if (lightObj != null) { lightObj.enabled = false; }
        }
        protected virtual void Update() { }
        protected virtual void NormalFlying()
        {
            // Only x and y are changed, so the object keeps its z position.
            Vector3 offset = speed * Time.deltaTime * flyDir;
            Vector3 pos = base.transform.localPosition;
            pos.x += offset.x;
            pos.y += offset.y;
            base.transform.localPosition = pos;
        }
        protected virtual void FollowingFlying()
        {
            // 57.29578 converts radians to degrees. The abs and the 180 fold turn any heading into
            // its elevation from the horizontal, from 0 to 90; a heading of 150 degrees becomes
            // 30.
            float bullet_angle = Mathf.Atan2(speed_vec.y, speed_vec.x) * 57.29578f;
            bullet_angle = Mathf.Abs(bullet_angle);
            if (bullet_angle > 90)
            {
                bullet_angle = 180 - bullet_angle;
            }
            // Steering stops once the shot climbs or dives to follow_max_angle or more, which is
            // 30 by default.
            if (attack_target != null && bullet_angle < follow_max_angle)
            {
                Vector3 target_dir = attack_target.position - base.transform.position;
                // Steers only toward targets on the side the Entity faces.
                if (target_dir.x * m_ent.getDir() > 0)
                {
                    float tmp_target_angle = Mathf.Atan2(target_dir.y, target_dir.x) * 57.29578f;
                    float tmp_bullet_angle = Mathf.Atan2(speed_vec.y, speed_vec.x) * 57.29578f;
                    // A 5-degree dead band keeps the shot from wobbling once it is nearly on line.
                    if (Mathf.Abs(tmp_target_angle - tmp_bullet_angle) > 5)
                    {
                        // Target in the right half-plane: a larger atan2 angle lies above the
                        // heading, so y is raised.
                        if (tmp_target_angle > -90f && tmp_target_angle < 90f)
                        {
                            if (tmp_target_angle > tmp_bullet_angle)
                            {
                                speed_vec.y += y_a * Time.deltaTime;
                            }
                            else
                            {
                                speed_vec.y -= y_a * Time.deltaTime;
                            }
                            // Renormalising keeps the magnitude equal to speed. With y_a 3 and a
                            // 0.02 s frame, y moves by 0.06 before the rescale.
                            speed_vec = speed_vec.normalized * speed;
                        }
                        else
                        {
                            // Target in the left half-plane: mapping to 0 to 360 avoids the jump
                            // at ±180. For a heading of 180, a target at 160 is above, so y rises,
                            // and a target at -160 becomes 200 and is below, so y falls.
                            if (tmp_target_angle < 0) { tmp_target_angle += 360; }
                            if (tmp_bullet_angle < 0) { tmp_bullet_angle += 360; }
                            if (tmp_target_angle < tmp_bullet_angle)
                            {
                                speed_vec.y += y_a * Time.deltaTime;
                            }
                            else
                            {
                                speed_vec.y -= y_a * Time.deltaTime;
                            }
                            speed_vec = speed_vec.normalized * speed;
                        }
                    }
                }
            }
            // The move is applied every call, even when no steering took place.
            Vector3 pos = base.transform.localPosition;
            pos += speed_vec * Time.deltaTime;
            base.transform.localPosition = pos;
        }
        public virtual void SetFlyDir(float angle)
        {
            // Clamps the angle to ±60, so 75 becomes 60.
            if (Mathf.Abs(angle) > 60f)
            {
                if (angle > 0)
                {
                    angle = 60f;
                }
                else
                {
                    angle = -60f;
                }
            }
            // tan and normalize turn the angle into a unit direction. For 30 degrees that is
            // (0.866, 0.5). speed is then scaled by the cosine, so 9 becomes about 7.79. Each call
            // compounds this scaling onto speed.
            Vector3 new_fly_dir = new Vector3(1f, Mathf.Tan(angle / 180f * 3.1415927f), 0f);
            flyDir = new_fly_dir.normalized;
            speed *= Mathf.Cos(angle * 0.017453292f);
        }
        public Vector3 getFlyDir()
        {
            return flyDir;
        }
        protected virtual void collideWall(DIR collide_dir)
        {
            // isHit is set only when the flyDir sign for that axis matches the case. The other
            // cases, and any DIR values not listed, leave it unchanged.
            switch (collide_dir)
            {
                case DIR.DOWN:
                    if (flyDir.y < 0f)
                    {
                        isHit = true;
                    }
                    break;
                case DIR.UP:
                    if (flyDir.y > 0f)
                    {
                        isHit = true;
                    }
                    break;
                case DIR.LEFT:
                    if (flyDir.x > 0f)
                    {
                        isHit = true;
                    }
                    break;
                case DIR.RIGHT:
                    if (flyDir.x < 0f)
                    {
                        isHit = true;
                    }
                    break;
            }
            // Looks up ddSystem here if Start found no "system" object.
            if (this.ddSystem == null) { this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>(); }
        }
        protected virtual void attackCollided()
        {
            this.isHit = true;
        }
        public void MsgSetupOwnerTeamType(Creature.TeamType type)
        {
            this.team_type = type;
        }
        public virtual void MsgSetupAttackTarget(int netId)
        {
            // If no PhotonView has this id, attack_target keeps its previous value.
            PhotonView photonViewAction = PhotonView.Find(netId);
            if (null != photonViewAction)
            {
                this.attack_target = photonViewAction.transform;
            }
        }
        public virtual void MsgSetupAttackPos(Vector3 pos)
        {
            this.attack_pos = pos;
        }
        public virtual void MsgIsFollowing(bool isFollowing)
        {
            this.isFollowing = isFollowing;
        }
        public virtual void ExtraObjGenerator(Transform generator) { }
        public void MsgSetupOwner(int owner_id)
        {
            // Ids of 0 or less leave owner as it was.
            if (owner_id > 0)
            {
                this.owner = PhotonView.Find(owner_id).gameObject;
            }
        }
        public UnityEngine.Transform GetOwner()
        {
            if (this.owner != null)
            {
                return this.owner.transform;
            }
            return null;
        }
        public void SetSpeedVec(Vector2 spd_vec)
        {
            // The Vector2 is stored with z equal to 0. Calling this before Start stops Start from
            // replacing the vector.
            this.speed_vec = spd_vec;
        }
    }
}

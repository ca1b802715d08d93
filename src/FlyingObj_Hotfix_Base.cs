/*
 * Passes every overridden FlyingObj method straight through to FlyingObj, so behaviour is
 * unchanged. Because FlyingObj.Update is empty, this Update moves nothing until a subclass calls
 * NormalFlying or FollowingFlying. It adds empty virtual Awake, OnDestroy and AnimEvent hooks that
 * numbered subclasses can fill.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Solvenex
{
    public class FlyingObj_Hotfix_Base : FlyingObj
    {
        /// <summary>
        /// Unity runs Awake before Start, so an override here can set up the velocity or direction
        /// that Start will use.
        /// </summary>
        protected virtual void Awake()
        {
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Forwarding keeps isHit being set on contact. An override without base would drop that.
        /// </summary>
        protected override void attackCollided()
        {
            base.attackCollided();
        }

        protected override void collideWall(DIR collide_dir)
        {
            base.collideWall(collide_dir);
        }

        public override void ExtraObjGenerator(Transform generator)
        {
            base.ExtraObjGenerator(generator);
        }

        protected override void FollowingFlying()
        {
            base.FollowingFlying();
        }

        public override void MsgIsFollowing(bool isFollowing)
        {
            base.MsgIsFollowing(isFollowing);
        }

        public override void MsgSetupAttackPos(Vector3 pos)
        {
            base.MsgSetupAttackPos(pos);
        }

        public override void MsgSetupAttackTarget(int netId)
        {
            base.MsgSetupAttackTarget(netId);
        }

        protected override void NormalFlying()
        {
            base.NormalFlying();
        }

        public override void SetFlyDir(float angle)
        {
            base.SetFlyDir(angle);
        }

        /// <summary>
        /// None of the AnimEvent hooks is called from this class; each ignores its string argument
        /// until a subclass overrides it.
        /// </summary>
        public virtual void AnimEvent_1(string data)
        {
        }

        public virtual void AnimEvent_2(string data)
        {
        }

        public virtual void AnimEvent_3(string data)
        {
        }

        public virtual void AnimEvent_4(string data)
        {
        }

        public virtual void AnimEvent_5(string data)
        {
        }
    }
}

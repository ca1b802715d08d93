/*
 * Keeps a 2D game object's position, facing and a few shared values in step between the owning
 * client and its copies on other clients. It also moves, flashes, fades and removes the object
 * locally. Each frame Update first refreshes the body size, then either copies the owner's
 * transform into entity_state or, on other clients, eases the transform toward the state received
 * in OnPhotonSerializeView, and finally applies UpdateMove. Callers fill moveHandler during the
 * frame, and UpdateMove consumes and clears it, so input must be set again every frame before
 * Update runs. Timers set through the sync properties pause or switch the position smoothing for a
 * while, and Update counts them down.
 */
using System.Collections;
using System.Collections.Generic;
using Hunter.Pun;
using System;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Base component for objects that may or may not carry a PhotonView; isHasPun, set in Awake,
    /// records which, and the network paths check it before touching photonView.
    /// </summary>
    public class Entity : Photon.MonoBehaviour, IPunObservable
    {
        /// <summary>
        /// When true, Start adds a SortingObj component if the object has none yet.
        /// </summary>
        public bool isNeedSorting = true;
        /// <summary>
        /// Copied onto the SortingObj only when Start creates it; a SortingObj that already exists
        /// does not receive this value.
        /// </summary>
        public bool isSortingComplex;
        /// <summary>
        /// Object whose position drives sorting and the IsInCamera test; Start and IsInCamera fall
        /// back to this entity's own object when it is unassigned.
        /// </summary>
        public GameObject sortingObject;

        /// <summary>
        /// Taken from DDSystem.Instance in Awake; OnPhotonSerializeView looks it up again by scene
        /// object name while it is still null.
        /// </summary>
        protected DDSystem ddSystem;

        /// <summary>
        /// Child named noumenon, found in Start; its collider gives the body height and its local y
        /// is stored in the shared state as noumenon_y.
        /// </summary>
        protected Transform m_NoumenonTransform;
        protected BoxCollider2D m_bodyCollider;
        /// <summary>
        /// Set in Start when the entity has more than five children, which makes IsInCamera report
        /// true without checking the camera.
        /// </summary>
        private bool isMustSorting;
        public BoxCollider2D BodyCollider
        { get { return m_bodyCollider; } }
        public Transform NoumenonTransform
        { get { return m_NoumenonTransform; } }

        /// <summary>
        /// Child named shadow; the width and height of its collider give BodySize x and z.
        /// </summary>
        protected Transform m_shadowTransform;
        protected BoxCollider2D m_shadowCollider;
        public BoxCollider2D ShadowCollider
        { get { return m_shadowCollider; } }
        public Transform ShadowTransform
        { get { return m_shadowTransform; } }

        /// <summary>
        /// x is the shadow collider width, y is the height from the root position up to the top of
        /// the body collider, and z is the shadow collider height; a part whose collider is missing
        /// keeps its earlier value, zero at first.
        /// </summary>
        protected Vector3 m_bodySize;
        public Vector3 BodySize
        {
            get { return m_bodySize; }
        }

        /// <summary>
        /// True only for Creature entities that have both colliders; those refresh BodySize every
        /// frame, while others keep the values measured once in Start.
        /// </summary>
        private bool isNeedUpdateBodySize = false;

        /// <summary>
        /// Local position of the noumenon child as read in Start, before any later movement of that
        /// child.
        /// </summary>
        private Vector3 m_noumenon_originLocalPos;
        public Vector3 M_noumenon_originLocalPos
        {
            get { return m_noumenon_originLocalPos; }
        }

        /// <summary>
        /// True when Awake found a PhotonView; every network send and all handling of remote
        /// positions depend on it.
        /// </summary>
        [System.NonSerialized]
        public bool isHasPun = false;

        [System.NonSerialized]
        public bool isSyncNoumenon_y = true;

        /// <summary>
        /// Networked snapshot of this entity: position, facing, speed, timestamp and shared values.
        /// Awake replaces it with a fresh instance.
        /// </summary>
        public EntityStatePun entity_state;

        /// <summary>
        /// Movement request for the current frame; UpdateMove applies it, then clears the offsets
        /// and the turn flag.
        /// </summary>
        public MoveHandler moveHandler;

        /// <summary>
        /// Receives a change that an owner made through one of the syncing properties and applies
        /// it by attribute index; a disabled component drops the change.
        /// </summary>
        [PunRPC]
        protected void RpcSetEntityState(int attr_index, object value)
        {
            if (!enabled)
            {
                return;
            }
			
            Debug.Log("RpcSetEntityState " + attr_index + " " + value);
            entity_state.SetAttributeByIndex(attr_index, value);
        }
        /// <summary>
        /// An entity without a PhotonView counts as owned, so local-only entities take every owner
        /// path. A networked entity whose view is inactive counts as not owned.
        /// </summary>
        public bool IsOwner
        {
            get
            {
                if (photonView != null)
                {
                    if (photonView.isActived)
                    {
                        return photonView.isMine;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Shared random seed. The setter writes locally first, and only a networked owner
        /// broadcasts, so a non-owner's assignment stays local. Start gives the owner a nonzero
        /// seed, and zero is kept to mean unset.
        /// </summary>
        public int Sync_Seed
        {
            get
            {
                return entity_state.sync_seed;
            }
            set
            {
                entity_state.sync_seed = value;
                if (IsOwner && isHasPun)
                {
                    this.photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("sync_seed"), value);
                }
            }
        }


        /// <summary>
        /// Returns the view id; with no PhotonView it logs an error and returns -1, so callers must
        /// handle -1.
        /// </summary>
        public int NetId
        {
            get
            {
                if (photonView != null)
                {
                    return photonView.viewID;
                }
                else
                {
                    Debug.LogError("Get NetId in empty photonview.");
                    return -1;
                }
            }
        }

        /// <summary>
        /// Uses the same write-then-broadcast pattern as Sync_Seed, as do the two properties below
        /// it. The name string passed to GetAttributeIndex picks the index that the receiving
        /// RpcSetEntityState uses.
        /// </summary>
        public int ExtraObj_Attack_id
        {
            get
            {
                return entity_state.extraObj_attack_id;
            }
            set
            {
                entity_state.extraObj_attack_id = value;
                if (IsOwner && isHasPun)
                {
                    this.photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_attack_id"), value);
                }
            }
        }
        public Vector3 ExtraObj_Attack_pos
        {
            get
            {
                return entity_state.extraObj_attack_pos;
            }
            set
            {
                entity_state.extraObj_attack_pos = value;
                if (IsOwner && isHasPun)
                {
                    this.photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_attack_pos"), value);
                }
            }
        }
        public bool ExtraObj_isFollow
        {
            get
            {
                return entity_state.extraObj_isFollow;
            }
            set
            {
                entity_state.extraObj_isFollow = value;
                if (IsOwner && isHasPun)
                {
                    this.photonView.RPC("RpcSetEntityState", PhotonTargets.Others, entity_state.GetAttributeIndex("extraObj_isFollow"), value);
                }
            }
        }

        private bool isChapterEntity;
        /// <summary>
        /// Setting this to true first turns position sync off and then locks IsSyncPos,
        /// IsSyncPosUsingLerp and both reset timers, because each of those setters returns early
        /// while the flag is set. IsSyncPos is assigned before the flag changes, so setting false
        /// after an earlier true leaves isSyncPos false.
        /// </summary>
        public bool IsChapterEntity
        {
            get { return isChapterEntity; }
            set
            {
                IsSyncPos = !value;
                isChapterEntity = value;
            }
        }

        /// <summary>
        /// When false, a non-owner copy stops moving its transform toward received positions.
        /// Update turns it back on when resetSyncPosTimer runs out.
        /// </summary>
        private bool isSyncPos = true;
        public bool IsSyncPos
        {
            get { return isSyncPos; }
            set
            {
                if (isChapterEntity)
                {
                    return;
                }
                isSyncPos = value;
            }
        }

        /// <summary>
        /// Chooses between easing toward the received position and snapping straight to it in
        /// SyncPos.
        /// </summary>
        private bool isSyncPosUsingLerp;
        public bool IsSyncPosUsingLerp
        {
            get { return isSyncPosUsingLerp; }
            set
            {
                if (isChapterEntity)
                {
                    return;
                }
                isSyncPosUsingLerp = value;
            }
        }

        /// <summary>
        /// Time left before lerp smoothing resumes. It starts at 0.2 s, so a fresh non-owner copy
        /// snaps to received positions for its first 0.2 s.
        /// </summary>
        private float resetSyncPosUsingLerpTimer = 0.2f;
        public float ResetSyncPosUsingLerpTimer
        {
            get { return resetSyncPosUsingLerpTimer; }
            // A positive value switches to snapping until Update counts the timer down; zero or
            // less turns lerp on at once.
            set
            {
                if (isChapterEntity)
                {
                    return;
                }
                if (value > 0)
                {
                    isSyncPosUsingLerp = false;
                }
                else
                {
                    isSyncPosUsingLerp = true;
                }
                resetSyncPosUsingLerpTimer = value;
            }
        }

        private float resetSyncPosTimer;
        /// <summary>
        /// Pauses position sync for the given number of seconds; zero or less resumes it at once. A
        /// pause shorter than one second is lengthened by the owner's average packet interval from
        /// the DDSystem recorder, with the added time capped at 0.3 s. For example, 0.5 s with a
        /// 0.1 s average becomes 0.6 s, and with a 0.5 s average it becomes 0.8 s.
        /// </summary>
        public float ResetSyncPosTimer
        {
            set
            {
                if (isChapterEntity)
                {
                    return;
                }
                if (value > 0)
                {
                    isSyncPos = false;
                }
                else
                {
                    isSyncPos = true;
                }

                if(value > 0 && value < 1 && DDSystem.Instance != null && photonView != null)//时长小于1s时，根据包间隔时间自动补偿
                {
                    MyPhotonNetRecorder playerRecoder = DDSystem.Instance.GetSpecificRecorder(photonView.ownerId);
                    if(playerRecoder != null)
                    {
                        value += UnityEngine.Mathf.Min(playerRecoder.GetAverageNetInterval(), 300f / 1000f);//不能补偿超过0.3s
                    }
                }
                resetSyncPosTimer = value;
            }
        }

        /// <summary>
        /// Multiplier on syncNoumenonPosLerpFactor in SyncPos. After
        /// SyncPosLerpFactor_Increasing_Duration is set, it rises quadratically from 0 to 2, then
        /// eases back down to 1 over one second.
        /// </summary>
        protected float syncPosLerpFactor = 1;
        protected const float syncPosLerpFacotr_max = 2;

        /// <summary>
        /// Base lerp rate per second toward the received position. With the multiplier at 1 and a
        /// 0.016 s frame, SyncPos closes 13 × 0.016 ≈ 21% of the gap that frame.
        /// </summary>
        protected float syncNoumenonPosLerpFactor = 13;
        public float SyncNoumenonPosLerpFactor
        {
            set { syncNoumenonPosLerpFactor = value; }
            get { return syncNoumenonPosLerpFactor; }
        }
        private float syncPosLerpFactor_increasing_timer = 0;
        private float syncPosLerpFactor_increasing_duration;

        protected const float syncPosLerpFacotr_decreasing_max = 1;
        private float syncPosLerpFactor_decreasing_timer = 0;

        /// <summary>
        /// Restarts the catch-up curve: the factor goes to 0, the duration is clamped to [1, 5]
        /// seconds, and the falling phase is given a duration of -1 so it cannot run until the rise
        /// ends. With a duration of 2, the factor is 2 × (1/2)² = 0.5 after one second and 2 after
        /// two.
        /// </summary>
        public float SyncPosLerpFactor_Increasing_Duration
        {
            set
            {
                syncPosLerpFactor = 0;
                syncPosLerpFactor_increasing_timer = 0;
                syncPosLerpFactor_decreasing_duration = -1;
                if (value < 1)
                {
                    syncPosLerpFactor_increasing_duration = 1;
                }
                else if (value > 5)
                {
                    syncPosLerpFactor_increasing_duration = 5;
                }
                else
                {
                    syncPosLerpFactor_increasing_duration = value;
                }
            }
        }
        private float syncPosLerpFactor_decreasing_duration;
        private float syncPosLerpFactor_decreasing_waitTimer = 0;
        /// <summary>
        /// Starts the fall from 2 toward 1, with the duration clamped to [1, 5]. Update sets it to
        /// 1 when the rise completes.
        /// </summary>
        protected float SyncPosLerpFactor_Decreasing_Duration
        {
            set
            {
                syncPosLerpFactor_decreasing_waitTimer = 1f;
                syncPosLerpFactor_decreasing_timer = 0;
                if (value < 1)
                {
                    syncPosLerpFactor_decreasing_duration = 1;
                }
                else if (value > 5)
                {
                    syncPosLerpFactor_decreasing_duration = 5;
                }
                else
                {
                    syncPosLerpFactor_decreasing_duration = value;
                }
            }
        }

        protected int isGetNewData = 0;
        /// <summary>
        /// One received sample: position, network time and, optionally, speed. These samples fill
        /// the queue of older network positions.
        /// </summary>
        protected class EstimateSpeedData
        {
            public double time;
            public Vector3 position;
            public Vector2 speed;

            public EstimateSpeedData(Vector3 position, double time)
            {
                this.position = position;
                this.time = time;
            }
            public EstimateSpeedData(Vector3 position, double time, Vector2 speed)
            {
                this.position = position;
                this.time = time;
                this.speed = speed;
            }
        }
        protected float m_max_Estimatespeed = 7;
        /// <summary>
        /// The setter remembers the previous value so that ResetMaxEstimatespeed can restore it.
        /// Only one level is kept, so after two sets in a row the first value is lost. Start also
        /// copies the current maximum into the saved value.
        /// </summary>
        public float MaxEstimatespeed
        {
            get { return m_max_Estimatespeed; }
            set
            {
                m_old_max_Estimatespeed = m_max_Estimatespeed;
                m_max_Estimatespeed = value;
            }
        }
        protected float m_old_max_Estimatespeed = 7;
        public void ResetMaxEstimatespeed()
        {
            m_max_Estimatespeed = m_old_max_Estimatespeed;
        }
        /// <summary>
        /// Older received samples, oldest at the front. SyncPos empties the queue whenever it snaps
        /// across a gap larger than 10 units.
        /// </summary>
        protected Queue<EstimateSpeedData> m_OldNetworkPositions = new Queue<EstimateSpeedData>();
        protected int m_OldNetworkPositions_size = 2;
        /// <summary>
        /// Returns the front of the queue; when the queue is empty it builds a sample from the
        /// current entity_state, so callers always get a value.
        /// </summary>
        protected EstimateSpeedData GetOldestStoredNetworkPosition()
        {
            EstimateSpeedData result = new EstimateSpeedData(entity_state.ent_pos, entity_state.time, entity_state.ent_speed);
            if (m_OldNetworkPositions.Count > 0)
            {
                result = m_OldNetworkPositions.Peek();
            }
            return result;
        }

        private float oldEstimateSpeed;//上一次的位移速度

        /// <summary>
        /// Sums the speeds of all stored samples and divides by the number of samples.
        /// </summary>
        protected Vector2 GetAverageNetworkSpeed()
        {
            Vector2 avg_speed = Vector2.zero;
            foreach (EstimateSpeedData estimate in m_OldNetworkPositions)
            {
                avg_speed += estimate.speed;
            }
            avg_speed /= m_OldNetworkPositions.Count;
            return avg_speed;
        }

        /// <summary>
        /// Ramp for the extrapolation offset. After ExtrapolatedPosition_Duration is set, Update
        /// raises the factor from 0 to m_extrapolatedPosition_MaxFactor along (timer / duration)².
        /// </summary>
        private float m_extrapolatedPosition_timer;
        private float m_extrapolatedPosition_duration;
        private float m_extrapolatedPositionFactor = 1;
        private float m_extrapolatedPosition_MaxFactor = 1;

        /// <summary>
        /// A duration of zero or less leaves the factor at 0, because the ramp in Update only runs
        /// while the timer is below the duration. A duration of 1 gives 0.25 after half a second.
        /// </summary>
        public float ExtrapolatedPosition_Duration
        {
            set
            {
                m_extrapolatedPositionFactor = 0;
                m_extrapolatedPosition_timer = 0;
                m_extrapolatedPosition_duration = value;
            }
        }

        private float m_extraEstimateFactor_basedOnPing = 1;

        /// <summary>
        /// Predicts how far the entity has moved since the state's timestamp, using the shared
        /// speed. Elapsed time is floored at one send interval: at 10 sends per second, anything
        /// under 0.1 s counts as 0.1 s. Only a Creature gets a nonzero offset. With speed (5, 2)
        /// over 0.1 s, the raw offset is (0.5, 0.12) after the y factor, which is then scaled by
        /// the ramp factor and the ping factor.
        /// </summary>
        public Vector3 GetExtrapolatedPositionOffset()
        {
            float timepassed = (float)(PhotonNetwork.time - entity_state.time);
            int normalSendRate = photonView.isQuickSerialize ? PhotonNetwork.sendRateOnQuickSerialize : PhotonNetwork.sendRateOnSerialize;

            if (timepassed < 1f / normalSendRate)
            {
                timepassed = 1f / normalSendRate;
            }

            Vector3 extraEstimatePos = Vector3.zero;

            if (this is Creature)
            {
                Vector3 extrapolatedPosition = (Vector3)entity_state.ent_speed * timepassed;
                extrapolatedPosition.y *= 0.6f;
                UpdateExtraEstimateFactorBasedOnPing();
                extraEstimatePos = extrapolatedPosition * m_extrapolatedPositionFactor * m_extraEstimateFactor_basedOnPing;
            }
            if (timepassed > (normalSendRate + PhotonNetwork.GetPing()) * 3)
            {
                extraEstimatePos = extraEstimatePos * 0.8f;
            }
            return extraEstimatePos;
        }

        /// <summary>
        /// Maps ping to a prediction weight that falls as ping grows. It is 1 below 40 ms, then
        /// follows straight segments that meet at 0.6 (100), 0.4 (200), 0.3 (300), 0.2 (400) and
        /// 0.1 (500), and stays 0.1 beyond that. Ping 70 gives 0.6 + 0.4 × 30 / 60 = 0.8; ping 150
        /// gives 0.4 + 0.2 × 50 / 100 = 0.5.
        /// </summary>
        private void UpdateExtraEstimateFactorBasedOnPing()
        {
            int ping = PhotonNetwork.GetPing();
            if (ping < 40)
            {
                m_extraEstimateFactor_basedOnPing = 1;
            }
            else if (ping < 100)
            {
                m_extraEstimateFactor_basedOnPing = 0.6f + 0.4f * (100 - ping) / (100 - 40);
            }
            else if (ping < 200)//[100 200)
            {
                m_extraEstimateFactor_basedOnPing = 0.4f + 0.2f * (200 - ping) / (200 - 100);
            }
            else if (ping < 300)//[200 300)
            {
                m_extraEstimateFactor_basedOnPing = 0.3f + 0.1f * (300 - ping) / (300 - 200);
            }
            else if (ping < 400)//[300 400)
            {
                m_extraEstimateFactor_basedOnPing = 0.2f + 0.1f * (400 - ping) / (400 - 300);
            }
            else if (ping < 500)//[400 500)
            {
                m_extraEstimateFactor_basedOnPing = 0.1f + 0.1f * (500 - ping) / (500 - 400);
            }
            else
            {
                m_extraEstimateFactor_basedOnPing = 0.1f;
            }
        }

        public virtual int SelfPing
        {
            get { return 0; }
        }

        /// <summary>
        /// Updates the lower x bound of entry 1 in the view's compression list from DDSystem. It
        /// does nothing when there is no view, no list, or fewer than two entries.
        /// </summary>
        public virtual void ResetPostionMin()
        {
            if (photonView == null)
            {
                return;
            }
            if (photonView.CompressInfoList == null)
            {
                return;
            }
            if (photonView.CompressInfoList.Count > 1)
            {
                ((CompressVectorInfo)photonView.CompressInfoList[1]).ResetMinX(ddSystem.PositionMinXValue);
            }
        }

        /// <summary>
        /// Counterpart of ResetPostionMin for the upper x bound, with the same guards.
        /// </summary>
        public virtual void ResetPostionMax()
        {
            if (photonView == null)
            {
                return;
            }
            if (photonView.CompressInfoList == null)
            {
                return;
            }
            if (photonView.CompressInfoList.Count > 1)
            {
                ((CompressVectorInfo)photonView.CompressInfoList[1]).ResetMaxX(ddSystem.PositionMaxXValue);
            }
        }

        protected double m_LastSerializeTime;

        /// <summary>
        /// Writes facing and position on the sending side and reads them back in the same order on
        /// receiving copies, so the read order must stay matched to the write order. Each SendNext
        /// passes a value range: facing in [-1, 1]; x within DDSystem's position bounds, or [-60,
        /// 60] when there is no DDSystem; y in [-30, 30].
        /// </summary>
        public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Looks up the object named system while ddSystem is still null, so the position
            // bounds below can come from it.
            if (ddSystem == null)
            {
                GameObject ddSys_obj = GameObject.Find("system");
                if (ddSys_obj != null)
                {
                    ddSystem = ddSys_obj.GetComponent<DDSystem>();
                }
            }

            if (entity_state != null)
            {
                if (stream.isWriting)
                {
                    stream.SendNext(entity_state.rootDir, -1, 1, 1f);
                    stream.SendNext((Vector2)entity_state.ent_pos,
                        ddSystem == null ? -60 : ddSystem.PositionMinXValue,
                        ddSystem == null ? 60 : ddSystem.PositionMaxXValue,
                        0.03f, -30, 30, 0.03f);
                }
                else
                {
                    entity_state.rootDir = (int)stream.ReceiveNext();
                    // A Vector2 widened to Vector3 has z 0, so the stored position carries z 0;
                    // SyncPos keeps the transform's own z only when it lerps.
                    Vector3 receivedPos = (Vector2)stream.ReceiveNext();
                    entity_state.ent_pos = receivedPos;
                }
            }
        }

        /// <summary>
        /// Adds this component to the PhotonView's observed list so Photon calls
        /// OnPhotonSerializeView on it, removing a null slot first. It also creates new state and
        /// move objects, replacing any set earlier.
        /// </summary>
        protected virtual void Awake()
        {
            if (photonView != null)
            {
                isHasPun = true;
                if (photonView.ObservedComponents.Contains(this) == false)
                {
                    photonView.ObservedComponents.Remove(null);
                    photonView.ObservedComponents.Add(this);
                }
            }
            else
            {
                isHasPun = false;
            }
            entity_state = new EntityStatePun();
            moveHandler = new MoveHandler();
            moveHandler.reset();
            ddSystem = DDSystem.Instance;
        }

        protected virtual void Start()
        {
            // Removes the suffix Unity adds to instantiated copies, so the name matches the
            // prefab's name.
            transform.name = transform.name.Replace("(Clone)", string.Empty);
            #region 决定是否需要层次
            if (null == sortingObject)
            {
                sortingObject = gameObject;
            }
            #endregion

            // Children are found by name; a missing noumenon or shadow leaves the matching
            // collider and BodySize parts unset.
            m_NoumenonTransform = transform.Find("noumenon");
            if (null != m_NoumenonTransform)
            {
                //记录本地原始位置
                m_noumenon_originLocalPos = m_NoumenonTransform.localPosition;

                m_bodyCollider = m_NoumenonTransform.GetComponent<BoxCollider2D>();
                if (null != m_bodyCollider)
                {
                    // Height runs from the root position to the top of the collider: a root at y 2
                    // and a collider top at 3.5 give 1.5.
                    m_bodySize.y = m_bodyCollider.bounds.max.y - transform.position.y;
                }
            }
            m_shadowTransform = transform.Find("shadow");
            if (null != m_shadowTransform)
            {
                m_shadowCollider = m_shadowTransform.GetComponent<BoxCollider2D>();
                if (null != m_shadowCollider)
                {
                    m_bodySize.x = m_shadowCollider.bounds.size.x;
                    m_bodySize.z = m_shadowCollider.bounds.size.y;
                }
            }

            if (this is Creature)
            {
                isNeedUpdateBodySize = true;
                if (m_bodyCollider == null || m_shadowCollider == null)
                {
                    isNeedUpdateBodySize = false;
                }
            }
            else
            {
                isNeedUpdateBodySize = false;
            }
            
            if (transform.childCount > 5)
            {
                isMustSorting = true;
            }

            #region 强制重置一些东西,会影响非同步角色的
            // Networked entities get zero rotation, and a negative z scale is turned into a flip
            // on x, since facing is read from the sign of x. For example, scale (2, 1, -1) becomes
            // (-2, 1, 1).
            if (isHasPun)
            {
                Vector3 ls = transform.localScale;
                Quaternion q = Quaternion.Euler(new Vector3(0, 0, 0));
                transform.localRotation = q;
                if (ls.z < 0)
                {
                    ls.z = 1;
                    ls.x *= -1;
                    transform.localScale = ls;
                }
            }
            #endregion
            #region 初始化当前实体的一些数据,需要同步的
            if (isHasPun)
            {
                if (IsOwner)
                {
                    // Random.Range with ints excludes its upper bound. Zero is replaced by -1
                    // because a zero seed means unset in the check below, and a seed that is
                    // already set is kept.
                    int temp_sync_seed = UnityEngine.Random.Range(-2147483647, 2147483646);
                    if (temp_sync_seed == 0)
                    {
                        temp_sync_seed = -1;
                    }

                    if (Sync_Seed == 0)
                    {
                        Sync_Seed = temp_sync_seed;
                    }
                }

                // Facing comes from the sign of the x scale, with zero counting as right.
                if (transform.localScale.x >= 0)
                {
                    entity_state.rootDir = 1;
                }
                else
                {
                    entity_state.rootDir = -1;
                }

                // noumenon_y is recorded only when the child exists; otherwise a warning names the
                // entity.
                if (m_NoumenonTransform != null)
                {
                    entity_state.noumenon_y = m_NoumenonTransform.localPosition.y;
                }
                else
                {
                    Debug.LogWarning(" this bolt has no noumenon " + transform.name);
                }
                entity_state.ent_pos = transform.position;
            }
            #endregion

            m_old_max_Estimatespeed = m_max_Estimatespeed;

            // At most one SortingObj is added here; an existing one is left untouched.
            if (isNeedSorting && gameObject.GetComponent<SortingObj>() == null)
            {
                SortingObj sortingObj = gameObject.AddComponent<SortingObj>();
                if (isSortingComplex)
                {
                    sortingObj.isSortingComplex = true;
                }
                if (sortingObject != null && sortingObject != gameObject)
                {
                    sortingObj.sortingObject = sortingObject;
                }
            }
        }

        /// <summary>
        /// UpdateMove runs for every entity, networked or not, after the sync work.
        /// </summary>
        protected virtual void Update()
        {
            if (isNeedUpdateBodySize)
            {
                if (null != m_NoumenonTransform)
                {
                    if (m_bodyCollider == null)
                    {
                        m_bodyCollider = m_NoumenonTransform.GetComponent<BoxCollider2D>();
                    }

                    if (null != m_bodyCollider)
                    {
                        m_bodySize.y = m_bodyCollider.bounds.max.y - transform.position.y;
                    }
                }
                if (null != m_shadowTransform)
                {
                    if (m_shadowCollider == null)
                    {
                        m_shadowCollider = m_shadowTransform.GetComponent<BoxCollider2D>();
                    }
                    if (null != m_shadowCollider)
                    {
                        m_bodySize.x = m_shadowCollider.bounds.size.x;
                        m_bodySize.z = m_shadowCollider.bounds.size.y;
                    }
                }
            }
            // Both branches need an active view, so an entity whose view exists but is inactive
            // only refreshes its body size and moves locally.
            if (isHasPun && photonView.isActived)
            {
                if (IsOwner)
                {
                    #region 可同步的状态 只有摄像头所指向的对象才更新
                    // The owner copies its transform into the state every frame;
                    // OnPhotonSerializeView sends these values.
                    if (entity_state.ent_pos != transform.position)
                    {
                        entity_state.ent_pos = transform.position;
                    }
                    // rootDir follows the sign of the x scale. A zero x scale leaves a nonzero
                    // rootDir alone and turns a zero rootDir into -1.
                    if (transform.localScale.x > 0 && entity_state.rootDir < 0)
                    {
                        entity_state.rootDir = 1;
                    }
                    else if (transform.localScale.x < 0 && entity_state.rootDir > 0)
                    {
                        entity_state.rootDir = -1;
                    }
                    else if (entity_state.rootDir == 0)
                    {
                        entity_state.rootDir = (transform.localScale.x > 0) ? 1 : -1;
                    }
                    #endregion
                }
                else
                {
                    #region 非同步位置的控制以及快速重新获得同步和平滑重新获得位置信息
                    // These countdowns run only on non-owner copies; when each one reaches zero it
                    // turns lerp or sync back on.
                    if (resetSyncPosUsingLerpTimer > 0)
                    {
                        resetSyncPosUsingLerpTimer -= Time.deltaTime;
                        if (resetSyncPosUsingLerpTimer <= 0)
                        {
                            isSyncPosUsingLerp = true;
                        }
                    }
                    if (resetSyncPosTimer > 0)
                    {
                        resetSyncPosTimer -= Time.deltaTime;
                        if (resetSyncPosTimer <= 0)
                        {
                            isSyncPos = true;
                        }
                    }
                    #endregion

                    if (isSyncPos)
                    {
                        #region SyncPos插值因子处理
                        // When the rising timer passes its duration, it is clamped and the fall is
                        // started, so the block below takes over in the same frame and the factor
                        // moves from 2 down toward 1.
                        if (syncPosLerpFactor_increasing_timer < syncPosLerpFactor_increasing_duration)
                        {
                            syncPosLerpFactor_increasing_timer += Time.deltaTime;
                            if (syncPosLerpFactor_increasing_timer > syncPosLerpFactor_increasing_duration)
                            {
                                SyncPosLerpFactor_Decreasing_Duration = 1;
                                syncPosLerpFactor_increasing_timer = syncPosLerpFactor_increasing_duration;
                            }
                            syncPosLerpFactor = syncPosLerpFacotr_max * Mathf.Pow(syncPosLerpFactor_increasing_timer / syncPosLerpFactor_increasing_duration, 2f);
                        }
                        if (syncPosLerpFactor_decreasing_timer < syncPosLerpFactor_decreasing_duration)
                        {
                            syncPosLerpFactor_decreasing_timer += Time.deltaTime;
                            if (syncPosLerpFactor_decreasing_timer > syncPosLerpFactor_decreasing_duration)
                            {
                                syncPosLerpFactor_decreasing_timer = syncPosLerpFactor_decreasing_duration;
                            }
                            // The fall starts at cos 0 + 1 = 2, is about 1.71 halfway at cos(π/4)
                            // + 1, and ends at 1, where the factor then stays.
                            syncPosLerpFactor = syncPosLerpFacotr_decreasing_max * Mathf.Cos((syncPosLerpFactor_decreasing_timer / syncPosLerpFactor_decreasing_duration) * Mathf.PI / 2) + 1;
                        }
                        if (m_extrapolatedPosition_timer < m_extrapolatedPosition_duration)
                        {
                            m_extrapolatedPosition_timer += Time.deltaTime;
                            if (m_extrapolatedPosition_timer > m_extrapolatedPosition_duration)
                            {
                                m_extrapolatedPosition_timer = m_extrapolatedPosition_duration;
                            }
                            m_extrapolatedPositionFactor = m_extrapolatedPosition_MaxFactor * Mathf.Pow(m_extrapolatedPosition_timer / m_extrapolatedPosition_duration, 2);
                        }
                        #endregion
                        SyncPos();
                    }
                }
            }

            UpdateMove();
        }

        /// <summary>
        /// Applies the frame's requested offsets only when movement is allowed, and always clears
        /// the request afterwards, so input given while movement is off is dropped.
        /// </summary>
        protected virtual void UpdateMove()
        {
            if (m_isCanMove)
            {
                // A blocked direction cancels only the offset component that points that way; the
                // flags stay set until moveHandler releases them.
                if (!moveHandler.canLeft && moveHandler.offset_x < 0)
                {
                    moveHandler.offset_x = 0;
                }
                else if (!moveHandler.canRight && moveHandler.offset_x > 0)
                {
                    moveHandler.offset_x = 0;
                }
                if (!moveHandler.canUp && moveHandler.offset_y > 0)
                {
                    moveHandler.offset_y = 0;
                }
                else if (!moveHandler.canDown && moveHandler.offset_y < 0)
                {
                    moveHandler.offset_y = 0;
                }
                // Horizontal speed is clamped to ±35 units per second; vertical speed has no
                // clamp.
                if (moveHandler.offset_x > 35)
                {
                    moveHandler.offset_x = 35;
                }
                if (moveHandler.offset_x < -35)
                {
                    moveHandler.offset_x = -35;
                }

                // Only the owner publishes the speed used for prediction; y is scaled by 0.6, as
                // in the position step below.
                if (IsOwner)
                {
                    entity_state.ent_speed = new Vector2(moveHandler.offset_x, moveHandler.offset_y * 0.6f);
                }

                {
                    Vector3 temp_pos = transform.localPosition;
                    float deltaTime = Time.deltaTime;
                    // A frame that took more than three times the smoothed frame time uses the
                    // smoothed time instead, so a hitch does not cause a jump: a 0.1 s frame with
                    // 0.016 s smoothed moves by 0.016 s worth. With offset_x 10 and a 0.02 s
                    // frame, x advances 0.2.
                    if (Time.deltaTime > Time.smoothDeltaTime * 3f)
                    {
                        deltaTime = Time.smoothDeltaTime;
                    }
                    temp_pos.x = temp_pos.x + moveHandler.offset_x * deltaTime;
                    temp_pos.y = temp_pos.y + moveHandler.offset_y * deltaTime * 0.6f;
                    transform.localPosition = temp_pos;
                }

                // needTurn flips the current facing, but only the owner acts on it; copies take
                // their facing from rootDir in SyncDir.
                if (moveHandler.needTurn && IsOwner)
                {
                    Vector3 temp_scale = transform.localScale;
                    temp_scale.x *= -1;
                    transform.localScale = temp_scale;
                    if (transform.localScale.x > 0)
                    {
                        changeDir(1);
                    }
                    else
                    {
                        changeDir(-1);
                    }
                }
            }

            moveHandler.reset();
        }

        /// <summary>
        /// With lerp on, a copy more than 10 units away in x and y snaps there and clears the
        /// stored samples; otherwise it moves a fraction, base rate × multiplier × deltaTime, of
        /// the gap and keeps its z. With lerp off it takes the stored position whole, z included.
        /// Facing is applied afterwards in both cases.
        /// </summary>
        protected virtual void SyncPos()
        {
            if (isSyncPosUsingLerp)
            {
                Vector3 ent_pos_temp = entity_state.ent_pos;

                if (Vector2.Distance(transform.position, entity_state.ent_pos) > 10)
                {
                    Vector3 temp_posi = entity_state.ent_pos;
                    temp_posi.z = transform.position.z;
                    transform.position = temp_posi;
                    m_OldNetworkPositions.Clear();
                }
                else
                {
                    Vector3 temp_posi = Vector2.Lerp(transform.position, entity_state.ent_pos, syncNoumenonPosLerpFactor * syncPosLerpFactor * Time.deltaTime);
                    temp_posi.z = transform.position.z;
                    transform.position = temp_posi;
                }
            }
            else
            {
                transform.position = entity_state.ent_pos;
            }

            SyncDir();
        }

        /// <summary>
        /// Flips the x scale when its sign disagrees with rootDir and resets rotation to zero; a
        /// rootDir of 0 leaves the scale alone.
        /// </summary>
        protected void SyncDir()
        {
            Vector3 dirThis = transform.localScale;
            if (dirThis.x * entity_state.rootDir < 0 && entity_state.rootDir != 0)
            {
                dirThis.x = dirThis.x * (-1);
                transform.localScale = dirThis;
                Quaternion q = Quaternion.Euler(new Vector3(0, 0, 0));
                transform.localRotation = q;
            }
        }
        /// <summary>
        /// Any positive value means right; anything else, zero included, means left. Only an owned,
        /// active view records the new facing in rootDir. The scale is set for every entity: the x
        /// magnitude is kept and z is forced to 1.
        /// </summary>
        public void changeDir(int dir)
        {
            if (dir > 0)
            {
                dir = 1;
            }
            else
            {
                dir = -1;
            }
            //dir 只能是 1 或者 -1
            if (this.isHasPun && this.photonView.isActived && IsOwner)
            {
                if (dir != entity_state.rootDir)
                {
                    entity_state.rootDir = dir;
                }
            }
            Vector3 temp = transform.localScale;

            temp.x = Mathf.Abs(temp.x) * dir;
            temp.z = 1;
            transform.localScale = temp;
        }

        /// <summary>
        /// Networked entities with an active view report the shared rootDir, which is 0 until Start
        /// or Update sets it. Other entities read the sign of the x scale, with zero counting as
        /// right.
        /// </summary>
        public int getDir()
        {
            if (isHasPun && photonView.isActived)
            {
                return entity_state.rootDir;
            }
            else
            {
                if (this.transform.localScale.x >= 0)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Set by the first DestorySelf call; later calls return at once.
        /// </summary>
        [NonSerialized]
        public bool isWatingDestroySelf = false;
        /// <summary>
        /// Stops position sync, moves the object 1000 units to the right, detaches it from its
        /// parent, then removes it after a delay in DestroyProcess. The coroutine starts only when
        /// the object is active in the hierarchy; an inactive object is moved and flagged but not
        /// removed here.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        public void DestorySelf()
        {
            if (isWatingDestroySelf)
            {
                return;
            }
            isWatingDestroySelf = true;

            IsSyncPos = false;

            Vector3 temp_pos = transform.position;
            temp_pos.x += 1000;
            transform.position = temp_pos;
            transform.parent = null;

            if (this.gameObject.activeInHierarchy)
            { 
                StartCoroutine(DestroyProcess());
            }
        }


        private bool isFadingOut = false;
        /// <summary>
        /// null == this uses Unity's overloaded comparison, which is true for a destroyed
        /// component. A frame count below 1, a fade already running, or an inactive object is
        /// ignored.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        public void FadeOut(int frame)
        {
            if (null == this || isFadingOut || frame < 1)
            {
                return;
            }
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(FadeOutProcess(frame));
            }
        }
        /// <summary>
        /// Each frame multiplies every child sprite's alpha by the fraction of frames left, so the
        /// reductions compound and alpha reaches 0 on the last frame. With 4 frames, an alpha of 1
        /// goes to 0.75, then 0.375, then about 0.09, then 0. Sprites are collected once at the
        /// start, inactive ones included, and any destroyed in the meantime are skipped.
        /// </summary>
        IEnumerator FadeOutProcess(int frame)
        {
            isFadingOut = true;
            int f = 0;
            SpriteRenderer[] childrenSprites = transform.GetComponentsInChildren<SpriteRenderer>(true);
            while (f < frame)
            {
                yield return null;
                f++;
                float currentRate = Mathf.Clamp01((frame - f) * 1.0f / frame);
                for (int a = 0; a < childrenSprites.Length; a++)
                {
                    SpriteRenderer child = childrenSprites[a];
                    if (null == child)
                    {
                        continue;
                    }
                    Color c = child.color;
                    c.a = currentRate * c.a;
                    child.color = c;
                }
            }
        }

        /// <summary>
        /// Waits for the end of the frame, then one more second for networked entities. If the view
        /// is still active and registered with the network peer, only the owner removes it, through
        /// PhotonNetwork; a non-owner does nothing here. An unregistered or inactive view, or no
        /// view at all, gets a plain local Destroy. Entities without networking wait a random 1 to
        /// 3 s first.
        /// </summary>
        IEnumerator DestroyProcess()
        {
            yield return new WaitForEndOfFrame();

            if (isHasPun)
            {
                yield return new WaitForSeconds(1f);
                if (null != photonView && photonView.isActived)
                {
                    if (PhotonNetwork.networkingPeer.IsInPhotonViewList(NetId))
                    {
                        if (this.IsOwner)
                        {
                            PhotonNetwork.Destroy(photonView);
                        }
                    }
                    else
                    {

                        Destroy(gameObject);
                    }
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Asks moveHandler to release its direction blocks at the next reset, which UpdateMove
        /// triggers at the end of the frame.
        /// </summary>
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        protected virtual void needResetDir()
        {
            moveHandler.needResetDir = true;
        }
        /// <summary>
        /// Hard values by name, for hits given in code rather than by an attack's data.
        /// </summary>
        public enum HardType
        {
            NONE = 0,
            HURT = 1,
        }

        /// <summary>
        /// Collects one frame of movement requests: offsets in units per second and a flip request.
        /// It also holds direction blocks that outlast the frame until they are explicitly
        /// released.
        /// </summary>
        public class MoveHandler
        {
            public float offset_x = 0;
            public float offset_y = 0;
            public Vector3 lastFrame_pos;
            public bool needTurn = false;

            public bool needResetDir = false;

            public bool canLeft = true;
            public bool canRight = true;
            public bool canUp = true;
            public bool canDown = true;

            public MoveHandler()
            {
            }

            /// <summary>
            /// Clears the per-frame request. Blocks are released only when needResetDir was set, so
            /// by default they persist across frames.
            /// </summary>
            public void reset()
            {
                offset_x = 0;
                offset_y = 0;
                needTurn = false;
                if (needResetDir)
                {
                    canLeft = true;
                    canRight = true;
                    canUp = true;
                    canDown = true;
                    needResetDir = false;
                }
            }

            /// <summary>
            /// Releases every block at once, without waiting for reset, and cancels any pending
            /// needResetDir.
            /// </summary>
            public void resetBlock()
            {
                canLeft = true;
                canRight = true;
                canUp = true;
                canDown = true;
                needResetDir = false;
            }
            public bool isBlock()
            {
                return (!canLeft || !canRight || !canUp || !canDown);
            }
        }

        /// <summary>
        /// Calls DestorySelf after the given delay, 2 s by default; StartCoroutine needs the object
        /// to be active for this to begin.
        /// </summary>
        public void DestroySelfDelay(float time = 2f)
        {
            StartCoroutine(DestroySelfDelayProcess(time));
        }

        IEnumerator DestroySelfDelayProcess(float time)
        {
            yield return new WaitForSeconds(time);
            DestorySelf();
        }

        /// <summary>
        /// Tests the sorting object's position against a box around the main camera, with a
        /// half-width of 2.2 times the orthographic size and a half-height of the size plus 1. With
        /// size 5, the box spans 11 units either side in x and 6 in y. Entities flagged in Start
        /// for having more than five children always count as visible.
        /// </summary>
        public bool IsInCamera()
        {
            if (isMustSorting)
            {
                return true;
            }
            else if (null == sortingObject)
            {
                sortingObject = gameObject;
            }
            Vector3 posTemp = sortingObject.transform.position;
            Vector3 cameraPosi = DDSystem.MainCamera.transform.position;
            float maxCam_orth = DDSystem.MainCamera.orthographicSize;
            float rate = 2.2f;
            float max_posi_x = maxCam_orth * rate;
            float max_y = maxCam_orth + 1;
            if (posTemp.x < (cameraPosi.x - max_posi_x)
                || posTemp.x > (cameraPosi.x + max_posi_x)
                || posTemp.y < (cameraPosi.y - max_y)
                || posTemp.y > (cameraPosi.y + max_y))
            {
                return false;
            }
            return true;
        }

        #region 被攻击闪烁
        /// <summary>
        /// Handles kept so that StopFlashing can stop the running flash and hide coroutines.
        /// </summary>
        protected IEnumerator flashingHandleIEnumerator;
        protected IEnumerator hideNoumenonIEnumerator;
        /// <summary>
        /// Starts a flash sequence and stores its handle for StopFlashing; each call overwrites the
        /// stored handle.
        /// </summary>
        public void Flashing()
        {
            flashingHandleIEnumerator = FlashingHandle();
            StartCoroutine(flashingHandleIEnumerator);
        }

        /// <summary>
        /// Runs in stages: four blinks every 0.25 s, four faster blinks every 0.2 s, a short pause
        /// that stops child particles, then a fade to transparent, after which the loop ends. A
        /// blink turns the noumenon's sprite renderers off for a few end-of-frame waits and then
        /// back on. Chests, found by their Chest component, fade only the noumenon sprite and hand
        /// the cap and shadow to HideNoumenon, so a chest needs a shadow child.
        /// </summary>
        IEnumerator FlashingHandle()
        {
            bool isChest = false;
            bool isStartHide = false;
            GameObject noumenonObj = NoumenonTransform.gameObject;
            GameObject capObj = null;
            GameObject shadowObj = null;
            if (GetComponent<Chest>())
            {
                isChest = true;
                Transform capObj_temp = transform.Find("noumenon/cap");
                if(capObj_temp != null)
                {
                    capObj = capObj_temp.gameObject;
                }
                shadowObj = ShadowTransform.gameObject;
            }
            int flashLevel = 1;//闪烁的强度
            int flashNum = 0;//闪烁次数
            // Alpha on a 0–255 scale, divided by 255 when applied.
            float flashFactor = 0xff;
            while (true)
            {
                if (flashLevel == 1)//第一轮，强度最低，闪烁间隔0.25s
                {
                    flashNum++;
                    // flashNum is counted before the check, so the stage changes on its fourth
                    // blink, which still runs, giving four blinks per stage.
                    if (flashNum >= (2 * 2))
                    {
                        flashLevel++;
                        flashNum = 0;
                    }
                    float time_span = 0.25f;
                    yield return new WaitForSeconds(time_span);//闪烁的时间间隔
                    SpriteRenderer[] renderers = noumenonObj.GetComponentsInChildren<SpriteRenderer>();//关闭渲染器达到闪烁效果
                    foreach (SpriteRenderer s in renderers)
                    {
                        s.enabled = false;
                    }
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    foreach (SpriteRenderer s in noumenonObj.GetComponentsInChildren<SpriteRenderer>())
                    {
                        s.enabled = true;
                    }
                }
                else if (flashLevel == 2)//第二轮，强度中等，闪烁间隔0.2s
                {
                    flashNum++;
                    if (flashNum >= (2 * 2))
                    {
                        flashLevel++;
                        flashNum = 0;
                    }
                    float time_span = 0.2f;
                    yield return new WaitForSeconds(time_span);//闪烁的时间间隔
                    SpriteRenderer[] renderers = noumenonObj.GetComponentsInChildren<SpriteRenderer>();//关闭渲染器达到闪烁效果
                    foreach (SpriteRenderer s in renderers)
                    {
                        s.enabled = false;
                    }
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    foreach (SpriteRenderer s in noumenonObj.GetComponentsInChildren<SpriteRenderer>())
                    {
                        s.enabled = true;
                    }
                }
                else if (flashLevel == 3)//第三轮，等待粒子效果彻底关闭，提高流畅度，0.05s时间
                {
                    yield return new WaitForSeconds(0.05f);
                    ParticleSystem[] ps_arr = GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem particle in ps_arr)
                    {
                        // Particles that live longer than 1 s get a playback speed of half their
                        // lifetime before stopping: a 4 s lifetime plays at double speed.
                        if (particle.startLifetime > 1)
                        {
                            particle.playbackSpeed = particle.startLifetime * 0.5f;
                        }
                        particle.Stop();
                    }
                    flashLevel++;
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                }
                else if (flashLevel == 4)//第四，强度大，渲染透明度逐渐变为0
                {
                    if (!isChest)
                    {
                        // Falling at 566 per second, alpha goes from 255 to 0 in about 0.45 s. The
                        // colour is set to white with that alpha, which replaces any tint.
                        flashFactor -= 566 * Time.deltaTime;
                        if (flashFactor <= 0)
                        {
                            flashFactor = 0;
                            flashLevel++;
                            // Only entities parented directly to the current stage's item or other
                            // layer remove themselves when the fade ends.
                            if (transform.parent == ddSystem.stageCtrl.cur_stage.item_layer.transform ||
                                transform.parent == ddSystem.stageCtrl.cur_stage.other_layer.transform)
                            {
                                DestorySelf();
                            }
                        }
                        SpriteRenderer[] sr = GetComponentsInChildren<SpriteRenderer>();
                        foreach (SpriteRenderer sprite in sr)
                        {
                            sprite.color = new Color(1f, 1f, 1f, flashFactor / 255f);
                        }
                    }
                    else
                    {
                        flashFactor -= 566 * Time.deltaTime;
                        if (flashFactor <= 0)
                        {
                            flashFactor = 0;
                            flashLevel++;
                        }


                        noumenonObj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, flashFactor / 255f);

                        if (!isStartHide)
                        {
                            isStartHide = true;
                            hideNoumenonIEnumerator = HideNoumenon(capObj, shadowObj);
                            StartCoroutine(hideNoumenonIEnumerator);
                        }
                    }
                    yield return new WaitForSeconds(Time.deltaTime);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Waits 0.04 s and two frame ends, then fades the cap (if any) and the shadow at the same
        /// 566 per second rate. Like the non-chest path, it removes the entity when it sits
        /// directly on the item or other layer.
        /// </summary>
        IEnumerator HideNoumenon(GameObject capObj,GameObject shadowObj)
        {
            yield return new WaitForSeconds(0.04f);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            float noumenonFactor = 255;
            while(true)
            {
                noumenonFactor -= 566 * Time.deltaTime;
                if(noumenonFactor <= 0)
                {
                    noumenonFactor = 0;
                    break;
                }

                if (capObj != null)
                {
                    capObj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, noumenonFactor / 255f);
                }
                shadowObj.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, noumenonFactor / 255f);
                yield return new WaitForSeconds(Time.deltaTime);
            }
            if (transform.parent == ddSystem.stageCtrl.cur_stage.item_layer.transform ||
                transform.parent == ddSystem.stageCtrl.cur_stage.other_layer.transform)
            {
                DestorySelf();
            }
        }

        /// <summary>
        /// Stops both coroutines and restores opaque white: on every child sprite for ordinary
        /// entities, and only on the noumenon and shadow sprites for chests.
        /// </summary>
        public void StopFlashing()
        {
            if (flashingHandleIEnumerator != null)
            {
                StopCoroutine(flashingHandleIEnumerator);
            }
            if(hideNoumenonIEnumerator != null)
            {
                StopCoroutine(hideNoumenonIEnumerator);
            }
            if(!GetComponent<Chest>())
            {
                SpriteRenderer[] sr = GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sprite in sr)
                {
                    sprite.color = Color.white;
                }
            }
            else
            {
                NoumenonTransform.GetComponent<SpriteRenderer>().color = Color.white;
                    ShadowTransform.GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
        #endregion

        protected virtual void OnDestroy()
        {

        }

        /// <summary>
        /// Blocks one direction until moveHandler's blocks are released through needResetDir or
        /// resetBlock.
        /// </summary>
        protected void unableMoveDir(DIR dir)
        {
            switch (dir)
            {
                case DIR.LEFT:
                    moveHandler.canLeft = false;
                    break;
                case DIR.RIGHT:
                    moveHandler.canRight = false;
                    break;
                case DIR.UP:
                    moveHandler.canUp = false;
                    break;
                case DIR.DOWN:
                    moveHandler.canDown = false;
                    break;
            }
        }


        /// <summary>
        /// When false, UpdateMove drops each frame's movement request without applying it,
        /// including speed publishing and turning.
        /// </summary>
        protected bool m_isCanMove = true;
        public void CanMove()
        {
            m_isCanMove = true;
        }
        public void CanNotMove()
        {
            m_isCanMove = false;
        }
    }
}

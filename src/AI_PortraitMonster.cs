/*
 * Spawns as a portrait sprite. At start, the master client decides whether it stays a plain
 * portrait or is a hidden monster, and every client applies that choice through an RPC. A monster
 * sits in the other layer until a hero enters bornRange. It then activates, waits bornActionDelay,
 * circles the target and lunges when close.
 */
using UnityEngine;

namespace Solvenex
{
	public class AI_PortraitMonster : MonsterAI {

		public Sprite[] portraitSprties;
		public SpriteRenderer portraitRender;
		public Vector2 bornRange;
		public float posY;

		public float isMonsterRate = 0.6f;  //1.0 is monster;  0.0 is portrait;
		public float bornActionDelay = 0.5f;

		float afterBornTimer = 0f;
		bool isBorn = false;

		public AI_PortraitMonster(){}

		protected override void Start () {
			base.Start ();
			this.monsterAnim.unactivated ();
			this.monster.m_isFlyingCreature = true;

			if (!PhotonNetwork.isMasterClient) {
				return;
			}

			if (!this.photonView.isActived) {
				return;
			}

			// One int carries both choices: the sprite index, plus the sprite count when the roll
			// lands above isMonsterRate. With 4 sprites and a roll of 0.8 against 0.6, index 2
			// becomes 6, meaning sprite 2 as a plain portrait.
			int param = UnityEngine.Random.Range (0, portraitSprties.Length);
			if (UnityEngine.Random.value > isMonsterRate) {
				param += portraitSprties.Length;
			}

			DDSystem.FuncRpcInt method = new DDSystem.FuncRpcInt (this.RpcInitPortait);
			this.ddSystem.CallRpcByViewID (PhotonTargets.All, method, this.photonView.viewID, param);
		}

		void RpcInitPortait(int param){
			// For a plain portrait, strip the AI and monster components. Destroy is deferred to
			// the end of the frame, so the lines below still run after Destroy(this).
			if (param >= portraitSprties.Length) {
				SortingObj sortingObj = this.gameObject.GetComponent<SortingObj> ();

				BodyCollideDetector bcd =  this.monster.GetComponentInChildren<BodyCollideDetector> ();
				if (bcd != null) {
					Destroy (bcd);
				}

				Destroy (sortingObj);
				Destroy (this.monster.monsterData);
				Destroy (this.monster);
				Destroy (this.monsterAnim);
				Destroy (this);

				// Lower posY sorts in front: posY 1.5 gives (int)(-150) * 10 + 6000 = 4500.
				this.portraitRender.sortingOrder = (int)(-this.posY * 100f) * 10 + 6000;
			}
			this.portraitRender.sprite = portraitSprties [param % portraitSprties.Length];
		}
		
		protected override void resetTarget () {
			base.resetTarget ();
			Transform new_target = MyAI.getNearestTransform (this.hero_layer.transform, this.transform, 12f);
			if (null != new_target) {
				this.attack_target = new_target;
			}
		}

		public override void StartBorn () {
			base.StartBorn ();
			this.isBorn = true;
			transform.parent = this.ddSystem.stageCtrl.cur_stage.monster_layer;
		}

		protected override void Update(){
			base.Update ();
			if (!this.isBorn) {
				transform.parent = this.ddSystem.stageCtrl.cur_stage.other_layer;
			} else {
				this.afterBornTimer += Time.deltaTime;
			}
		}

		protected override void move(){
			base.move ();

			if (!this.isBorn && diff_x_abs < this.bornRange.x && diff_y_abs < this.bornRange.y) {
				this.isBorn = true;
				ddSystem.photonView.RPC ("RpcMonsterActive", PhotonTargets.All, this.photonView.viewID);
			}
			// Nothing moves until bornActionDelay seconds after birth.
			if (this.afterBornTimer < this.bornActionDelay) {
				return;
			}

			if (this.m_moveType == MonsterMoveType.None){
				this.beginMoveAroundForTargetOneSideAnotherWay (4f, 2.7f, 0.12f);
			}
			if (this.monster.moveHandler.isBlock()) {
				this.beginMoveAroundForTargetAnotherSide (3f, 2.7f, 0.2f);
			}
		}

		protected override void attack(){
			if (!this.monster.IsAlive) {
				return;
			}

			base.attack ();
			if (this.afterBornTimer < 0.5f) {
				return;
			}
			// It lunges within 3 and when nearly level, within 0.25 vertically, then retargets its
			// movement to the far side of the target.
			if(this.dist_2_target < 3f && this.diff_y_abs < 0.25f && this.doAttack){
				this.doAttack = false;
				this.monsterAnim.attack0 ();
				if (this.diff_x * this.monster.getDir () < 0f) {
					this.monster.moveHandler.needTurn = true;
				}
				this.m_moveType = MonsterMoveType.None;
				this.beginMoveAroundForTargetAnotherSide (3f, 4f, 0.12f);
			}
			if (this.monsterAnim.isAttacking ()) {
				float tagTime = this.monsterAnim.cur_stateInfo.normalizedTime;
				// The dash covers normalized time 0.265 to 0.5, mapped to 0–1, so 0.3825 gives
				// 0.5. Only x is driven.
				if (tagTime > 0.265f && tagTime < 0.5f) {
					float tagT = (tagTime - 0.265f) / 0.235f;
					int dir = this.monster.getDir ();
					Vector3 dash = MyAI.dashX_sin_0_pi (dir, 15f, tagT);
					this.monster.moveHandler.offset_x = dash.x;
				}
			}
		}
	}
}

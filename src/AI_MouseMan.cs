/*
 * Runs a monster on the master client only. It wanders in random directions until a hero comes
 * within 5 units, then flees from that hero. After fleeing far enough, or after being stuck too
 * long, it digs in and stops its AI. A fall lifts that stop and makes it dig again.
 */
using UnityEngine;

namespace Solvenex
{
	public class AI_MouseMan : MonoBehaviour {

		DDSystem _ddSystem;
		MonsterAnim _monsterAnim;
		Monster _monster;

		Transform _target;

		bool _isFrightened = false;
		bool _isNeedDig = false;
		bool _isStopAi = false;

		float _delayStartAITimer = 1f;

		float _normalIdleTime;
		float _normalMoveTime = 2f;
		float _normalMoveDir;

		float _frightenedMoveDis;
		float _maxFrightenedMoveDis = 8f;

		float _blockTimer;
		float _maxBlockTime = 2f;


		// Use this for initialization
		void Start () {
			this._ddSystem = DDSystem.Instance;
			this._monsterAnim = base.GetComponent<MonsterAnim> ();
			this._monster = base.GetComponent<Monster> ();
			// This overrides the field's 1-second default, so the AI waits half a second after
			// every client has loaded.
			this._delayStartAITimer = 0.5f;
			this._normalIdleTime = 0f;
			this._normalMoveTime = 2f;
		}
		
		// Update is called once per frame
		void Update () {

			if (!PhotonNetwork.isMasterClient) {
				return;
			}
			
			if (!this._ddSystem.stageCtrl.isEveryClientsLoadSceneOver) {
				return;
			}
			
			if (_delayStartAITimer > 0f) {
				_delayStartAITimer -= Time.deltaTime;
				return;
			}

			// A fall clears the stop flag and queues another dig, which runs once the monster is
			// no longer fallen.
			if (this._monster.IsFellDown) {
				Debug.Log ("FellDown");
				this._isStopAi = false;
				this._isNeedDig = true;
				return;
			}

			if (this._isStopAi) {
				return;
			}

			if (this._isNeedDig) {
				this.Dig ();
				return;
			}

			if (!this._isFrightened) {
				this.NormalMove ();
			} else {
				this.FrightenedMove ();
			}
		}

		void NormalMove()
		{
			this._target = MyAI.getNearestTransform (this._ddSystem.stageCtrl.cur_stage.hero_layer, base.transform, 5f);
			if (this._target != null) {
				this._isFrightened = true;
				this._monsterAnim.discover ();
				return;
			}

			// On the first call, idle time is 0, move time is 2 and direction is 0, so it walks
			// along +x for 2 seconds before the first random roll.
			if (this._normalIdleTime > 0f) {
				this._normalIdleTime -= Time.deltaTime;
				this._monsterAnim.idle ();
				return;
			} else if (this._normalMoveTime > 0f) {
				this._normalMoveTime -= Time.deltaTime;
				bool isMove = this._monsterAnim.move ();

				if (isMove) {
					this._monster.moveHandler.offset_x = this._monster.MoveSpeed * Mathf.Cos (this._normalMoveDir);
					this._monster.moveHandler.offset_y = this._monster.MoveSpeed * Mathf.Sin (this._normalMoveDir);

					if (this._monster.moveHandler.offset_x * this._monster.getDir () < 0f) {
						this._monster.moveHandler.needTurn = true;
					}
				}

			} else {
				// Integer Range excludes its upper bound, giving 3–5 seconds idle and 1–3 seconds
				// moving. The direction is 0 to 3.13 radians and is negated half the time, so
				// nearly any angle.
				this._normalIdleTime = UnityEngine.Random.Range (3, 6);
				this._normalMoveTime = UnityEngine.Random.Range (1, 4);
				this._normalMoveDir = UnityEngine.Random.Range (0, 314) / 100f;

				int rand = UnityEngine.Random.Range (0, 2);
				if (rand == 0) {
					this._normalMoveDir *= (-1f);
				}
			}
		}

		void FrightenedMove()
		{
			if (this._target == null) {
				this._target = MyAI.getNearestTransform (this._ddSystem.stageCtrl.cur_stage.hero_layer, base.transform, 5f);
			}
			if (this._target == null) {
				this._isFrightened = false;
				return;
			}

			// The block timer counts only continuous blocking, since any unblocked frame resets
			// it. More than 2 seconds stuck triggers a dig.
			if (this._monster.moveHandler.isBlock ()) {
				this._blockTimer += Time.deltaTime;
				if (this._blockTimer > this._maxBlockTime) {
					Debug.Log ("Block enough");
					this._isNeedDig = true;
					return;
				}
			} else {
				this._blockTimer = 0f;
			}

			if (this._frightenedMoveDis > this._maxFrightenedMoveDis) {
				Debug.Log ("Move enough");
				this._isNeedDig = true;
				return;
			}

			bool isRun = this._monsterAnim.run ();
			if (isRun) {
				// It flees straight away from the target at three times the move speed. The
				// distance travelled counts toward the 8-unit limit.
				Vector2 dir = (this.transform.position - this._target.position).normalized;
				Vector2 velocity = this._monster.MoveSpeed * dir * 3f;

				this._frightenedMoveDis += velocity.magnitude * Time.deltaTime;

				this._monster.moveHandler.offset_x = velocity.x;
				this._monster.moveHandler.offset_y = velocity.y;

				if (this._monster.moveHandler.offset_x * this._monster.getDir () < 0f) {
					this._monster.moveHandler.needTurn = true;
				}
			}

		}

		void Dig()
		{
			Debug.Log ("Dig");
			// If the skill animation starts, the hit-hardness base takes the fell-down value and
			// the AI stops. Otherwise it idles and retries on the next frame.
			if (this._monsterAnim.skill ()) {
				this._monster.m_beAttackedHardValueBase = this._monster.m_fellDownHadValueBase;
				this._isStopAi = true;
			} else {
				this._monsterAnim.idle ();
			}
		}

	}
}

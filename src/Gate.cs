/*
 * Drives a gate through its Animator and two colliders: stageWay, enabled only once the gate is
 * open, and move_collide, which blocks movement while it is shut. Start applies the configured
 * gateType, and OpenGate, CloseGate and HasOpened then move the gate between states. OpenGate
 * saves move_collide's size and offset so that CloseGate's delayed restore can put them back.
 * IsCanOpen lets callers refuse gates that lead to the DLC layer.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
public class Gate : MonoBehaviour {
	public enum GateType
	{
		Opened,
		Closed,
		Locked,
		Closing
	};
    public DLCType dlcType;
    public StageWay stageWay;
	public GateType gateType;
	public BoxCollider2D move_collide;

	[System.NonSerialized]
	public bool isOpen;

	private Animator animator;

	private bool isInit;
	/// <summary>
	/// Seconds Update waits before finishing initialization; a Closing gate stays on its opened
	/// pose until this runs out, and then plays close.
	/// </summary>
	private float respond_time = 0.3f;

	private Vector2 oldMoveSize;
	private Vector2 oldMoveOffset;

    /// <summary>
    /// Disabled here, before any Start, so the passage stays shut until Start or HasOpened turns it
    /// on for an open gate.
    /// </summary>
    void Awake() {
        if (null != stageWay) {
            stageWay.GetComponent<Collider2D> ().enabled = false;
        }
    }

	// Use this for initialization
	void Start () {
		this.animator = this.GetComponent<Animator> ();
		if (this.gateType == GateType.Opened) {
			this.isOpen = true;
			this.animator.Play ("opened", 0, 0f);
            if (null != stageWay) {
                stageWay.GetComponent<Collider2D> ().enabled = true;
            }
			if (null != move_collide) {
				move_collide.enabled = false;
			}
		} else if (this.gateType == GateType.Closed) {
			this.isOpen = false;
			this.animator.Play ("closed", 0, 0f);
            if (null != stageWay) {
                stageWay.GetComponent<Collider2D> ().enabled = false;
            }
			if (null != move_collide) {
				move_collide.enabled = true;
			}
		} else if (this.gateType == GateType.Locked) {
			this.isOpen = false;
			this.animator.Play ("locked", 0, 0f);
			if (null != stageWay) {
				stageWay.GetComponent<Collider2D> ().enabled = false;
			}
			if (null != move_collide) {
				move_collide.enabled = true;
			}
		} else if (this.gateType == GateType.Closing) {
			this.isOpen = false;
			this.animator.Play ("opened", 0, 0f);
			if (null != stageWay) {
				stageWay.GetComponent<Collider2D> ().enabled = false;
			}

			if (null != move_collide) {
				move_collide.enabled = true;
			}
		}

		StartCoroutine (SetCollideWallDelay());
	}
	
	// Update is called once per frame
	void Update () {
		if (!isInit) {
			respond_time -= Time.deltaTime;
			if (respond_time < 0f) {
				isInit = true;
				if (gateType == GateType.Closing) {
					this.animator.Play ("close", 0, 0f);
				}
			}
		}

	}

	/// <summary>
	/// 延迟些执行将门碰撞体改成墙tag
	/// </summary>
	IEnumerator SetCollideWallDelay()
	{
		yield return new WaitForSeconds (2.0f);
		// Looks only for a direct child named moveCollider; if there is none, nothing is retagged.
		Transform moveCollider_t = transform.Find ("moveCollider");
		if (moveCollider_t != null) {
			moveCollider_t.tag = "wall";
		}
	}

	public void OpenGate()
	{
		if (this.animator == null) {
			this.animator = this.GetComponent<Animator> ();
		}
		if (!this.isOpen) {
			this.isOpen = true;
			// Size and offset are saved before the open animation so that SetOldGateSize can
			// restore them after HasOpened has shrunk and moved the collider.
			if (this.gateType == GateType.Closed || this.gateType == GateType.Closing) {
                if (null != move_collide) {
					oldMoveSize = move_collide.size;
					oldMoveOffset = move_collide.offset;
                }
				this.animator.Play ("open", 0, 0f);
			} else if (gateType == GateType.Locked) {
				this.animator.Play ("unlock", 0, 0f);
			}
		}
	}

	public void CloseGate()
	{
		if (null == this.animator) {
			this.animator = this.GetComponent<Animator> ();
		}
		if (isOpen) {
			this.isOpen = false;
			this.animator.Play ("close", 0, 0f);
			// Whatever the gate started as, after closing it behaves as Closed, so a later
			// OpenGate plays open rather than unlock.
			this.gateType = GateType.Closed;
            StartCoroutine (SetOldGateSize ());
		}
	}

	public bool IsCanOpen()
	{
		bool ret = true;

		// Only gates whose stageWay leads to the DLC layer are checked; every other gate,
		// including one with no stageWay, can open.
		if (this.stageWay != null && this.stageWay.isToDLCLayer) {
			ret = CanOpenDLCGate ();
		}

        Debug.Log("DLCGate: IsCanOpen: " + ret);
		return ret;
	}

	/// <summary>
	/// 判断当前门是否可以打开
	/// </summary>
	private bool CanOpenDLCGate()
	{
		bool ret = false;

		if (GameSettingMgr.singleton.gameType == GameType.SingleGame  ) {
			if(ContentUnlockCtrl.Instance.isCanPlayDLC)
			{
				ret = true;
			}
		} else {
			if (NetworkMgr.punGameLobbyCtrl.canPlay_dlc) {
				ret = true;
			}
		}

		return ret;
	}
    /// <summary>
    /// After half a second, re-enables move_collide and restores the saved size and offset; a value
    /// still at zero, because it was never saved, leaves the current one in place.
    /// </summary>
    IEnumerator SetOldGateSize () {
        yield return new WaitForSeconds (0.5f);
        if (null == move_collide) {
            yield break;
        }
        move_collide.enabled = true;
        if (oldMoveSize != Vector2.zero) {
            move_collide.size = oldMoveSize;
        }
        if (oldMoveOffset != Vector2.zero) {
            move_collide.offset = oldMoveOffset;
        }
    }

    /// <summary>
    /// Sets isOpen and jumps straight to the opened pose without a transition; neither collider is
    /// changed here.
    /// </summary>
    public void ToOpenedState () {
        Debug.Log ("ToOpenedState");
        if (this.animator == null) {
            this.animator = this.GetComponent<Animator> ();
        }
        if (!this.isOpen) {
            this.isOpen = true;
            if (this.gateType == GateType.Closed || this.gateType == GateType.Closing) {
                this.animator.Play ("opened", 0, 0f);
            } else if (gateType == GateType.Locked) {
                this.animator.Play ("opened", 0, 0f);
            }
        }
    }

    /// <summary>
    /// A gate that was open when disabled comes back open, with the passage enabled and
    /// move_collide off.
    /// </summary>
    void OnEnable () {
        if (isOpen) {
            this.animator.Play ("opened", 0, 0f);
            if (stageWay != null) {
                stageWay.GetComponent<Collider2D> ().enabled = true;
            }
            if (null != move_collide) {
                move_collide.enabled = false;
            }
        }
    }
    public void HasOpened()
    {
        if (!this.enabled) {
            return;
        }
        if (null != this.stageWay) {
            this.stageWay.GetComponent<Collider2D>().enabled = true;
        }

        if (null != this.move_collide) {
            // Instead of disabling move_collide, this shrinks it to 0.01 and moves it 100 units
            // away; SetOldGateSize later restores the saved values.
            this.move_collide.size = new Vector2(0.01f, 0.01f);
            this.move_collide.offset = new Vector2(100f, 100f);
        }
    }
}
}

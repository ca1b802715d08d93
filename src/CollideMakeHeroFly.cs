/*
 * Reacts when a hero's shadow enters this trigger. While the ChestKill daily task is active and
 * the parent's name does not contain goldChest, the hero gets ChestCollideDaily with this box
 * collider. Otherwise the hero is knocked back horizontally, away from this object.
 */
using UnityEngine;

namespace Solvenex
{
    public class CollideMakeHeroFly : MonoBehaviour {

        void Start()
        {

        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.attachedRigidbody == null)
            {
                return;
            }

            if (other.gameObject.CompareTag ("hero_shadow"))
			{
                bool isChest = false;
                if (transform.parent.name.Contains("goldChest"))
                {
                    isChest = true;
                }
				Hero hero_script = other.attachedRigidbody.GetComponent<Hero>();

				if(DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ChestKill) && !isChest)
				{
					BoxCollider2D box_cell = GetComponent<BoxCollider2D>();
					
					if(box_cell != null)
					{
						hero_script.ChestCollideDaily(box_cell);
					}
				}
				else
				{

					// A hero left of this object gets -1 and any other hero gets 1, and the same
					// sign sets the force vector.
					int backDirTemp = 1;
	                if (hero_script.transform.position.x < this.transform.position.x)
	                {
	                    backDirTemp = -1;
	                }

					Vector3 hitForcetDir = new Vector3(backDirTemp, 0f, 0f);
					hero_script.HardValueHandle(100,backDirTemp, hitForcetDir,0.5f,0,0.8f);
				}
            }
        }

    }
}

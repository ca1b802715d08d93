/*
 * Spawns the pig king effect half a unit in front of the owner on the temporary object layer and
 * turns it opposite to OwnerHero's facing. It then tags both the effect and its damage object
 * "mDamage_collider" and sets this object to be removed after one second.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 猪王轰
    /// </summary>
    public class Skill_PigKing_Fart : ExtraObjInNet
    {
        public GameObject pigking_effect_prefab;

        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
		
			//创建一个pig_effect
			GameObject go=GameObject.Instantiate (pigking_effect_prefab);
			go.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			go.transform.position = this.getOwner().position + new Vector3 (0.5f*getDir(),0,0); 
			//刚开始的时候就转身了，因为猪王轰延后释放了
			go.GetComponent<Entity> ().changeDir (-OwnerHero.getDir());
            go.tag = "mDamage_collider";
            go.transform.Find("noumenon/damageObject").tag = "mDamage_collider";
            destroy_timer = 1f;
        }
    }

}

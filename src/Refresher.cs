/*
 * While the owner has a weapon and a skill, gives a cd_refresh_percent chance to refill the skill
 * charge to just under maximum when it reads zero. After a refill, further refreshes are blocked
 * until check_timer passes check_timer_limit.
 */
using UnityEngine;

namespace Solvenex{
	public class Refresher : PropTreasure {
		bool check_when_usedSkill=false;
		float check_timer=0f;

		public float cd_refresh_percent=0.5f;
		public float check_timer_limit=5f;

		protected override void PickUp (){
			base.PickUp ();
			if(props.owner.refresher==null)
				props.owner.refresher = this;
		}

		void Update(){
			if(props.owner==null) return;
			if(props.owner.Weapon==null) return;
			if(props.owner.Skill==null) return;
			//判断当前是否使用了技能,且使用时间小于某个值,判断后刷新CD
			if(props.owner.Skill.CurChargeValue==0f && !check_when_usedSkill){		//在使用技能的第一帧 进行判断
				if(Random.value<cd_refresh_percent){		//概率
					Refresh_CD();
				}
			}
			//检测
			if(check_timer<=check_timer_limit){
				check_timer+=Time.deltaTime;
			}else{
				check_when_usedSkill = false ;
				check_timer = check_timer_limit;
			}
		}

		//刷新CD
		void Refresh_CD(){
			props.owner.Skill.CurChargeValue = props.owner.Skill.MaxChargeValue-0.1f;
			check_when_usedSkill = true;
			check_timer = 0;									
			GameObject effect = ddSystem.effectsMgr.getEffectByName("getRefresherEffect");
			effect.transform.SetParent(props.owner.transform.Find("noumenon/body"));
			effect.transform.position = props.owner.transform.position + new Vector3(0,0.5f,0);
		}
	}
}

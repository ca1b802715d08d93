/*
 * Gives a fading speed burst after each of the owner's attacks. PickUp subscribes to attack events
 * and attaches a trail particle effect to the owner's noumenon. It also registers that particle
 * system with the owner's ParticlePlayEvent list. Trigger plays the trail and raises
 * moveSpeed_factor, and Update takes the boost back frame by frame as timer runs down.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Fighting horn 武斗角
    /// 攻击后瞬间移动速度增加50%,持续2秒。
    /// </summary>
    public class FightingHorn : PropTreasure, Observer
    {
        public float speed_add_percent = 0.5f;
        public float duration = 2f;
        public GameObject move_tail_effect_prefab;
        private GameObject move_tail_effect_obj;
        private ParticleSystem move_tail_effect_ps;
        /// <summary>
        /// timer counts down the boost. old_percent is the share currently added to
        /// moveSpeed_factor, which lets Update apply only the change each frame.
        /// </summary>
        private float timer=0;
        private float old_percent=0;
        protected override void PickUp()
        {
            base.PickUp();
            CharacterAttackSub.GetInstance().addObserver(this);
            move_tail_effect_obj = GameObject.Instantiate(move_tail_effect_prefab);
            move_tail_effect_obj.transform.parent = props.owner.NoumenonTransform;
            move_tail_effect_obj.transform.localPosition = new Vector3(-0.3f, -0.3f, 0.1f);
            move_tail_effect_obj.transform.localScale = move_tail_effect_prefab.transform.localScale;
            move_tail_effect_obj.transform.localRotation = move_tail_effect_prefab.transform.localRotation;
            move_tail_effect_ps = move_tail_effect_obj.GetComponentInChildren<ParticleSystem>();          
            props.owner.GetComponent<ParticlePlayEvent>().ps_sacle_list.Add(move_tail_effect_ps);
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    if (props.owner == null)
                    {
                        return;
                    }
                    AttackInfo attackInfo = (AttackInfo)obEvent.obj;

                    if (attackInfo.attacker == null) {
                        return;
                    }
                    if (!attackInfo.attacker.name.Equals(props.owner.transform.name))
                    {
                        return;
                    }
                    Trigger();
                    break;
                default:
                    break;
            }
        }

        private void OnDestroy() 
        {
            ClearSelfFromSub();
        } 
        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }
        private void Trigger()
        {
            move_tail_effect_ps.Play();
            if(	props.owner.IsOwner){
                 PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
            }
            // An attack while the boost is active only resets timer. old_percent keeps its faded
            // value, so the next Update lifts the boost back to full by the difference instead of
            // stacking a second boost.
            if(this.timer<=0)
			{
                timer = duration;
                old_percent = speed_add_percent;
				props.owner.moveSpeed_factor += speed_add_percent;
			}else{
                timer = duration;
            }
        }

        private void Update() {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
                if (timer <= 0) {
                    timer = 0;  
                }
                // The added share follows a sine of the remaining time and reaches zero exactly
                // when timer does, so nothing is left on moveSpeed_factor. For example, with 0.5
                // over 2 seconds and 1 second left, the share is 0.5 × sin(π/4), about 0.35.
                float now_percent = speed_add_percent * Mathf.Sin(timer / duration * Mathf.PI / 2);
                props.owner.moveSpeed_factor += now_percent - old_percent;
                old_percent = now_percent;
                
			}
        }
    }
}

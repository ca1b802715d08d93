/*
 * Lets the owner's common attacks fire an extra projectile by chance. Update, on the master client
 * only, watches the owner's HeroAnim and rolls once per attack animation. A success sends an RPC
 * so that every client builds the projectile locally with the owner's attack, team and facing.
 * heroAnim is set in PickUp, so Update relies on the item being picked up before it reads
 * heroAnim.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Flintstone_
    /// 英雄攻击时有一定概率发射子弹，造成敌人额外伤害。
    /// </summary>
    public class Flintstone : PropTreasure
    {
        public GameObject fire_prefab;

        public int cast_fire_prob_per_attack = 10;//10/100

        private int attack_namehash;

        private HeroAnim heroAnim;

        protected override void Start()
        {
            base.Start();
        }

        private void Update()
        {
            if (null == props.owner)
            {
                return;
            }

            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            if (props.isPickup && heroAnim.isCommonAttack())
            {
                float normalizedTime = heroAnim.cur_stateInfo.normalizedTime;
    
                // Early in a swing the stored hash is cleared, so repeating the same attack state
                // rolls again. Past 0.2 of the clip, the roll happens only once, because the
                // state's fullPathHash is remembered.
                if (normalizedTime < 0.2f)
                {
                    attack_namehash = 0;
                }
                else if (attack_namehash != heroAnim.cur_stateInfo.fullPathHash)
                {
                    attack_namehash = heroAnim.cur_stateInfo.fullPathHash;
                    int rnd = Random.Range(0, 100);
                    // With cast_fire_prob_per_attack 10, rnd values 0 to 9 succeed, 10 in 100.
                    if (rnd < cast_fire_prob_per_attack)
                    {
                        photonView.RPC("OnEventCastBullet", PhotonTargets.All);
                    }
                }
            }
        }



        protected override void PickUp()
        {
            base.PickUp();
            heroAnim = props.owner.GetComponent<HeroAnim>();
        }



        [PunRPC]
        protected void OnEventCastBullet()
        {
            GameObject fireObj = (GameObject)Instantiate(fire_prefab);
            // Removes the "(Clone)" suffix that Instantiate adds to the name.
            fireObj.name = fireObj.name.Replace("(Clone)", string.Empty); 
            fireObj.GetComponent<FlyingObj>().SetFlyDir(0);
            DamageInfo fireDamageInfo = fireObj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            fireDamageInfo.damage = props.owner.propertiesInspector.attack;
            fireDamageInfo.hard_value = 1;
            fireDamageInfo.gameObject.tag = "mDamage_collider";
            fireDamageInfo.attacker_team_type = props.owner.MyTeamType;
            fireObj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            Vector3 modifyPosition = props.owner.transform.localPosition;
            // The projectile starts just above the owner's local position, under the temporary
            // objects layer.
            modifyPosition.y += 0.01f;
            fireObj.transform.localPosition = modifyPosition;
            int dir = props.owner.getDir();
            fireObj.GetComponent<Entity>().changeDir(dir);
            if (props.owner.IsOwner) { 
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
            
            }
        }
    }
}

/*
 * Resolves an opened present into either a bomb or an item drop. A roll from 0 to 99, seeded with
 * m_seed, is compared with bomb_possibility. On a bomb result each client creates the bomb
 * locally; otherwise only the master client rolls an item through the drop systems. Afterwards
 * this object's own damage is set from the owner's attack, and the object lives for 10 seconds.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class Skill_ChristmasPresent
    //

    public class Skill_ChristmasPresent : ExtraObjInNet
    {
        public int bomb_possibility;//炸弹爆炸可能性
        public GameObject bomb_prefab;//炸弹预制体

        [SerializeField] private float damageFactor = 1.3f;//伤害系数

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            destroy_timer = 10f;

            Random.InitState(m_seed);
            // For a given m_seed the roll is the same wherever it runs. With bomb_possibility 30,
            // rolls 0 to 29 give a bomb, a 30 percent chance.
            int num = Random.Range(0, 100);

            if (num < bomb_possibility)
            {
                //炸弹在所有玩家机器上产生
                BornBombing(transform.position);
            }
            else
            {
                //-----需求更改----- 礼物生成道具的部分改由masterClient决定
                if (PhotonNetwork.isMasterClient)
                {
                    BornSomethingOnMaster(transform.position);
                }
            }

            //计算伤害
            Creature hero = owner_net.GetComponent<Creature>();
            // Falls back to 5 when the owner has no Creature; otherwise attack 20 with the default
            // factor 1.3 gives 26 after truncation.
            int dmg_value = 5;
            if (hero != null)
            {
                dmg_value = (int)(this.damageFactor * hero.propertiesInspector.attack);
            }
            damageInfo.damage = dmg_value;
        }

        /// <summary>
        /// -----需求更改-----
        /// 礼物中irr生成的道具在masterClient上决定
        /// 仅在masterClient上运行
        /// </summary>
        /// <param name="pos"></param>
        private void BornSomethingOnMaster(Vector3 pos)
        {
            ///就决定好该生成什么道具进行生成，不再由ddSystemc处理
            int num = Random.Range(0,100);
            // This is the second draw after the seeding in InitExtraObj. Out of 100: boomerang,
            // dagger and the two apples take 25 each. Magic orb, both pendants, scarecrow doll,
            // slime bomb and spell book take 3 each. Summon skull takes 4 (93 to 96) and weird
            // blood 3 (97 to 99).
            if (num < 25)//boomerang
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.Boomerang);
            }
            else if (num < 50)//dagger
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.Dagger);
            }
            else if (num < 75)//apple(2)
            {
                DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
                DDSystem.Instance.itemDropSys.supply_dropSys.GetSupplyApple(pos);
            }
            else if (num < 78)//magicOrb
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.MagicOrb);
            }
            else if (num < 81)//MagicPendent_TypeA
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.MagicPendantTypeA);
            }
            else if (num < 84)//MagicPendent_TypeB
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.MagicPendantTypeB);
            }
            else if (num < 87)//ScareCrowDoll
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.ScareCrowDoll);
            }
            else if (num < 90)//SlimeBomb
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.SlimeBomb);
            }
            else if (num < 93)//SpellBook
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.SpellBook);
            }
            else if (num < 97)//SummonSkull
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.SummonSkull);
            }
            else//WeirdBlood
            {
                DDSystem.Instance.itemDropSys.props_dropSys.GetActivePropsByType(pos , Props.ActiveCategory.WeirdBlood);
            }
        }

        /// <summary>
        /// 炸弹产生
        /// </summary>
        /// <param name="pos"></param>
        private void BornBombing(Vector3 pos)
        {
            GameObject bomb = Instantiate(bomb_prefab);
            bomb.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
            // pos is this object's world position, assigned as a local position under
            // temp_objs_layer.
            bomb.transform.localPosition = pos;
            if (OwnerHero != null)
            {
                bomb.GetComponent<Entity>().changeDir(OwnerHero.getDir());
            }
            DamageInfo damageInfo = bomb.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Bomb damage is a flat 35 regardless of the owner's attack; facing and team come from
            // OwnerHero only when it exists.
            damageInfo.damage = 35;
            if (OwnerHero != null)
            {
                damageInfo.attacker_team_type = OwnerHero.MyTeamType;
            }
        }
    }
}

/*
 * A scene item that trades a hero's current HP for a permanent stat gain: cost_value HP buys
 * transform_value points of attack, defence or critical, depending on alterType. Start renames the
 * object to a per-stage key and, when a profile is loaded, checks that key in the profile's
 * chest-state table to restore the used state. Interaction marks the altar used locally and
 * broadcasts OnEventInteraction to all clients through Photon. Each client then either applies the
 * trade, saves the used state and plays effects, or reopens the altar and shows the refusal line.
 */
using UnityEngine;

namespace Solvenex
{
    public class Altar : SceneItem
    {
        public enum AltarType { HpToAtk, HpToDef, HpToCri };
        public AltarType alterType;// 祭坛类型
        public DictionaryOfGameLanguageAndString cannot_use_dialog;//喊话
        public GameObject use_effect_prefab;//祭坛用完后的图标
        public int cost_value = 50;//消耗血量
        public int transform_value = 2;// 增加属性值
        private bool isCanUsed = true;// 是否可用

        protected override void Start()
        {
            base.Start();
            string parent_name = string.Empty;
            if (transform.parent)
            {
                parent_name = transform.parent.name;
            }
            // The suffix makes the name unique per parent and stage, e.g. "Altar" under parent
            // "Room" with stage index 3 becomes "Altar_Room_<level>_3". This name is the key
            // written by OnEventInteraction and read below, so changing the format stops saved
            // used states from matching.
            transform.name += "_" + parent_name + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
            // GetCurStageChestState returns true for an unknown name, so only an explicitly stored
            // false marks the altar as already used.
            if (GameSettingMgr.singleton.isLoadProfile
                && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name))
            {
                isCanUsed = false;
                GameObject effect = Instantiate(use_effect_prefab);
                effect.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
                Vector3 pos = transform.position;
                pos.y -= 0.01f;
                effect.transform.position = pos;
            }
        }

        #region Override
        public override string GetItemIntro(string player_name)
        {
            // The intro text for the current language receives cost_value as {0} and
            // transform_value as {1}.
            return string.Format(itemIntro[GameSettingMgr.singleton.language], cost_value, transform_value);
        }

        public override bool IsCanInteraction()
        {
            return isCanUsed;
        }

        public override void Interaction(int playerId)
        {
            if (isCanUsed)
            {
                // Clearing the flag before the RPC makes IsCanInteraction report false at once, so
                // a second interaction cannot start another trade while the RPC is in flight.
                isCanUsed = false;// 改变祭坛状态
                base.Interaction(playerId);
                photonView.RPC("OnEventInteraction", PhotonTargets.All, playerId);
            }
        }
        #endregion

        [PunRPC]
        protected void OnEventInteraction(int playerId)
        {
            // playerId is a PhotonView ID, resolved on every client to that view's Hero.
            Hero hero = PhotonView.Find(playerId).GetComponent<Hero>();
            int curHp = hero.propertiesInspector.CurrentHp;
            // The check uses >=, so a hero with exactly the cost can pay: 50 HP against cost 50
            // leaves CurrentHp at 0.
            if (curHp >= cost_value)
            {
                isCanUsed = false;// 改变祭坛状态
                // Storing false under this altar's name is what makes Start restore the used state
                // after a profile load.
                ddSystem.profileMgr.profileHolder.SetCurStageChest(transform.name, false);
                switch (alterType)
                {
                    case AltarType.HpToAtk:
                        // Both the inspector values and Attribute are raised by the same amount,
                        // so the two stat stores stay equal.
                        hero.propertiesInspector.attack += transform_value;
                        hero.Attribute.Attack += transform_value;
                        Debug.Log(hero.propertiesInspector.attack);
                        break;
                    case AltarType.HpToDef:
                        hero.propertiesInspector.defence += transform_value;
                        hero.Attribute.Defence += transform_value;
                        break;
                    case AltarType.HpToCri:
                        hero.propertiesInspector.critical += transform_value;
                        hero.Attribute.Critical += transform_value;
                        break;
                }
                GameObject effect = Instantiate(use_effect_prefab) as GameObject;
                effect.transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
                Vector3 pos = transform.position;
                pos.y -= 0.01f;
                effect.transform.position = pos;
                // Five blood effects surround the hero at (x, y) offsets (-0.5, -0.01), (+0.5,
                // -0.01), (0, -0.3), (-0.25, -0.15) and (+0.25, -0.15).
                GameObject blood_effect1 = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                pos = hero.transform.position;
                pos.y -= 0.01f;
                pos.x -= 0.5f;
                blood_effect1.transform.position = pos;
                GameObject blood_effect2 = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                pos = hero.transform.position;
                pos.y -= 0.01f;
                pos.x += 0.5f;
                blood_effect2.transform.position = pos;
                GameObject blood_effect3 = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                pos = hero.transform.position;
                pos.y -= 0.3f;
                blood_effect3.transform.position = pos;
                GameObject blood_effect4 = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                pos = hero.transform.position;
                pos.y -= 0.15f;
                pos.x -= 0.25f;
                blood_effect4.transform.position = pos;
                GameObject blood_effect5 = ddSystem.effectsMgr.getEffectByName("blood_spread_effect");
                pos = hero.transform.position;
                pos.y -= 0.15f;
                pos.x += 0.25f;
                blood_effect5.transform.position = pos;
                hero.propertiesInspector.CurrentHp -= cost_value;
                hero.GetComponent<HeroAnim>().beAttacked(1);
                // Only the owning client records the achievement, so one use counts once instead
                // of once per client.
                if (hero.IsOwner)
                {
                    ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Blood_Oath, 1);
                }
            }
            else
            {
                // No stats or HP changed, so the altar is reopened and can be tried again.
                isCanUsed = true;// 还原祭坛状态
                hero.Talking(cannot_use_dialog[GameSettingMgr.singleton.language], true, false, false);
            }
        }
    }
}

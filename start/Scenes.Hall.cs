using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The hall's enchanter, right of its chest: each enchantment costs the next price of
        /// his list, and the step he has reached is kept in the profile under his stage name.</summary>
        static void HallEnchanter(GameStage stage)
        {
            GameObject go = Stations.NpcBody("EquipEnchanting", stage.transform.Find("entity/other"), new Vector3(12f, 0f, 0f), 41);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Your blade could be sharper.");
            EquipEnchantingNpcFuntion enchanter = go.AddComponent<EquipEnchantingNpcFuntion>();
            enchanter.m_firstMeetDialog = Lines();
            enchanter.m_selectionDialog = Lines("Enchant", "Leave");
            enchanter.m_enchantDiaolog = Text("Enchant your weapon for {0} gold?");
            enchanter.m_enchantEndDialog = Text("Done.");
            enchanter.m_notEnoughMoneyDialog = Text("Not enough gold.");
            enchanter.m_refuseDialog = Text("Come back later.");
            enchanter.m_priceList = new List<int> { 50, 100, 200 };
            enchanter.choiceObj = Engine.BuildAsset(() => Obj("DialogBoxSelection"));
        }
    }
}

/*
 * A collectible soul whose pickup credits every hero, not just the one who picked it up. Each
 * non-null hero gets value added to its pick_soul statistic, and to its bag when one exists for
 * its NetId. The Soul_Reaper achievement is saved only when player_id resolves to a locally owned
 * PhotonView, and the method returns false only when no DDSystem is set.
 */
using UnityEngine;

namespace Solvenex
{
    public class Soul : Item
    {
        public int value;

        protected override void Start()
        {
            base.Start();
        }
       
        public override bool PickUpOnLocal(int player_id)
        {
            if (null == ddSystem)
            {
                return false;
            }
            for (int i = 0; i < ddSystem.heros.Count; i++)
            {
                if (null == ddSystem.heros[i])
                {
                    continue;
                }
                BagSystem bagSys = ddSystem.bagMgr.GetBagSystem(ddSystem.heros[i].NetId);
                StatisticsData.Instance.GetStatisticsPersonalData(ddSystem.heros[i].UserUniqueID).pick_soul += value;
                if (null != bagSys)
                {
                    bagSys.AddSoul(value);
                }
            }

            var view = PhotonView.Find(player_id);
            if (view != null && view.isMine)
            {
                ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Soul_Reaper, 1);//灵魂收获者
            }

            return true;
        }
    }
}

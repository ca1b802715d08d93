/*
 * Sets up a weapon NPC's pedestals once networking is ready. Update waits until m_showPedestal_num
 * has been assigned and every pedestal's PhotonView is active, then runs Init once. Init hides
 * unused pedestals by moving them far off, or hides everything including the NPC when the count is
 * zero. Otherwise it calls InitWeapon, where only the master client draws distinct weapons from
 * the level 1 or level 2 pool and drops them on the pedestals. Talking and FirstMeetting add the
 * NPC's talk animation and an achievement on top of the base behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Solvenex
{
public class WeaponNpcFunction : SpecialNpcFunction
{
    public List<GameObject> m_pedestal;
    [NonSerialized]
    public int m_showPedestal_num = -1;
    /// <summary>
    /// True until Start clears it, so Update's readiness check runs only after Start, and stops
    /// once Init sets it again.
    /// </summary>
    private bool isInit = true;
    [NonSerialized]
    public bool isCanDropLevel2 = false;
    public GameObject tips_npc;
    public override void Start()
    {
        base.Start();
        isInit = false;
    }

    protected override void Update()
    {
        base.Update();

        if (isInit==false&&m_showPedestal_num!=-1)
        {
            bool allViewsActive = true;
            for (int i = 0; i < m_pedestal.Count; i++)
            {
                PhotonView view = m_pedestal[i].GetComponent<PhotonView>();
                if (!view.isActived)
                {
                    allViewsActive = false;
                }
            }
            if (allViewsActive)
            {
                isInit = true;
                Init();
            }
        }
    }

    void Init()
    {
        // Clamped so the loops never index past the list: a count of 5 with 3 pedestals becomes 3.
        if (m_showPedestal_num > m_pedestal.Count)
        {
            m_showPedestal_num = m_pedestal.Count;
        }

        //隐藏所有
        if (m_showPedestal_num == 0)
        {
            for (int i = 0; i < m_pedestal.Count; i++)
            {
                if (m_pedestal[i] != null)
                {
                    // Hidden by moving to local (200,200), not by deactivating.
                    m_pedestal[i].transform.localPosition = new Vector3(200,200);
                }
            }
            if (npc != null)
            {
                npc.transform.localPosition = new Vector3(200, 200);
            }
            
        }
        else
        {
            // Pedestals from index m_showPedestal_num onward are unused and moved away; the first
            // ones stay in place.
            for (int i = m_showPedestal_num; i < m_pedestal.Count; i++)
            {
                if (m_pedestal[i] != null)
                {
                    m_pedestal[i].transform.localPosition = new Vector3(200, 200);
                }
            }
            if (tips_npc != null)
            {
                tips_npc.transform.localPosition = new Vector3(200, 200);
            }
            InitWeapon();
        }
        

    }


    public override bool Talking(bool isNeedTurn = false)
    {
        // When the base class handles the talk, the NPC's own talk and animation are skipped.
        if (base.Talking(isNeedTurn))
            return true;
        npc.Talking(isNeedTurn);
        npcAnim.talking();
        return true;
    }

    public override void FirstMeetting()
    {
        base.FirstMeetting();
        ddSystem.achievementMgr.GainAchievement(AchievementType.Blacksmith_s_Gratitude);
    }
    protected override void EndFirstMeeting()
    {
        base.EndFirstMeeting();
    }


    //根据每一个getEquipByName进行生成


    void InitWeapon()
    {
        // Reseeded from the current millisecond (0–999) on every client, before the master-client
        // check.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        if (PhotonNetwork.isMasterClient == false)
        {
            return;
        }
        List<EquipmentInfo> resultList = new List<EquipmentInfo>();
        List<EquipmentInfo> tempList;
        // isCanDropLevel2 selects the level 2 weapon pool instead of level 1.
        if (isCanDropLevel2)
        {
            tempList = ddSystem.equipMgr.GetEquipmentListByStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_2);
        }
        else
        {
            tempList = ddSystem.equipMgr.GetEquipmentListByStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_1);
        }

        // Each round picks one weapon not yet in resultList, so picks are distinct. A pool of 5
        // with 3 pedestals draws from 5, then 4, then 3; with a pool of 2, the third round finds
        // nothing and only two weapons are placed.
        for (int j = 0; j < m_showPedestal_num; j++)
        {
            List<EquipmentInfo> thisRoundList = new List<EquipmentInfo>();
            for (int i = 0; i < tempList.Count; i++)
            {
                bool alreadyChosen = false;
                for (int k = 0; k < resultList.Count; k++)
                {
                    if (tempList[i] == resultList[k])
                    {
                        alreadyChosen = true;
                        break;
                    }
                }
                if (alreadyChosen == false)
                {
                    thisRoundList.Add(tempList[i]);
                }
            }
            if (thisRoundList.Count > 0)
            {
                int x = UnityEngine.Random.Range(0, thisRoundList.Count);
                resultList.Add(thisRoundList[x]);
            }
        }

        int index = 0;
        // Result i goes to pedestal i. GetEquipByName is called only for a pedestal whose
        // PhotonView has a positive viewID, and index advances only then.
        while (index < resultList.Count)
        {
            Transform from_transform = m_pedestal[index].transform;
            if (from_transform.GetComponent<PhotonView>()!=null&&from_transform.GetComponent<PhotonView>().viewID>0)
            {
                ddSystem.itemDropSys.equip_dropSys.GetEquipByName(resultList[index].itemName, from_transform, Vector3.zero);
                UnityEngine.Random.Range(0, 1);
                index++;
            }
        }
    }
}
}

/*
 * Keeps a PlayerPrefs copy of Steam achievement state and sends changes back to Steam. At start it
 * copies each AchievementType's unlocked flag and "_progress" stat from Steam into "<name>_finish"
 * and "<name>_progress" keys. It also writes fixed "_target" values for the counted achievements.
 * Gameplay calls GainAchievement for one-shot unlocks and the two Save methods for counters; a
 * counter that reaches its target is sent to Steam at once, and each stage change reported by
 * StageChangedSub uploads all pending progress. Steam callbacks report store results, and a
 * completed achievement sets its "_finish" key so later calls skip it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

namespace Solvenex {
/// <summary>
/// Observes StageChangedSub from Start until OnDestroy, so it receives stage-change notifications
/// only while the component exists.
/// </summary>
public class AchievementMgr : MonoBehaviour, Observer
{    
    /// <summary>
    /// Read when asked (the system outlives the main menu, where the mode is chosen); in versus
    /// matches saving and gaining are skipped, while the stage-change upload still runs. The
    /// parent object must carry a DDSystem.
    /// </summary>
    bool isPvPMode
    {
        get
        {
            DDSystem DDSystem = transform.parent.GetComponent<DDSystem>();
            // A missing pvpMgr counts as not versus, so every Steam path then runs normally.
            return DDSystem.pvpMgr != null && DDSystem.pvpMgr.getIsPVPMode;
        }
    }
    private void Start()
    {
        // Mirroring runs before subscribing, so the prefs keys are already filled from Steam
        // before any stage-change upload can read them.
        Start_OnSteam();
        StageChangedSub.getSingleton().addObserver(this);
    }
/*=====================================================================================
    一键重置所有完成度
*/
    private void ResetAchievementFinish()
    {
        // Re-reads only the finished flags from Steam and logs them; progress and target keys are
        // left as they are.
        ResetAchievementFinish_OnSteam();
    }

/*=========================================================================
    获得成就
    */
    public void GainAchievement(AchievementType achievement)
    {
        // The unlock is dropped, not queued, so an achievement earned in a versus match is not
        // granted later.
        if(isPvPMode == true)
        {
            return;
        }
        GainAchievement_OnSteam(achievement);
    }

    /*=========================================================================
    进度成就
    */
    private void UpdateAchievementProgress(AchievementType achievement, int data)
    {
        // Forwards the value as the Steam progress stat; both Save methods pass the target here,
        // not the stored total.
        UpdateAchievementProgress_OnSteam(achievement,data);
    }

    /*=========================================================================
    存储成就
    */
    public void SaveAchievementDataInPrefs(AchievementType achievement, int addup_value)
    {
        if(isPvPMode == true)
        {
            return;
        }

        // Zero or negative increments are ignored, so a counter can only grow through this method.
        if(addup_value <= 0)
        {
            return;
        }

        // A set "_finish" flag freezes the counter: once Steam reports the achievement done,
        // further increments are not stored.
        int finish_state = PlayerPrefs.GetInt(achievement.ToString() + "_finish",0);
        //未完成
        if(finish_state == 0)
        {
            //叠加新值
            int current_value = PlayerPrefs.GetInt(achievement.ToString() + "_progress",0);
            current_value    += addup_value;
            PlayerPrefs.SetInt(achievement.ToString() + "_progress",current_value);

            // Example: target 10, stored 8, addup 3 gives 11; 11 >= 10, so Steam receives 10, the
            // target, not 11. Below the target nothing is sent now, and the stored total reaches
            // Steam on the next stage-change upload. A type with no "_target" key reads 0, so any
            // stored total passes the check.
            int target_value = PlayerPrefs.GetInt(achievement.ToString() + "_target",0);
            if(current_value >= target_value)
            {
                UpdateAchievementProgress(achievement, target_value);
            }
        }
    }

    /*=========================================================================
    存储成就
    */
    public void SaveAchievementConstInPrefs(AchievementType achievement, int const_value)
    {
        if(isPvPMode == true)
        {
            return;
        }
        int finish_state = PlayerPrefs.GetInt(achievement.ToString() + "_finish",0);
        //未完成
        if(finish_state == 0)
        {
            // Replaces the stored progress with the given value, so a lower value lowers it.
            // Unlike the additive method, zero and negative values are not filtered out.
            int current_value = const_value;
            PlayerPrefs.SetInt(achievement.ToString() + "_progress",current_value);

            int target_value = PlayerPrefs.GetInt(achievement.ToString() + "_target",0);
            // Same threshold rule as SaveAchievementDataInPrefs: reaching the target sends the
            // target value to Steam at once.
            if(current_value >= target_value)
            {
                UpdateAchievementProgress(achievement, target_value);
            }
        }
    }

/*=========================================================================
    接受更新信号
*/
    public void onNotify(ObEvent obEvent)
    {
        // Every other event type is ignored.
        if(obEvent.type == ObEventType.StageChanged)
        {
            // This is the path that sends below-target progress to Steam; without a stage change,
            // such progress stays only in prefs.
            UploadAchievementData();
        }
    }

/*=========================================================================
    防止内存泄漏
    */
    public void ClearSelfFromSub()
    {
        // Also reached from OnDestroy, so the subject stops notifying a component that has been
        // destroyed.
        StageChangedSub.getSingleton().removeObserver(this);
    }

    private void OnDestroy()
    {
        ClearSelfFromSub();
    }

/*=========================================================================
    上传成就完成度
    */
    public void UploadAchievementData()
    {   
        //在切换场景时记录成就
        //上传到Steam上，更新进度条
        UploadAchievementData_OnSteam();
        // After the upload, the stats are requested again so the client copy is refreshed; without
        // Steam, both steps are skipped.
        if (SteamManager.Initialized)
            {
                SteamUserStats.RequestCurrentStats();
        }
    }



#region SteamInit
    /// <summary>
    /// Held in fields so the callback registrations last as long as this component; a
    /// Steamworks.NET callback object that is no longer referenced can be collected and stop
    /// firing.
    /// </summary>
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    /*=========================================================================
    Init
    */
    private void Start_OnSteam()
    {

        // Without an initialized Steam client nothing is mirrored, and every prefs key keeps its
        // earlier value or reads its default of 0.
        if(SteamManager.Initialized)
        {
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);

            SteamUserStats.RequestCurrentStats();

            string temp = string.Empty;
            // Each enum name serves as the Steam achievement name and, with "_progress", as the
            // stat name. Renaming an enum member breaks its match with Steam.
            foreach(AchievementType achievement in Enum.GetValues(typeof(AchievementType)))
            {
                bool is_finish = false;
                SteamUserStats.GetAchievement(achievement.ToString(), out is_finish);
                if(is_finish)
                {
                    // Both branches write the key, so a flag cleared on Steam is cleared locally
                    // too.
                    PlayerPrefs.SetInt(achievement.ToString() + "_finish",1);
                }else{
                    PlayerPrefs.SetInt(achievement.ToString() + "_finish",0);
                }

                //初始化成就进度
                int achievement_progress = 0;
                SteamUserStats.GetStat(achievement.ToString() + "_progress", out achievement_progress);
                // Steam's value overwrites the local one, so progress saved to prefs but not
                // uploaded before the last session ended is replaced here.
                PlayerPrefs.SetInt(achievement.ToString() + "_progress",achievement_progress);

                temp += achievement.ToString() + " is finish :  " + is_finish + "     progress:" + achievement_progress + "   \n";
            }


            //初始化了进度条所需要完成的值
            #region 目标完成条件
            PlayerPrefs.SetInt(AchievementType.Rookie_Treasure_Hunter.ToString() + "_target",10); // 新手寻宝者              10次大宝箱
            // Targets are rewritten on every start in which Steam is initialized. Only the types
            // given a "_target" in this block have one; every other type reads 0 in the Save
            // methods.
            PlayerPrefs.SetInt(AchievementType.Senior_Treasure_Hunter.ToString() + "_target",30); // 高级寻宝者              30次大宝箱
            PlayerPrefs.SetInt(AchievementType.Professional_Treasure_Hunter.ToString() + "_target",80);//专业寻宝者               80次大宝箱
            PlayerPrefs.SetInt(AchievementType.Master_Treasure_Hunter.ToString() + "_target",110); // 资深寻宝者

            PlayerPrefs.SetInt(AchievementType.A_Private_Coffer.ToString() + "_target",500); //     私房钱                个人积蓄超过500枚金币
            PlayerPrefs.SetInt(AchievementType.Banker.ToString() + "_target",3000); //      富商                个人积蓄超过3000枚金币

            PlayerPrefs.SetInt(AchievementType.Rescue_Expert.ToString() + "_target",50); // 我身无一物				50次死亡后掉落装备

            PlayerPrefs.SetInt(AchievementType.I_ll_Come_Back.ToString() + "_target",5);//临阵脱逃                 连续在5个店铺传送
            PlayerPrefs.SetInt(AchievementType.Fearless_of_Death.ToString() + "_target",30);//死神退散                 枯萎之上等级为30
            PlayerPrefs.SetInt(AchievementType.Smell_of_Treasure.ToString() + "_target",30);//寻宝者的直觉               在30章内找到四个宝箱房间
            PlayerPrefs.SetInt(AchievementType.Cornucopia.ToString() + "_target",100);//白名单			            购买100件白名单道具（道具有上限
            PlayerPrefs.SetInt(AchievementType.Purification_of_Evil.ToString() + "_target",100);//                 诸邪退避   		击杀100个暗影生物
            PlayerPrefs.SetInt(AchievementType.Embodiment_of_Justice.ToString() + "_target",1000);// 			    正义的代言人                    击杀1000个来自黑暗的恶魔
            PlayerPrefs.SetInt(AchievementType.Potion_Addict.ToString() + "_target",100);//             药剂师学徒              使用100瓶药水
            PlayerPrefs.SetInt(AchievementType.Blood_Oath.ToString() + "_target",5);//             献祭              牺牲5次血
            PlayerPrefs.SetInt(AchievementType.Gambler.ToString() + "_target",100);//             赌徒              赌局触发100次
            PlayerPrefs.SetInt(AchievementType.Soul_Reaper.ToString() + "_target",3000);//             灵魂收割者              购物花掉3000金币


            PlayerPrefs.SetInt(AchievementType.Too_Darn_Hot.ToString() + "_target",100);//             好热           身体温度达到100度
            PlayerPrefs.SetInt(AchievementType.Give_Me_A_Coat.ToString() + "_target",100);//             需要一件遮羞的           身体温度达到-100度
            PlayerPrefs.SetInt(AchievementType.Poisonous.ToString() + "_target",100);//             毒蛇           毒烟达到100%

            // The seven class achievements share the same target of 500.
            PlayerPrefs.SetInt(AchievementType.Warrior.ToString() + "_target",500);//战士	   使用战士通关25章以上
            PlayerPrefs.SetInt(AchievementType.Guardian.ToString() + "_target",500);//守护者	   使用守护者通关25章以上
            PlayerPrefs.SetInt(AchievementType.Lancer.ToString() + "_target",500);//枪兵        使用枪兵通关25章以上
            PlayerPrefs.SetInt(AchievementType.Rifleman.ToString() + "_target",500);//射手       使用射手通关25章以上
            PlayerPrefs.SetInt(AchievementType.Magician.ToString() + "_target",500);//魔法师      使用魔法师通关25章以上
            PlayerPrefs.SetInt(AchievementType.Assassin.ToString() + "_target",500);//刺客       使用刺客通关25章以上
            PlayerPrefs.SetInt(AchievementType.Ranger.ToString() + "_target",500);//游侠	使用游侠通关25章以上
            #endregion

        }
    }
/*=========================================================================
    一键重置所有完成度
*/
    private void ResetAchievementFinish_OnSteam()
    {
        string temp = string.Empty;
        foreach(AchievementType achievement in Enum.GetValues(typeof(AchievementType)))
        {
            bool is_finish = false;
            SteamUserStats.GetAchievement(achievement.ToString(), out is_finish);
            if(is_finish)
            {
                PlayerPrefs.SetInt(achievement.ToString() + "_finish",1);
            }else{
                PlayerPrefs.SetInt(achievement.ToString() + "_finish",0);
            }

            temp += achievement.ToString() + " is finish :  " + is_finish + "  \n";
        }
        // Writes one line per achievement with its finished state.
        Debug.Log(temp);
    }
    /*=========================================================================
    获得成就
    */
    private void GainAchievement_OnSteam(AchievementType achievement)
    {
        if (!SteamManager.Initialized)//没开启Steam功能
        {
            return;
        }
        // The local flag blocks repeats only after Steam has confirmed completion through
        // OnUserAchievementStored; this method does not set it, so calls before that confirmation
        // send the unlock again.
        int finish_state = PlayerPrefs.GetInt(achievement.ToString() + "_finish",0);
        //未完成
        if(finish_state == 0)
        {
            //上传到Steam
            SteamUserStats.SetAchievement(achievement.ToString());
            // StoreStats commits the unlock to Steam, and its outcome arrives later in the two
            // callbacks below.
            SteamUserStats.StoreStats();
        }
    }
    /*=========================================================================
    上传成就完成度
    */
    private void UploadAchievementData_OnSteam()
    {

        if (!SteamManager.Initialized)//没开启Steam功能
        {
            return;
        }
        foreach(AchievementType achievement in Enum.GetValues(typeof(AchievementType)))
        {
            int finish_state = PlayerPrefs.GetInt(achievement.ToString() + "_finish",0);
            //未完成
            if(finish_state == 0)
            {
                int progress = PlayerPrefs.GetInt(achievement.ToString() + "_progress",0);
                // Zero progress is skipped, so this loop never resets a Steam stat to 0.
                if(progress != 0)
                {
                    //上传到Steam
                    SteamUserStats.SetStat(achievement.ToString() + "_progress", progress);
                    
                }
            }
        }
        // One StoreStats call commits every stat set in the loop; it runs even when nothing was
        // set.
        SteamUserStats.StoreStats();
    }
    /*=========================================================================
    进度成就
    */
    private void UpdateAchievementProgress_OnSteam(AchievementType achievement, int data)
    {
        if (!SteamManager.Initialized)//没开启Steam功能
        {
            return;
        }
        int finish_state = PlayerPrefs.GetInt(achievement.ToString() + "_finish",0);
        //未完成
        if(finish_state == 0)
        {
            Debug.Log("try to update achievement stats : " + achievement + "   progress : " + data);
            // Each threshold crossing commits on its own, separately from the batched upload on
            // stage change.
            SteamUserStats.SetStat(achievement.ToString() + "_progress", data);
            SteamUserStats.StoreStats();
        }
    }
        #region callback Function（这里是成就解锁的网络回调函数）
    /*=========================================================================
    callback Function（这里是成就解锁的网络回调函数）
    */
    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // Success needs no action here; the finished flag is set only by OnUserAchievementStored.
        if (EResult.k_EResultOK == pCallback.m_eResult)
        {
        }
        else
        {
            Debug.Log("update achievement progress failed.");
        }
    }

        /*=========================================================================
    callback Function（这里是成就解锁的网络回调函数）
    */
    private void OnUserAchievementStored(UserAchievementStored_t pCallback)
    {
        // Equal current and maximum counts, including both zero, mark the achievement finished; a
        // partial progress report leaves the flag at 0. The reported name matches the local key
        // prefix because names are sent as enum names.
        if (pCallback.m_nCurProgress == pCallback.m_nMaxProgress)
        {
            PlayerPrefs.SetInt(pCallback.m_rgchAchievementName + "_finish",1);

            Debug.Log("finish achievement : " + pCallback.m_rgchAchievementName);
        }
    }
        #endregion
#endregion

    /*=========================================================================
    init type 2 id
    */
    void initType2ID()
    {
        // The field is already created at its declaration; this check covers only a reference that
        // was set to null.
        if(type_2_id == null)
        {
            type_2_id = new Dictionary<AchievementType,int>();
        }

        // Clearing first lets the table be rebuilt more than once, because Dictionary.Add throws
        // on a key that is already present.
        type_2_id.Clear();
        // Ids run from 1 to 98 in the order listed; each AchievementType may appear only once.
        type_2_id.Add(AchievementType.Lost_in_The_Castle,1);
        type_2_id.Add(AchievementType.Warrior,2);
        type_2_id.Add(AchievementType.Guardian,3);
        type_2_id.Add(AchievementType.Lancer,4);
        type_2_id.Add(AchievementType.Magician,5);
        type_2_id.Add(AchievementType.Rifleman,6);
        type_2_id.Add(AchievementType.Assassin,7);
        type_2_id.Add(AchievementType.Ranger,8);
        type_2_id.Add(AchievementType.King_Slayer,9);
        type_2_id.Add(AchievementType.Spider_Killer,10);
        type_2_id.Add(AchievementType.The_Conquerer_of_Death,11); 
        type_2_id.Add(AchievementType.Nightmare_Crasher,12);     
        type_2_id.Add(AchievementType.The_Regicides,13);          
        type_2_id.Add(AchievementType.The_Secret_Chamber,14);
        type_2_id.Add(AchievementType.Rookie_Treasure_Hunter,15);      
        type_2_id.Add(AchievementType.Senior_Treasure_Hunter,16);
        type_2_id.Add(AchievementType.Professional_Treasure_Hunter,17);      
        type_2_id.Add(AchievementType.Master_Treasure_Hunter,18); 
        type_2_id.Add(AchievementType.Blacksmith_s_Gratitude,19);
        type_2_id.Add(AchievementType.Thief_s_Gratitude,20);
        type_2_id.Add(AchievementType.Pharmacist_s_Gratitude,21);
        type_2_id.Add(AchievementType.See_me_fly,22);   
        type_2_id.Add(AchievementType.Siege,23);   
        type_2_id.Add(AchievementType.Grume_EVERYWHERE,24);       
        type_2_id.Add(AchievementType.Beware_of_sharks,25);      
        type_2_id.Add(AchievementType.Gardener,26);         
        type_2_id.Add(AchievementType.Crisis_of_Dinosaur,27);      
        type_2_id.Add(AchievementType.Full_Moon,28); 
        type_2_id.Add(AchievementType.Raise_Dead,29);   
        type_2_id.Add(AchievementType.Life_or_Death,30);     
        type_2_id.Add(AchievementType.Ghost_Servant,31);        
        type_2_id.Add(AchievementType.Ghost_Guardian,32);
        type_2_id.Add(AchievementType.A_Little_Cute,33);    
        type_2_id.Add(AchievementType.Skull_Servants,34);  
        type_2_id.Add(AchievementType.Eroded,35);      
        type_2_id.Add(AchievementType.One_More_Drink,36);
        type_2_id.Add(AchievementType.Incendiary,37);    
        type_2_id.Add(AchievementType.Give_Me_the_Money_Back,38);     
        type_2_id.Add(AchievementType.Lucky_Angel,39);        
        type_2_id.Add(AchievementType.Answer_the_Call_of_Nature,40);
        type_2_id.Add(AchievementType.Gigantism,41); 
        type_2_id.Add(AchievementType.Dwarfism,42);   
        type_2_id.Add(AchievementType.Pitch_Dark,43);     
        type_2_id.Add(AchievementType.Fart_Knight_Rises,44);   
        type_2_id.Add(AchievementType.Pray,45);             
        type_2_id.Add(AchievementType.Rescue_Expert,46); 
        type_2_id.Add(AchievementType.I_ll_Come_Back,47);   
        type_2_id.Add(AchievementType.Fearless_of_Death,48);       
        type_2_id.Add(AchievementType.Smell_of_Treasure,49);        
        type_2_id.Add(AchievementType.Cornucopia,50);
        type_2_id.Add(AchievementType.Purification_of_Evil,51);    
        type_2_id.Add(AchievementType.Embodiment_of_Justice,52);  
        type_2_id.Add(AchievementType.A_Private_Coffer,53);      
        type_2_id.Add(AchievementType.Banker,54);
        type_2_id.Add(AchievementType.Potion_Addict,55);    
        type_2_id.Add(AchievementType.Blood_Oath,56);    
        type_2_id.Add(AchievementType.Gambler,57);     
        type_2_id.Add(AchievementType.Soul_Reaper,58);        
        type_2_id.Add(AchievementType.Too_Darn_Hot,59);
        type_2_id.Add(AchievementType.Give_Me_A_Coat,60); 
        type_2_id.Add(AchievementType.Poisonous,61);   
        type_2_id.Add(AchievementType.Its_time_for_dinner,62);     
        type_2_id.Add(AchievementType.Blaster,63);   
        type_2_id.Add(AchievementType.Armed_and_dangerous,64);     
        type_2_id.Add(AchievementType.Royal_treasury,65);        
        type_2_id.Add(AchievementType.Biologist,66);
        type_2_id.Add(AchievementType.The_Terminator,67);  
        type_2_id.Add(AchievementType.Collector,68);  
        type_2_id.Add(AchievementType.Master_of_spirits,69);     
        type_2_id.Add(AchievementType.Another_me_in_the_mirror,70);
        type_2_id.Add(AchievementType.Do_you_see_my_little_dino,71);    
        type_2_id.Add(AchievementType.It_eat_up_all_of_my_meat,72);  
        type_2_id.Add(AchievementType.Silver_Conquerer,73);     
        type_2_id.Add(AchievementType.Victory_over_self,74);   
        type_2_id.Add(AchievementType.Uncover_inside_story,75);     
        type_2_id.Add(AchievementType.Dragon_Slayer,76);       
        type_2_id.Add(AchievementType.Leader_of_the_fools,77);
        type_2_id.Add(AchievementType.As_firm_as_a_rock,78);     
        type_2_id.Add(AchievementType.Asura,79);
        type_2_id.Add(AchievementType.Cursed_kanata,80);  
        type_2_id.Add(AchievementType.Ghost_from_the_east,81); 
        type_2_id.Add(AchievementType.Fish_Guard,82);   
        type_2_id.Add(AchievementType.Wood_Knight,83);     
        type_2_id.Add(AchievementType.Red_Dragon,84);   
        type_2_id.Add(AchievementType.FishPrincess,85);     
        type_2_id.Add(AchievementType.IceCyclops,86);       
        type_2_id.Add(AchievementType.RockReal,87);
        type_2_id.Add(AchievementType.Samurai_Asura,88);   
        type_2_id.Add(AchievementType.PigKing,89); 
        type_2_id.Add(AchievementType.PigKingRed,90);   
        type_2_id.Add(AchievementType.RuinKing,91);     
        type_2_id.Add(AchievementType.Lilith,92); 
        type_2_id.Add(AchievementType.God,93); 
        type_2_id.Add(AchievementType.IceElement,94); 
        type_2_id.Add(AchievementType.Rollingmon,95); 
        type_2_id.Add(AchievementType.FireHoof,96);
        type_2_id.Add(AchievementType.Goblinzilla,97);
        type_2_id.Add(AchievementType.Hideyoshi,98);
    }

/*=========================================================================
成就注册表
*/
    #region AchievementRegistry
    private Dictionary<AchievementType,int> type_2_id = new Dictionary<AchievementType, int>();

    #endregion
}

    /// <summary>
    /// Component that holds a lookup from AchievementType to sprite, kept apart from the Steam
    /// logic above.
    /// </summary>
    public class AchievementSpriteData:MonoBehaviour{

        public DictionaryOfAchievementTypeAndSprite spriteDict;
    }

}

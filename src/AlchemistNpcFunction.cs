/*
 * Runs an alchemist NPC that gives a hero a batch of randomly chosen potions when that hero's
 * first-meeting dialogue ends. AddGivePotion stores a count and a kind flag per hero.
 * EndFirstMeeting calls BornPotion, which sends that record to every client with an RPC. Only the
 * master client spawns potions and throws them out of the crucible; every client adds the hero to
 * talk_hero_list, which Talking checks so a hero is rewarded once. Update waits until m_isShow is
 * set and the photon view is active, then runs Init a single time to pick which objects stay on
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class AlchemistNpcFunction : SpecialNpcFunction
    {

        public GameObject crucible;

        [System.NonSerialized]
        public Dictionary<Hero, string> givePostionDict;

        [System.NonSerialized]
        public int m_isShow = -1;

        bool isInit = false;

        public GameObject tips_npc;

        private List<Hero> talk_hero_list;

        public override void Start()
        {
            base.Start();
            givePostionDict = new Dictionary<Hero, string>();
            talk_hero_list = new List<Hero>();
        }

        protected override void Update()
        {
            base.Update();
            if (!isInit && m_isShow != -1 && this.photonView.isActived)
            {
                isInit = true;
                // isInit is set first so Init runs only once, even though Update keeps running.
                Init();
            }
        }

        void Init()
        {
            if (0 == m_isShow)
            {
                if (null != crucible)
                {
                    crucible.SetActive(false);
                }
                if (null != npc)
                {
                    // Moves the object to (400, 400) in local space rather than deactivating it.
                    npc.transform.localPosition = new Vector3(400, 400);
                }
            }
            else
            {
                if (null != tips_npc)
                {
                    tips_npc.transform.localPosition = new Vector3(400, 400);
                }
            }
        }

        /// <summary>
        /// Keeps the larger of the stored and new counts, but the flag always comes from the latest
        /// call: a stored "3_False" followed by AddGivePotion(h, 2, true) gives "3_True".
        /// </summary>
        public void AddGivePotion(Hero h, int giveNum, bool isPositive = false)
        {
            if (!givePostionDict.ContainsKey(h))
            {
                givePostionDict.Add(h, giveNum + "_" + isPositive);
            }
            else
            {
                string data = givePostionDict[h];
                string[] strs = data.Split('_');
                int num= int.Parse(strs[0]);
                if (num > giveNum)
                {
                    giveNum = num;
                }
                givePostionDict[h] = giveNum + "_" + isPositive;
            }
        }

        void BornPotion()
        {
            // The dictionary indexer throws if focus_hero has no entry; Talking only starts the
            // first meeting for heroes that have one.
            string data = givePostionDict[focus_hero];
            // PhotonTargets.All runs the RPC on every client, the sender included, so all copies
            // of talk_hero_list get the hero.
            photonView.RPC("RpcRpcBornPotion", PhotonTargets.All, data,focus_hero.NetId);
        }

        [PunRPC]
        protected void RpcRpcBornPotion(string data, int hero_id)
        {
            Hero h = PhotonView.Find(hero_id).GetComponent<Hero>();
            if (PhotonNetwork.isMasterClient)
            {
                // A hero already in the list gets nothing, so a repeated RPC cannot spawn a second
                // batch.
                if (talk_hero_list.Contains(h))
                {
                    return;
                }
                string[] strs = data.Split('_');
                bool isPositive = bool.Parse(strs[1]);
                int giveNum = int.Parse(strs[0]);

                if (!isPositive)
                {
                    for (int i = 0; i < giveNum; i++)
                    {

                        // A null potion is skipped, so fewer than giveNum potions can appear.
                        Potion potion = ddSystem.potionMgr.GetAllPotionByRandom();

                        if (null == potion)
                        {
                            continue;
                        }

                        DropEntity dro = potion.GetComponent<DropEntity>();
                                                
                        potion.transform.position = this.crucible.transform.position;

                        // Random.Range on ints excludes the maximum, so dir_y is from -170 to -11
                        // degrees.
                        int dir_y = UnityEngine.Random.Range(-170, -10);

                        float num_y = UnityEngine.Random.Range(2.5f, 5f);
                        // Angles between -60 and -120 degrees, near straight down, have their
                        // strength cut to 70%: dir_y -90 and num_y 4 gives cos(-90°) * 2.8 = 0.
                        if (dir_y < -60 && dir_y > -120)
                        {
                            num_y *= 0.7f;
                        }
                        float y = Mathf.Cos(dir_y * Mathf.PI / 180) * num_y;

                        int dir_x = UnityEngine.Random.Range(-30, -90);
                        float num_x = UnityEngine.Random.Range(2.5f, 4.2f);
                        // dir_x lies between -30 and -90 degrees, so its sine is between -0.5 and
                        // -1 and x is negative: dir_x -30 with num_x 4 gives -2.
                        float x = Mathf.Sin(dir_x * Mathf.PI / 180) * num_x;

                        dro.Drop(y, x,this.crucible.transform.position);
                    }
                }
                else
                {
                    for (int i = 0; i < giveNum; i++)
                    {

                        Potion potion = ddSystem.potionMgr.GetAllPositivePotionByRandom();
                        if (null == potion)
                        {
                            continue;
                        }
                        DropEntity dro = potion.GetComponent<DropEntity>();
                        
                        potion.transform.localPosition = this.crucible.transform.position;

                        // This branch draws from a wider angle range, -210 to 29 degrees, so y can
                        // take either sign.
                        int dir_y = UnityEngine.Random.Range(-210, 30);

                        float num_y = UnityEngine.Random.Range(2.5f, 4.5f);


                        if (dir_y<-60 && dir_y > -120)
                        {
                            num_y *= 0.7f;
                        }
                        float y = Mathf.Cos(dir_y * Mathf.PI / 180) * num_y;

                        int dir_x = UnityEngine.Random.Range(-30, -90);
                        float num_x = UnityEngine.Random.Range(2.5f, 3.5f);
                        float x = Mathf.Sin(dir_x * Mathf.PI / 180) * num_x;

                        dro.Drop(y, x,this.crucible.transform.position);
                    }
                }
                talk_hero_list.Add(h);
                // While fewer heroes have been served than there are entries in type_list, the
                // first meeting is reset so another hero can trigger it.
                if (talk_hero_list.Count<GameSettingMgr.singleton.type_list.Count)
                {
                    m_isMeet = false;
                    ResetFirstMeet();
                }
            }
            else
            {
                talk_hero_list.Add(h);
            }
        }


        public override bool Talking(bool isNeedTurn = false)
        {
            // With no hero in focus nothing happens and false is returned.
            if (null == focus_hero)
            {
                return false;
            }

            if (this.m_isMeet == false)
            {
                // The first-meeting dialogue starts only for a hero that has a potion record and
                // has not yet been served; anyone else gets the ordinary talk.
                if (givePostionDict.ContainsKey(focus_hero) && !talk_hero_list.Contains(focus_hero))
                {
                    if (base.Talking(isNeedTurn))
                    {
                        return true;
                    }
                  
                }
            }
            npc.Talking(isNeedTurn);
            npcAnim.talking();
            return true;
           
        }

        public override void FirstMeetting()
        {
            base.FirstMeetting();
            ddSystem.achievementMgr.GainAchievement(AchievementType.Pharmacist_s_Gratitude);
        }

        protected override void EndFirstMeeting()
        {
            base.EndFirstMeeting();
            // Runs after the base class has closed the meeting, so the potion RPC goes out once
            // the dialogue is finished.
            this.BornPotion();
        }


        public override void InterruptTalking()
        {
            // Interrupting while the last first-meeting line is still on screen resets the
            // meeting, so it plays again from the start next time.
            if (this.IsEndFirstMeetDialog() && false == npc.dialogBox.isTalkingEnd)
            {
                ResetFirstMeet();
            }
            base.InterruptTalking();
        }
    }
}

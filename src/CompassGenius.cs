/*
 * A talent that may, on each stage change, mark one exit of the current stage with a tip prefab.
 * Only the master client rolls the chance from find_room_percent_list, and chapter scenes are
 * skipped. On success it sends the room index to all clients through a Photon RPC after one
 * second. RpcShowTips then places at most one tip beside that exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Solvenex
{
  public class CompassGenius : Genius, Observer
  {
    public GameObject room_tips_prefab;
    DDSystem ddSystem = null;
    public List<int> find_room_percent_list;

    // Use this for initialization
    protected override void Start()
    {
      base.Start();
      ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      EffectiveStageChangeSub.GetInstance().addObserver(this);
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    public override void TakeEffect(Hero h)
    {
      base.TakeEffect(h);
      owner = h;
    }

    Hero owner = null;
    public void onNotify(ObEvent obEvent)
    {
      switch (obEvent.type)
      {
        case ObEventType.EffectiveStageChange:
          if (owner == null) return;
          // Clearing the reference lets RpcShowTips build a fresh tip for the new stage.
          tips_obj = null;
          ShowRoom();
          break;
      }
    }

    public override string Intro
    {
      get
      {
        // The current percent comes from Level - 1, or 0 at level 0. The described percent is the
        // next entry, or the last one at the cap, where the second line is dropped.
        int current_percent = Level == 0 ? 0 : find_room_percent_list[Level - 1];
        int describe_percent = Level >= MaxLevel ? find_room_percent_list[MaxLevel - 1] : find_room_percent_list[Level];
        string l_intro = string.Format(base.Intro,
                                       describe_percent,
                                       current_percent);
        if (Level >= MaxLevel)
        {
          string[] l_str = l_intro.Split('\n');
          l_intro = string.Empty;
          for (int i = 0; i < l_str.Length; ++i)
          {
            if (i == 1)
            {
              continue;
            }
            l_intro += l_str[i] + "\n";
          }
        }
        return l_intro;
      }
    }

    void OnDestroy()
    {
      ClearSelfFromSub();
    }

    public void ClearSelfFromSub()
    {
      EffectiveStageChangeSub.GetInstance().removeObserver(this);
    }

    GameObject tips_obj = null;
    void ShowRoom()
    {
      if (owner == null)
      {
        return;
      }

      if(SceneManager.GetActiveScene().name.Contains("chapter"))
      {
        return ;
      }

      if (PhotonNetwork.isMasterClient)
      {
        int l_percent = find_room_percent_list[Level - 1];
        // Integer Random.Range excludes 100, so the roll runs from 0 to 99: an entry of 30
        // succeeds on 0 to 29, thirty times in a hundred.
        int l_target_percent = UnityEngine.Random.Range(0, 100);
        if (l_target_percent < l_percent)
        {
          StartCoroutine(DelayShowRoom());
        }
      }
    }

    IEnumerator DelayShowRoom()
    {
      yield return new WaitForSeconds(1f);
      // A RoomIndex of -1 sends nothing; otherwise the index read at this moment goes to all
      // clients, the sender included.
      if(ddSystem.stageCtrl.RoomIndex != -1)
      ddSystem.photonView.RPC("RpcCompassGeniusTrigger", PhotonTargets.All, ddSystem.stageCtrl.RoomIndex);
    }

    public void RpcShowTips(int room_index,bool isShowwithOwner = false)
    {
      if (ddSystem == null)
      {
        ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      }
      // When the component is not active and enabled, the old reference is dropped; otherwise an
      // existing tip prevents a second one.
      if(!isActiveAndEnabled)
        tips_obj = null;
      if (tips_obj == null)
      {
        
        StartCoroutine(ShowTips(room_index));
      }
    }

    [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
    IEnumerator ShowTips(int room_index)
    {
      yield return new WaitForSeconds(1f);
      Debug.LogWarning("ShowTips");
      // After a one-second wait, the tip is placed in the stage's item layer at the exit's
      // position, rotated by direction and moved one unit inward: DOWN rotates 180 degrees and
      // adds 1 to y.
      GameStage cur_stage = ddSystem.stageCtrl.cur_stage;
      if (cur_stage != null)
      {
        StageWay l_way = cur_stage.exit_ways[room_index];
        tips_obj = Instantiate(room_tips_prefab) as GameObject;
        tips_obj.transform.parent = cur_stage.item_layer;
        Vector3 l_pos = l_way.transform.localPosition;
        switch (l_way.inputToMove)
        {
          case DIR.DOWN:
            tips_obj.transform.Rotate(0, 0, 180);
            ++l_pos.y;
            break;
          case DIR.UP:
            tips_obj.transform.Rotate(0, 0, 0);
            --l_pos.y;
            break;
          case DIR.LEFT:
            tips_obj.transform.Rotate(0, 0, 90);
            ++l_pos.x;
            break;
          case DIR.RIGHT:
            tips_obj.transform.Rotate(0, 0, -90);
            --l_pos.x;
            break;
        }
        tips_obj.transform.localPosition = l_pos;
      }
    }
  }
}

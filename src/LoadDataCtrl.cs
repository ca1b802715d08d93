/*
 * At start, spawns the record prefab picked by the language value and shows the localized loading
 * tip in white. Half a second later it asks the game data manager to start loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
  public class LoadDataCtrl : MonoBehaviour
  {
    public List<GameObject> ui_record_list;

    // Use this for initialization
    void Start()
    {
      GameObject l_prefab = Instantiate(ui_record_list[(int)GameSettingMgr.singleton.language]) as GameObject;
      UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.record_load_str[GameSettingMgr.singleton.language], UnityEngine.Color.white);
      StartCoroutine(DelayLoadData());
    }

    System.Collections.IEnumerator DelayLoadData()
    {
      yield return new WaitForSeconds(0.5f);
      DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      ddSystem.gameDataMgr.StartLoadData();
    } 
  }
}

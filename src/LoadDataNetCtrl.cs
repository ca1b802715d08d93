/*
 * Half a second after start, finds the system object and asks its game data manager to sync data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
  public class LoadDataNetCtrl : MonoBehaviour
  {

    // Use this for initialization
    void Start()
    {
      StartCoroutine(DelayLoadData());
    }

    System.Collections.IEnumerator DelayLoadData()
    {
      yield return new WaitForSeconds(0.5f);
      DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      ddSystem.gameDataMgr.SyncData();
    }
  }
}

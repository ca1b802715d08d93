/*
 * On the master client only, marks two shop pedestals to offer fixed equipment, then records this
 * object's monster as killed in the manual if it carries MonsterData. Pedestals are searched under
 * the object named goods, or under shop if goods is missing.
 */
using UnityEngine;
using Photon;
namespace Solvenex {
    public class ShopItemMgr:Photon.MonoBehaviour {
        DDSystem ddSystem;

        void Start() {
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            GameObject root = GameObject.Find("goods");
            if (root == null) {
                root = GameObject.Find("shop");
            }

            if (root!=null) {
                //随机摆放保险卡
                ShopItemPedestal[] shopItems = root.GetComponentsInChildren<ShopItemPedestal>();
                int count = shopItems.Length;
                UnityEngine.Random.State state = UnityEngine.Random.state;
                // With at least four pedestals, a seeded pick gets 2 (armor) and the next one,
                // wrapping round, gets 1 (weapon); for example, count 5 and ran 4 mark pedestals 4
                // and 0.
                if (count>=4) {

                    UnityEngine.Random.InitState(ddSystem.GetSyncSeed(transform.name + "_" + transform.GetSiblingIndex() + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex));
                    int ran = UnityEngine.Random.Range(0, count);
                    shopItems[ran].isInsuranceForEquip = 2;
                    ran = (ran + 1) % count;
                    shopItems[ran].isInsuranceForEquip = 1;
                }
                // Restoring the saved state keeps the seeded draw from disturbing other random
                // use.
                UnityEngine.Random.state = state;
            }

            MonsterData monsterData = GetComponent<MonsterData>();
            if (monsterData != null) {
                    ddSystem.manualDataMgr.AddKilledMonster(monsterData.Manual_Name);
            }
        }
    }
}

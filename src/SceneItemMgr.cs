/*
 * Creates over the network the first listed prefab whose name appears inside the given name, and
 * renames the instance to that full name; returns null when no prefab name matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class SceneItemMgr:MonoBehaviour {
        public List<string> sceneItem_prefab_name_list;

        public GameObject GetSceneItemContainName(string name) {
            GameObject sceneItem = null;
            foreach (string pre_name in sceneItem_prefab_name_list) {
                // The first match wins, so list order matters when one prefab name contains
                // another.
                if (name.Contains(pre_name)) {
                    sceneItem = PhotonNetwork.Instantiate(pre_name, new Vector3(50, 50, 0), Quaternion.identity, 0);
                    sceneItem.transform.name = name;
                    break;
                }
            }
            return sceneItem;
        }
    }
}

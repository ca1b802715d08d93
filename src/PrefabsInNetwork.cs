/*
 * Unity component whose public string fields hold prefab names, so each name can be set in the
 * Inspector; the trailing comments give the expected names.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 挂在 GameManager.MyInstance.LookHereNetworkGameGameObject 上，用来挂载预设个人可编辑设置
    /// 挂载 加入双端物体池的 prefab
    /// </summary>
    public class PrefabsInNetwork : MonoBehaviour
    {
        public string character_prefab_name;    // "Character"
        public string character_cocoon_prefab_name; // "Character_Cocoon"
        public string character_dog_prefab_name;    // "Character_Dog"
        public string character_frog_prefab_name;   // "Character_Frog"
        public string character_werewolf_prefab_name;   // "Character_Werewolf"
        public string character_demon_prefab_name;   // "Character_Demon"
        public string character_nightmareShadow_prefab_name;   // "Character_NightmareShadow"
        public string character_yoyo_prefab_name;   // "Character_Yoyo"

        /// <summary>
        /// Monster and teammate names come in their own groups, apart from the character prefab
        /// names above; each field holds one prefab name string.
        /// </summary>
        public string monster_dog_prefab_name;   // "Monster_Dog"
        public string monster_frog_prefab_name;  // "Monster_Frog"

        public string teammate_dog_prefab_name;   // "Teammate_Dog"
        public string teammate_frog_prefab_name;  // "Teammate_Frog"
        public string teammate_werewolf_prefab_name;  // "Teammate_Werewolf"
    }
}

/*
 * On enable, writes each clip into the shared AudioMgr clip list at the index of its category's
 * name. The category list must be at least as long as the clip list, and every category name must
 * already be a key.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class AudioSyncLoad : MonoBehaviour
    {
        public List<AudioCategory> aduioCategory_list;

        public List<AudioClip> audioClip_list;

        public void OnEnable()
        {
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            for (int i = 0; i < audioClip_list.Count; i++)
            {
                AudioCategory category = aduioCategory_list[i];
                int index = ddSystem.audioMgr.clip_dict_keys.IndexOf(category.ToString());
                ddSystem.audioMgr.clip_dict_values[index] = audioClip_list[i];
            }
        }
    }
}

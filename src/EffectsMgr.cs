/*
 * Hands out effect objects by name, reusing a pooled instance of that name before making a new one
 * from the matching prefab. Each request first drops pool entries whose objects have been
 * destroyed. New and reused effects are parented to the current stage's effect layer, or to this
 * object when no stage is loaded. The capped overload counts the instances of a name still playing
 * and, at the cap, restarts the one earliest in pool order instead of making another.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Pools the visual effects (on system/EffectsMgr). An effect that has played out sets
    /// can_reues and is handed out again for the next request of the same name.
    /// </summary>
    public class EffectsMgr : MonoBehaviour
    {
        public List<Effect> effect_prefab_list;

        private List<Effect> effect_pool = new List<Effect>();

        private Effect GetPrefab(string effect_name)
        {
            if (effect_prefab_list == null)
            {
                return null;
            }
            foreach (Effect prefab in effect_prefab_list)
            {
                if (prefab != null && prefab.name == effect_name)
                {
                    return prefab;
                }
            }
            return null;
        }

        public GameObject getEffectByName(string effect_name)
        {
            // Unity's null check matches destroyed objects, so an effect destroyed elsewhere is
            // dropped here and never handed out.
            effect_pool.RemoveAll(e => e == null);
            foreach (Effect effect in effect_pool)
            {
                if (effect.name == effect_name && effect.can_reues)
                {
                    return Reuse(effect);
                }
            }
            Effect prefab = GetPrefab(effect_name);
            if (prefab == null)
            {
                Debug.LogError("No effect named " + effect_name);
                return null;
            }
            Effect new_effect = Instantiate(prefab, GetEffectLayer());
            // Instantiate names the copy with a "(Clone)" suffix; renaming it to effect_name lets
            // the pool's name match find it later.
            new_effect.transform.name = effect_name;
            effect_pool.Add(new_effect);
            return new_effect.gameObject;
        }

        /// <summary>
        /// At local position pos; at most max_num of this effect play at once, beyond that the
        /// oldest one starts again here.
        /// </summary>
        public GameObject getEffectByName(string effect_name, Vector3 pos, int max_num)
        {
            effect_pool.RemoveAll(e => e == null);
            int playing_num = 0;
            Effect oldest = null;
            foreach (Effect effect in effect_pool)
            {
                if (effect.name == effect_name && !effect.can_reues)
                {
                    playing_num++;
                    if (oldest == null)
                    {
                        oldest = effect;
                    }
                }
            }
            GameObject obj;
            // With max_num 2 and two playing, a third request restarts the first one. With none
            // playing, oldest stays null, so an idle or new one is used, even when max_num is 0.
            if (playing_num >= max_num && oldest != null)
            {
                // Moving it to the end makes the next playing one the oldest, so repeated requests
                // cycle through them.
                effect_pool.Remove(oldest);
                effect_pool.Add(oldest);
                obj = Reuse(oldest);
            }
            else
            {
                obj = getEffectByName(effect_name);
            }
            if (obj != null)
            {
                obj.transform.localPosition = pos;
            }
            return obj;
        }

        private GameObject Reuse(Effect effect)
        {
            // A pooled effect stays under the layer it was made in, which may belong to an earlier
            // stage, so it is moved to the current one.
            effect.transform.SetParent(GetEffectLayer());
            effect.gameObject.SetActive(true);
            // init is called only on reuse; a freshly instantiated effect does not pass through
            // here.
            effect.init();
            return effect.gameObject;
        }

        private Transform GetEffectLayer()
        {
            DDSystem ddSystem = DDSystem.Instance;
            if (ddSystem != null && ddSystem.stageCtrl != null && ddSystem.stageCtrl.cur_stage != null)
            {
                return ddSystem.stageCtrl.cur_stage.effect_layer;
            }
            return transform;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Plays and stops the particle systems of an object by index (from animation events or
    /// code). The systems in ps_sacle_list take the object's facing: their x scale follows the
    /// sign of the object's own.
    /// </summary>
    public class ParticlePlayEvent : MonoBehaviour
    {
        public List<ParticleSystem> ps_list;

        public List<ParticleSystem> ps_sacle_list = new List<ParticleSystem>();

        [DoNotRename]
        public void PlayParticleSystem(int index)
        {
            if (ps_list != null && index >= 0 && index < ps_list.Count && ps_list[index] != null)
            {
                ps_list[index].gameObject.SetActive(true);
                ps_list[index].Play();
            }
        }

        [DoNotRename]
        public void StopParticleSystem(int index)
        {
            if (ps_list != null && index >= 0 && index < ps_list.Count && ps_list[index] != null)
            {
                ps_list[index].Stop();
            }
        }

        void LateUpdate()
        {
            float sign = transform.lossyScale.x < 0 ? -1f : 1f;
            for (int i = ps_sacle_list.Count - 1; i >= 0; i--)
            {
                ParticleSystem ps = ps_sacle_list[i];
                if (ps == null)
                {
                    ps_sacle_list.RemoveAt(i);
                    continue;
                }
                Vector3 scale = ps.transform.localScale;
                scale.x = Mathf.Abs(scale.x) * sign;
                ps.transform.localScale = scale;
            }
        }
    }
}

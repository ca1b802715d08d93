/*
 * Base class for spawned effects. Start calls init, which clears can_reues, finds the DDSystem on
 * the object named system if none is set, and plays effect_se through the audio manager unless
 * that name is empty.
 */
using UnityEngine;

namespace Solvenex
{
    public class Effect : Entity
    {
        [System.NonSerialized]
        public bool can_reues = false;

        public string effect_se;

        protected override void Start()
        {
            base.Start();

            init();
        }

        public virtual void init()
        {
            can_reues = false;
            if (null == ddSystem)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if (!effect_se.Equals(string.Empty))
            {
                ddSystem.audioMgr.playSoundEffect(effect_se);
            }
        }
    }
}

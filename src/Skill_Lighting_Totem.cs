/*
 * A lightning totem that plays born, then replays idle once per AnimEvtLoop call, until a loop
 * limit sends it to die. It sets its own damage to 10 on the first child's damageObject.
 * RpcCastCrystal spawns a pooled lightning effect that copies this totem's facing, tag, damage and
 * team.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Solvenex
{
    public class Skill_Lighting_Totem : Entity
    {
        public GameObject lightling_prefab;
        private int loop_times;

        protected Animator _animator;

        private DamageInfo _damageInfo;

        public float cast_interval;
        private float cast_timer;

        private bool isOver;

        private int atk_damage;

        [SerializeField]
        private int loop_time_limits = 5;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            loop_times = 0;
            _animator = GetComponent<Animator>();
            transform.SetParent(ddSystem.stageCtrl.cur_stage.temp_objs_layer);

            // Expects the first child to hold a damageObject with DamageInfo; damage is forced to
            // 10 and cached for spawned lightning.
            _damageInfo = transform.GetChild(0).Find("damageObject").GetComponent<DamageInfo>();
            _damageInfo.damage = 10;
            atk_damage = _damageInfo.damage;
            _animator.Play("Base Layer.born", 0, 0f);
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            if (isOver)
                return;
        }

        private void AnimEvtLoop()
        {
            // With loop_time_limits 5, calls one to six replay idle as loop_times goes from 0 to
            // 6. The seventh call sees 6 > 5 and plays die.
            if (loop_times > loop_time_limits)
            {
                _animator.Play("Base Layer.die", 0, 0f);
                return;
            }

            loop_times++;
            _animator.Play("Base Layer.idle", 0, 0f);
        }

        #region RPC
        private void RpcCastCrystal(Vector3 cast_pos)
        {
            // The effect is fetched by prefab name from the effects manager, so the prefab name
            // must be known to it.
            GameObject instanceObject = ddSystem.effectsMgr.getEffectByName(lightling_prefab.name);
            instanceObject.transform.position = cast_pos;
            instanceObject.GetComponent<Entity>().changeDir(getDir());

            DamageInfo instanceDamageInfo = instanceObject.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            instanceDamageInfo.tag = _damageInfo.tag;
            instanceDamageInfo.damage = atk_damage;
            instanceDamageInfo.attacker_team_type = _damageInfo.attacker_team_type;
        }
        #endregion
    }
}

/*
 * Spawns a sakura slash effect after _delayTime seconds at this object's position and destroys
 * itself two seconds later. isPlayerSkill chooses between two otherwise identical coroutines. One
 * gives the slash fixed damage 15; the player version gives _damage. Both use hard_value 10 and a
 * random 50% horizontal flip.
 */
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Hideyoshi_SakuraExecute : MonoBehaviour
    {
        [SerializeField]
        public GameObject _sakuraExecuteEffect;

        private bool _isOver;

        private DDSystem _ddSystem;
        private ParticleSystem _particleSystem;

        public bool isPlayerSkill;

        public float _delayTime = 1.1f;
        public int _damage = 60;

        // Use this for initialization
        void Start()
        {
            // Requires a scene object named system with a DDSystem; its stage supplies the parent
            // layer for the spawned effect.
            _ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            _particleSystem = GetComponent<ParticleSystem>();

            if (!isPlayerSkill)
                DoSakuraExecute(_delayTime);
            else
                DoSakuraExecute_PlayerSkill(_delayTime);
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void DoSakuraExecute(float deltaTime)
        {
            StartCoroutine(DelaySakuraExecute(deltaTime));
        }

        private IEnumerator DelaySakuraExecute(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            _particleSystem.Stop();
            // Uses Unity's shared random state, which is not seeded here, so the flip is not tied
            // to any seed.
            bool isReverse = Random.value > 0.5f ? true : false;
            GameObject sakuraExecute = Instantiate(_sakuraExecuteEffect, _ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            sakuraExecute.transform.position = transform.position;
            if (isReverse)
                sakuraExecute.transform.SetLocalScaleX(-1);

            DamageInfo info = sakuraExecute.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            // Fixed at 15 regardless of _damage; only the player path reads _damage.
            info.damage = 15;
            info.hard_value = 10;

            yield return new WaitForSeconds(2);
            Destroy(this.gameObject);
        }

        private void DoSakuraExecute_PlayerSkill(float deltaTime)
        {
            StartCoroutine(DelaySakuraExecute_PlayerSkill(deltaTime));
        }

        private IEnumerator DelaySakuraExecute_PlayerSkill(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);

            _particleSystem.Stop();
            bool isReverse = Random.value > 0.5f ? true : false;
            GameObject sakuraExecute = Instantiate(_sakuraExecuteEffect, _ddSystem.stageCtrl.cur_stage.temp_objs_layer);
            sakuraExecute.transform.position = transform.position;
            if (isReverse)
                sakuraExecute.transform.SetLocalScaleX(-1);

            DamageInfo info = sakuraExecute.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            info.damage = _damage;
            info.hard_value = 10;

            yield return new WaitForSeconds(2);
            Destroy(this.gameObject);
        }
    }
}

/*
 * Applies a temporary team-wide buff while following the caster. Initialisation snaps the object
 * to the owner. A coroutine then waits half a second, picks attack or defence at random, attaches
 * a visual under every hero in ddSystem.heros and multiplies the chosen factor by 1.2. After
 * duration it divides the factor back, destroys the visuals and sets destroy_timer. The object
 * also observes stage-change events to reparent itself, and it unsubscribes when destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // DivneGrace
    //

    public class DivneGrace : ExtraObjInNet, Observer
    {
        public float duration;
        public GameObject divneGraceBuff;

        List<GameObject> buffList;

        float duration_timer;
        int type;
        float atk_up;
        float def_up;
        
        private Transform _noumenon;
        /// <summary>
        /// Looked up on first use and cached; Update relies on it to reactivate the noumenon child.
        /// </summary>
        private Transform noumenon
        {
            get
            {
                if (_noumenon == null)
                {
                    _noumenon = transform.Find("noumenon");
                }

                return _noumenon;
            }
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();

            if(owner_net != null)
            {
                Vector3 pos = owner_net.transform.position;
                pos.y -= 0.02f;
                transform.position = pos;
            }

            // Both multipliers are undone by dividing by the same value, so a factor of 1.0 goes
            // to 1.2 and back to 1.0 within float rounding.
            atk_up = 1.2f;
            def_up = 1.2f;
            buffList = new List<GameObject>();


            DivneGraceSkill();

            //侦听Sub
            BeforeStageChangeSub.getInstance().addObserver(this);
            StageChangedSub.getSingleton().addObserver(this);
        }

        protected override void Update()
        {
            base.Update();

            if (!IsInitOver)
            {
                return;
            }

            //持续跟随施法者移动
            if(owner_net != null){
                Vector3 pos = owner_net.transform.position;
            
                pos.y -= 0.02f;
                transform.position = pos;
            }

            if (!noumenon.gameObject.activeSelf)
            {
                noumenon.gameObject.SetActive(true);
            }

            duration_timer += Time.deltaTime;
            // Hard lifetime of twice duration, for example 10 seconds for a duration of 5.
            // Destroying the object stops the coroutine, so this must exceed 0.5 + duration for
            // the factors to be divided back.
            if (duration_timer > duration * 2f)
            {
                Destroy(gameObject);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClearSelfFromSub();
        }

        public void onNotify(ObEvent obEvent)
        {
            if (obEvent.type == ObEventType.BeforeStageChange)
            {
                // Before a stage change the object moves under ddSystem, out of the current stage;
                // after the change it is placed into the new stage's other_layer.
                transform.parent = ddSystem.transform;
            }
            if (obEvent.type == ObEventType.StageChanged)
            {
                transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
            }
        }

        private void DivneGraceSkill()
        {
            StartCoroutine(RpcDivneGrace_Process());
        }

        IEnumerator RpcDivneGrace_Process()
        {
            yield return new WaitForSeconds(0.5f);

            // Even split: type 0 boosts attack_damage_factor, type 1 boosts damage_factor.
            if (Random.value < 0.5f)
                type = 0;
            else
                type = 1;

            foreach (Hero hero in ddSystem.heros)
            {
                // Each visual copies the prefab's name, scale and rotation and sits at a fixed
                // local offset under the hero's noumenon.
                GameObject graceBuff = MonoBehaviour.Instantiate(divneGraceBuff);

                graceBuff.transform.name = divneGraceBuff.transform.name;
                graceBuff.transform.parent = hero.NoumenonTransform.transform;
                graceBuff.transform.localPosition = new Vector3(0, 0.16f, 0.1f);
                graceBuff.transform.localScale = divneGraceBuff.transform.localScale;
                graceBuff.transform.localRotation = divneGraceBuff.transform.localRotation;

                buffList.Add(graceBuff);
            }

            if(type == 0){
                UnityEngine.Debug.LogWarning("DivneGrace ATK");

                foreach (Hero hero in ddSystem.heros){
                    hero.attack_damage_factor *= atk_up;
                }
            }else{
                UnityEngine.Debug.LogWarning("DivneGrace DEF");

                foreach (Hero hero in ddSystem.heros){
                    hero.damage_factor *= def_up;
                }
            }

            yield return new WaitForSeconds(duration);

            if(type == 0){
                // The reversal walks ddSystem.heros again, so it applies to whichever heroes are
                // in the list at that moment.
                foreach (Hero hero in ddSystem.heros){
                    hero.attack_damage_factor /= atk_up;
                }
            }else{
                foreach (Hero hero in ddSystem.heros){
                    hero.damage_factor /= def_up;
                }
            }

            UnityEngine.Debug.LogWarning("DivneGrace Buff end");

            // Walking backwards keeps the indices valid while entries are removed; each visual is
            // destroyed before it leaves the list.
            for (int i = buffList.Count - 1; i >= 0; i--)
            {
                Destroy(buffList[i]);
                buffList.Remove(buffList[i]);
            }

            buffList.Clear();

            destroy_timer = 1f;
        }

        /// <summary>
        /// Called from OnDestroy, so this object is detached from both subjects when it is
        /// destroyed.
        /// </summary>
        public void ClearSelfFromSub()
        {
            BeforeStageChangeSub.getInstance().removeObserver(this);
            StageChangedSub.getSingleton().removeObserver(this);
        }
    }

}

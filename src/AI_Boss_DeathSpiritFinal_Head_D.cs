/*
 * A head that, when Born runs, drops head_main into the Background sorting layer and moves it back
 * to Entity 13 seconds later. BossDie returns it to Background. Attacks and movement come
 * unchanged from the base class.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
    public class AI_Boss_DeathSpiritFinal_Head_D : AI_Boss_DeathSpiritFinal_Head_Base
    {
        public GameObject head_main;
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
        }

        public override void Born()
        {
            base.Born();
            GameObjectProcessor.ChangeObjectSortingLayer(head_main, "Background", null, 5);
            StartCoroutine(BornTimer());
        }

        IEnumerator BornTimer()
        {
            yield return new WaitForSeconds(13f);
            GameObjectProcessor.ChangeObjectSortingLayer(head_main, "Entity", null, -1);
        }

        public override void BossDie()
        {
            base.BossDie();
            GameObjectProcessor.ChangeObjectSortingLayer(head_main, "Background", null, 5);
        }
    }
}

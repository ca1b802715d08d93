/*
 * Adds the hero's movement speed to the creature data sent through Photon serialization. Each
 * subclass calls its base first, so the hero field is written and read after the creature fields,
 * and both sides must keep this same order.
 */
using System;
using UnityEngine;

namespace Solvenex{
    public class HeroBaseFrequentlyChangeSerializeView : CreatureFrequentlyChangeSerializeView
    {
        protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {

            base.OnPhotonSerializeView(stream, info);
            // entity_state is cast to HeroStatePun, so this view only works on an entity whose
            // state is of that type.
            HeroStatePun hero_state = (HeroStatePun)entity_state;
            if (stream.isWriting)
            {
                // Sends the speed with a -35 to 35 range and a 0.01 step, passed along with the
                // value.
                stream.SendNext(hero_state.hero_move_speed, -35, 35, 0.01f);

            }
            else
            {
                try
                {
                    // Reads the value in the same position it was written; if the read fails, the
                    // error is logged and the old speed stays.
                    hero_state.hero_move_speed = (float)stream.ReceiveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError("hero_state " + hero_state);
                    Debug.LogError("hero_state.hero_move_speed " + hero_state.hero_move_speed);

                }
            } 

        }
    }

    public class HeroInfrequentlyChangeSerializeView : CreatureInfrequentlyChangeSerializeView
    {


        protected override void Start()
        {
            base.Start();

        }

        protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {

            base.OnPhotonSerializeView(stream, info);

            HeroStatePun hero_state = (HeroStatePun)entity_state;
        }
    }

}

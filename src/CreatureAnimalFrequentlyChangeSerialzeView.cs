/*
 * Adds the animal creature's current animator state to the frequent Photon sync. It goes after the
 * base entity fields: the owner writes it as an int and remote copies read it back in that same
 * slot.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
	public class CreatureAnimalFrequentlyChangeSerialzeView : EntityFrequentlyChangeSerializeView
	{
		protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream, info);

			if (stream.isWriting == true)
			{
				var c_state = (CreatureAnimalStatePun)entity_state;
				stream.SendNext(c_state.animator_cur_state, int.MinValue, int.MaxValue, 1f);
			}
			else
			{
				var c_state = (CreatureAnimalStatePun)entity_state;
				c_state.animator_cur_state = (int)stream.ReceiveNext();
			}
		}
	}
}

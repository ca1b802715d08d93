/*
 * Extends the frequent entity sync for creatures with the body height and the animator state. Both
 * are sent after the base fields and read back in that same order. On the receiving side, a read
 * failure is caught and logged along with the current state values, so the exception does not
 * propagate.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
	public class CreatureFrequentlyChangeSerializeView : EntityFrequentlyChangeSerializeView
	{
		protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream, info);
			var c_state = (CreatureStatePun)entity_state;
			if (stream.isWriting == true)
			{
				stream.SendNext(entity_state.noumenon_y, 0, 7, 0.01f);
				stream.SendNext(c_state.animator_cur_state, int.MinValue, int.MaxValue, 1f);
			}
			else
			{
				try
				{
					entity_state.last_noumenon_y = entity_state.noumenon_y;
					// Reads must follow the write order exactly: height first, then animator
					// state.
					entity_state.noumenon_y = (float)stream.ReceiveNext();
					c_state.animator_cur_state = (int)stream.ReceiveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogError(name + " " + e);
					Debug.LogError("entity entity_state.noumenon_y  " + entity_state.noumenon_y);
					Debug.LogError("creature_state.currentHp   " + c_state.currentHp);
					Debug.LogError("creature_state.anim_speed_factor   " + c_state.anim_speed_factor);
					Debug.LogError("creature_state.animator_cur_state   " + c_state.animator_cur_state);
				}
			}
		}
	}
}

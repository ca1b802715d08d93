/*
 * Creature version of the infrequent entity sync; both overrides only defer to the base class and
 * add no data of their own.
 */
using Photon;
using UnityEngine;

namespace Solvenex
{
	public class CreatureInfrequentlyChangeSerializeView : EntityInfrequentlyChangeSerializeView
	{
		protected override void Start()
		{
			base.Start();
		}

		protected override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{
			base.OnPhotonSerializeView(stream, info);
			var c_state = (CreatureStatePun)entity_state;
		}
	}
}

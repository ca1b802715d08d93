/*
 * Logs a warning whenever Photon reports a connection to the master server or a created room,
 * after running the base PunBehaviour handlers.
 */
namespace Solvenex
{

    using UnityEngine;
    using System.Collections;
    using Hashtable = ExitGames.Client.Photon.Hashtable;

    public class PunEventCallBack : Photon.PunBehaviour
    {
        public override void OnConnectedToMaster()
        {
            base.OnConnectedToMaster();
            Debug.LogWarning("OnConnectedToMaster");
        }

        public override void OnCreatedRoom()
        {
            base.OnCreatedRoom();
            Debug.LogWarning("OnCreatedRoom");
        }

    }
}

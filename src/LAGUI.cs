/*
 * Shows network latency as coloured text during online multiplayer, and disables itself in any
 * other mode or when Photon is not connected. The master client shows its own ping every second.
 * Other clients combine their own ping with the master's ping read from DDSystem. Both loops clear
 * the text and stop once the game type is no longer online. The two event handlers form a round
 * trip: the master sends the message back to its sender, and the receiver turns the elapsed time
 * into a delay.
 */
using UnityEngine;
using System.Collections;
using TMPro;
namespace Solvenex
{
	public class LAGUI : MonoBehaviour
	{
		TextMeshProUGUI lag_text;
		DDSystem ddSystem;

		void Start()
		{
			ddSystem = GameObject.Find ("system").GetComponent<DDSystem> ();
			lag_text = GetComponent<TextMeshProUGUI> ();
			if (GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer) 
			{
				if (PhotonNetwork.connected == true) 
				{
					if (PhotonNetwork.isMasterClient == true) 
					{
						StartCoroutine (CheckServerLag ());
					}
					else
					{
						StartCoroutine (CheckClientLag ());
					}
				}
				else
				{
					gameObject.SetActive (false);
				}
			}
			else
			{
				gameObject.SetActive (false);
			}
		}

		IEnumerator CheckServerLag()
		{
			while (true) 
			{
				if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer) 
				{
					lag_text.text = string.Empty;
					break;
				}
				int delta_time = PhotonNetwork.GetPing ();
				ddSystem.SyncPlayerPing ();
				ShowPing (delta_time);
				yield return new WaitForSeconds (1);
			}
		}

		IEnumerator CheckClientLag()
		{
			while (true) 
			{
				if (GameSettingMgr.singleton.gameType != GameType.OnlineMutilPlayer) 
				{
					lag_text.text = string.Empty;
					break;
				}
				int self_ping = PhotonNetwork.GetPing ();
				ddSystem.SyncPlayerPing ();
				// 4000 is used when there is no master client to read a ping from.
				int server_ping = 4000;
				if (PhotonNetwork.masterClient != null) 
				{
					server_ping = ddSystem.GetPlayerPing (PhotonNetwork.masterClient.ID);
				}
				// One side is doubled when the two pings differ by half or more. For example, a
				// self ping of 100 and a server ping of 200 give a rate of 2, so the server ping
				// becomes 400. The sum of 500 is then halved to 250, which shows in red.
				float rate = server_ping / (float)self_ping;
				if (rate >= 1.5f) 
				{
					server_ping *= 2;
				}
				else if (rate <= 0.67f) 
				{
					self_ping *= 2;
				}
				int ping = server_ping + self_ping;
				ping = (int)(ping * 0.5f);
				ShowPing (ping);
				yield return new WaitForSeconds (1);
			}
		}

		void ShowPing(int ping)
		{
			string show_str = ping.ToString ();
			// Below 100 ms is green, 100 to 249 ms is orange, and 250 ms or more is red.
			if (ping < 100) 
			{
				show_str = "<color=green>" + ping + "ms</color>";
			}
			else if (ping < 250) 
			{
				show_str = "<color=orange>" + ping + "ms</color>";
			}
			else
			{
				show_str = "<color=red>" + ping + "ms</color>";
			}
			lag_text.text =  show_str;
		}

		void OnEventServerReceiveLagMsg(UICallMethodEventMessage msg)
		{
			int sender_id = msg.int_para;
			// The reply goes only to a sender still listed among the actors; otherwise the message
			// is dropped.
			if (PhotonNetwork.networkingPeer.mActors.ContainsKey (sender_id)) 
			{
				PhotonPlayer target = PhotonNetwork.networkingPeer.mActors[sender_id];
				msg.method_name = "OnEventClientReceiveLagMsg";
				UIMessageRpcReceiver.Instance.photonView.RPC ("RpcUICallMethodEvent", target, msg);
			}
		}

		void OnEventClientReceiveLagMsg(UICallMethodEventMessage msg)
		{
			// string_para holds the sender's realtimeSinceStartup at send time. The elapsed
			// seconds become milliseconds, one send interval is removed, the result is clamped at
			// zero and scaled by 0.6. For example, 0.2 s with a sendRate of 20 gives 200 − 50 =
			// 150, which becomes 90 ms.
			float old_time = float.Parse (msg.string_para);
			float delta_time = Time.realtimeSinceStartup - old_time;
			if (delta_time < 0) 
			{
				delta_time = 0;
			}
			delta_time *= 1000f;
			delta_time -= 1000 / PhotonNetwork.sendRate;
			if (delta_time < 0) 
			{
				delta_time = 0;
			}
			delta_time *= 0.6f;
			lag_text.text = (int)(delta_time) + " ms";
		}

	}
}

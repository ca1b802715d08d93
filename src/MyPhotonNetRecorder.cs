/*
 * Measures how often Photon serialization updates arrive. The owner sends a bool that flips on
 * every tick, and receivers keep the PhotonNetwork.time of the last five arrivals so
 * GetAverageNetInterval can average the gaps. Start groups each instance under one container
 * beneath DDSystem and names it from its first instantiation datum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
public class MyPhotonNetRecorder : Photon.MonoBehaviour, IPunObservable
{
	private bool _PhotonSerialize_bool = false; 
	[System.NonSerialized]
	public int signal = -1;
	[System.NonSerialized]
	public Queue<double> m_NetFrameTime = new Queue<double>();
	
    void Start()
    {
		//设置自身的transform
		var myPhotonNetRecorder = DDSystem.Instance.transform.Find("MyPhotonNetRecorder");
		if(myPhotonNetRecorder == null){
			myPhotonNetRecorder = new GameObject("MyPhotonNetRecorder").transform;
			myPhotonNetRecorder.parent = DDSystem.Instance.transform;
		}
		transform.parent = myPhotonNetRecorder;
		
		//设置网络动画名字
		signal = (int)photonView.instantiationData[0];
		name = "MyPhotonNetRecorder" + signal;
    }
	
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
			stream.SendNext(_PhotonSerialize_bool);
			_PhotonSerialize_bool = !_PhotonSerialize_bool;
        }
        else {
			// The received value is discarded; only the arrival time is recorded.
			stream.ReceiveNext ();
			
			m_NetFrameTime.Enqueue(PhotonNetwork.time);
             if (m_NetFrameTime.Count > 5)
             {
                 m_NetFrameTime.Dequeue();
             }
		}
    }
	
	/// <summary>
	/// 取得平均每帧时间
	/// </summary>
	/// <returns>The average net interval.</returns>
	public float GetAverageNetInterval() {
		var timeList = m_NetFrameTime.ToArray();
		if (timeList.Length < 3)
			return 0.05f;
		// With 5 samples spanning 0.2 s, the result is 0.2 / 4 = 0.05. Fewer than 3 samples return
		// 0.05 as the default.
		float elapsed = (float)(timeList[timeList.Length - 1] - timeList[0]) / (timeList.Length - 1);
		return elapsed;
	}
}
}

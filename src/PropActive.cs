using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 主动的道具的父类.
	/// </summary>
	public class PropActive : Photon.MonoBehaviour 
	{
		protected DDSystem ddSystem;


		protected Props props;

		public bool isNeedTrap = false;

		/// <summary>
		/// Start of MonoBehaviour callback.
		/// </summary>
		public virtual void Start()
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			props = GetComponent<Props>();
		}

		public virtual void Use()
		{
			
		}
	}
}

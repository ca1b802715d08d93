using UnityEngine;


namespace Solvenex
{
	/// <summary>
	/// 挂件召唤出的怪物.
	/// </summary>
	public class LostPendentMonster : MonoBehaviour
	{
		
	}
}

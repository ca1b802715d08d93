using UnityEngine;


namespace Solvenex
{
	 /// <summary>
	 /// 诱捕器落地后的状态
	 /// </summary>
	public class HunterTrapInGround :MonoBehaviour
	{
		
	}
	
}

using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Has no behaviour; it only exists as a component on an object.
	/// </summary>
	public class ChapterFinal_CheckIsHadWeapon : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
		
		}

		void Update ()
		{

		}
	}
}

/*
 * Gives the portal actions it can run. It can summon the death NPC after 1 second or hide it. It
 * can pulse a camera vignette at strength 0.2 or 0.5. It can also show the fire environment and
 * start its burning sound through the system's audio manager.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	public class ChapterFinal_portal : MonoBehaviour
	{
		public ChapterFinal_DeathNpc monster;
		public GameObject fire_enviroment;
		// Use this for initialization
		void Start ()
		{

		}

		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		IEnumerator summonMonster()
		{
			yield return new WaitForSeconds( 1 );

			monster.beginSummon();	
		}

		public void HideMonster()
		{
			monster.BeginHideMonster();
		}

		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		void vignetteCamTiny()
		{
			Camera.main.GetComponent< CameraEffectCtrl >().vignetteCamera( 5 , 0.2f, true );
		}


		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		void vignetteCam()
		{
			Camera.main.GetComponent< CameraEffectCtrl >().vignetteCamera( 5 , 0.5f, true  );
		}

		[OPS.Obfuscator.Attribute.DoNotRenameAttribute]
		void bornFire()
		{
			fire_enviroment.SetActive( true );
			GameObject.Find( "system" ).GetComponent< DDSystem >().audioMgr.playSoundEffect( "fire_environmentBurning" , true , false , true );
		}
	}
}

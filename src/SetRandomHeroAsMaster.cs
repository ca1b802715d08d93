/*
 * On its first Update, assigns a randomly chosen hero from the system's hero list as master of the
 * summon on this object.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex {
    public class SetRandomHeroAsMaster:MonoBehaviour
    {
    	private bool isInit=false;
    	private void Update()
    	{
    		if(!isInit)
    		{
    			isInit=true;
    			init_();
    		}
    	}
    	private void init_()
    	{
            DDSystem ddSys = GameObject.Find("system").GetComponent<DDSystem>();
            AI_CharacterSummon_Monster thisMonster =GetComponent<AI_CharacterSummon_Monster>();
            if(thisMonster != null){
                 // Integer Random.Range excludes its upper bound, so i is a valid index from 0 to
                 // Count-1.
                 int i = UnityEngine.Random.Range(0,ddSys.heros.Count);
                Hero h = ddSys.heros[i];
                thisMonster.master = h;
            }

    	}
    }
}

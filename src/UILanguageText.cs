/*
 * A component whose Awake is empty, so it adds no behaviour.
 */
using UnityEngine;
using TMPro;

namespace Solvenex{
    /// <summary>
    /// 语言文本
    /// </summary>    
	public class UILanguageText : MonoBehaviour 	
    {
		void Awake()
        {
        }
		
	}
}

/*
 * A component that carries an equipment attribute value for other code.
 */
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// 组件附加的数据，不限制于属性.
	/// </summary>
	public class PropsCommon : MonoBehaviour
	{
		public Equipment.EquipAttribute attr;

	}
}

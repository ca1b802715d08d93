/*
 * Holds a DamageSourceInfo on a GameObject so other components can read it.
 */
using UnityEngine;

namespace Solvenex {
public class DamageSourceCom : MonoBehaviour {
	public DamageSourceInfo damageSourceInfo;
}

}

/*
 * Mirrors the facing of character every frame: a negative x scale on it gives this object turn_vec
 * as its scale, otherwise normal_vec, and with no character nothing changes.
 */
using UnityEngine;


public class FreeToBuyTipObj:MonoBehaviour {
    [System.NonSerialized] public Transform character;
    [System.NonSerialized] public Vector3 normal_vec;
    [System.NonSerialized] public Vector3 turn_vec;

    void Update () {
        if (character != null) {

            if (character.localScale.x < 0) {
                this.transform.localScale = turn_vec;
            }else {
                this.transform.localScale = normal_vec;
            }
        }
    }
}

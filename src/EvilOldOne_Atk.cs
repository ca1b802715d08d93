/*
 * Component whose Start and Update have empty bodies, so it adds no behaviour.
 */
using UnityEngine;

namespace Solvenex{
    public class EvilOldOne_Atk : MonoBehaviour{
        private void Start(){
        }

        private void Update(){
        }
    }
}

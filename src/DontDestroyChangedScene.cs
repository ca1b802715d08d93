/*
 * On Start, keeps this object alive across scene loads and registers it with the shared
 * DontDestroyObjMgr list, so it can later be destroyed with the others in one call.
 */
using UnityEngine;

namespace Solvenex
{
    public class DontDestroyChangedScene : MonoBehaviour
    {

        // Use this for initialization
        void Start ()
        {
            PhotonView mPV =  GetComponent<PhotonView>();

            // Both branches take the same two steps, so whether a PhotonView is found does not
            // change the outcome.
            if ( mPV != null)
            {
                DontDestroyOnLoad(gameObject);
                DontDestroyObjMgr.getSingleton().addObj(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                DontDestroyObjMgr.getSingleton().addObj(gameObject);
            }
        }
    }
}

/*
 * Keeps one lazily created list of objects that were kept across scene loads, so they can be
 * destroyed together. Objects are added through addObj. destroyAllObj removes objects with an
 * active PhotonView through Photon, destroys the rest at once, and then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class DontDestroyObjMgr
    {
        private static DontDestroyObjMgr mgr;
        List<GameObject> objs;

        private DontDestroyObjMgr()
        {
            objs = new List<GameObject>();
        }

        public static DontDestroyObjMgr getSingleton()
        {
            if ( null == mgr)
            {
                mgr = new DontDestroyObjMgr();
            }
            return mgr;
        }

        public void addObj(GameObject obj)
        {
            objs.Add(obj);
        }

        public void destroyAllObj()
        {
            // Entries that Unity has already destroyed compare equal to null through
            // UnityEngine.Object's equality operator, so they are skipped.
            foreach (var item in objs)
            {
                if ( null != item)
                {
                    PhotonView pv = item.GetComponent<PhotonView>();

                    if (pv != null && pv.isActived)
                    {
                        // 首先需要注销调photonview,在销毁物体
                        PhotonNetwork.Destroy(pv);
                    }
                    else
                    {
                        //销毁
                        Object.DestroyImmediate(item);
                    }
                }
            }

            // The list is cleared only after the loop, because changing it while it is being
            // enumerated would throw. A second call with nothing newly added destroys nothing.
            objs.Clear();
        }
    }
}

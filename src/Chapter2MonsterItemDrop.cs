/*
 * Spawns this object's configured drop items over the network when the first boss dies. Start
 * registers the component with the enemy-killed subject, and onNotify reacts only to Boss_1_Dead.
 * OnDestroy unregisters it so the subject holds no reference to a destroyed component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class Chapter2MonsterItemDrop : MonoBehaviour, Observer
    {
        public List<Item> dropItem;

        // Initialization
        void Start()
        {
            EnemyKilledSub.getSingleton().addObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.Boss_1_Dead:
                    DropThings();
                    break;
            }
        }

        void DropThings()
        {
            // An inactive holder drops nothing. Only the master client spawns, because
            // PhotonNetwork.Instantiate already creates the object on every client.
            if (!this.gameObject.activeSelf) return;
            if (!PhotonNetwork.isMasterClient) return;
            for (int i = 0; i < dropItem.Count; i++)
            {
                GameObject TempItem = PhotonNetwork.Instantiate(dropItem[i].name, this.transform.localPosition, Quaternion.identity, 0);
                TempItem.gameObject.SetActive(true);
                TempItem.transform.localPosition = this.transform.localPosition;
                DropEntity drop = TempItem.GetComponent<DropEntity>();
                // Each item gets its own random velocity between -3 and 3 on both axes, so several
                // drops scatter instead of stacking.
                float xspeed = Random.Range(-3f, 3f);
                float yspeed = Random.Range(-3f, 3f);
                drop.Drop(xspeed, yspeed, this.transform.position);
            }
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EnemyKilledSub.getSingleton().removeObserver(this);
        }
    }
}

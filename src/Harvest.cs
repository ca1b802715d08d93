/*
 * On the master client only, drops supply apples just below the owner at randomized intervals
 * until a per-instance count is reached. It then marks itself over and sets destroy_timer to 1.
 * Init randomizes the count and sets the first drop to fire after 0.05 seconds.
 */
using UnityEngine;

namespace Solvenex
{
    public class Harvest : ExtraObjInNet
    {
        public int apple_num;
        public float drop_interval;

        int apple_timer;
        float drop_timer;
        bool isOver;



        protected override void Start ()
        {
            base.Start ();
        }

        protected override void InitExtraObj ()
        {
            base.InitExtraObj ();
            drop_timer = 0.05f;
            // Integer Random.Range excludes its upper bound, so this adds -1, 0 or 1: an apple_num
            // of 5 becomes 4, 5 or 6.
            apple_num = apple_num + UnityEngine.Random.Range (-1, 2); 
        }

        protected override void Update ()
        {
            base.Update ();
            if (!IsInitOver) {
                return;
            }
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            if (isOver) {//结束后，等消失
                return;
            }
    
            drop_timer -= Time.deltaTime;

            if (drop_timer < 0) {
                drop_timer = UnityEngine.Random.Range (0.5f, 1.2f) * drop_interval;
                if (owner_net != null) {
                    var pos = owner_net.transform.position;
                    pos.y -= 0.2f;
                    if (ddSystem.itemDropSys.supply_dropSys != null) {
                        ddSystem.itemDropSys.supply_dropSys.GetSupplyApple (pos);
                    }
                }
                // This counts every expired interval, even one where no apple dropped because the
                // owner or drop system was null.
                apple_timer++;
            }

            if (apple_timer >= apple_num) {
                isOver = true;
                destroy_timer = 1f;
            }
        }
    }
}

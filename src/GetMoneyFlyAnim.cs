/*
 * Flies one coin icon over 0.5 seconds from where GetMoneyAnim spawned it to the hero's money
 * image on the status UI, spinning and shrinking as it goes. It then credits one unit to the
 * hero's bag on the client and returns to CoinMgr's pool. Init must follow ReUse, so that the
 * start point and target offset are read from the current position.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class GetMoneyFlyAnim : MonoBehaviour
    {
        Vector3 move_to_money_offset_pos;

        float move_to_money_time = 0.5f;

        //回転スピード
        float rotate_speed = 360 * 10;

        //回転時間
        float rotate_time = 0.5f;

        private float timer;

        Vector3 start_pos;

        float ratio;

        bool move = false;

        [System.NonSerialized]
        public Hero owner;

        private DDSystem ddSystem;

        float scale_offset = 0.4f;

        float scale_time = 0.5f;

        float chara_status_size = 450;

        [System.NonSerialized]
        public bool isCanReuse = false;

        Vector3 farPos = new Vector3(10000, 10000, 0);

        void Start()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (isCanReuse == true)
                return;

            timer += Time.deltaTime;

            // Clamps the timer and finishes on the frame the half second is reached.
            if (timer >= move_to_money_time)
            {
                timer = move_to_money_time;
                EndAnim();
                return;
            }

            float timeRatio = 0;
            // ratio stretches vertical progress. With a ratio of 1.25, timeRatio reaches 1 at 0.4
            // seconds and y arrives early. With 0.8 it lags at 0.64 at 0.4 seconds, then switches
            // to plain time, giving 0.82 at 0.41 seconds.
            if (timer <= 0.8f * move_to_money_time || ratio > 1)
            {
                timeRatio = timer / move_to_money_time * ratio;
            }
            else
            {
                if (ratio < 1)
                {
                    timeRatio = timer / move_to_money_time;
                }
            }

            if (timeRatio >= 1)
            {
                timeRatio = 1;
            }
            // x always uses plain time, so the horizontal and vertical paths differ and each coin
            // curves differently.
            float x = move_to_money_offset_pos.x * Mathf.Sin(timer / move_to_money_time * Mathf.PI * 0.5f);
            float y = move_to_money_offset_pos.y * Mathf.Sin(timeRatio * Mathf.PI * 0.5f);
            
            if (timer <= rotate_time)
            {
                // The spin winds down by cosine from 3600 degrees to 0, so it ends facing front.
                float z = rotate_speed * Mathf.Cos(timer / rotate_time * Mathf.PI * 0.5f);
                Quaternion q = Quaternion.Euler(new Vector3(0, z, 0));
                transform.rotation = q;
            }
            if (timer <= scale_time)
            {
                // Scale shrinks by sine from 1 to 0.6 over 0.5 seconds.
                float s = -scale_offset * Mathf.Sin(timer / scale_time * Mathf.PI * 0.5f);
                transform.localScale = new Vector3(1 + s, 1 + s, 1);
            }
            
            Vector3 pos = new Vector3(x, y, 0);
            transform.localPosition = start_pos + pos;
        }

        private void EndAnim()
        {
            if (owner == null)
                return;
            BagSystem bag = ddSystem.bagMgr.GetBagSystem(owner.NetId);
            if (bag)
            {
                // Each fly coin adds one unit, so a coin worth 3 adds 3 through its three fly
                // coins.
                bag.AddMoneyOnClient(1);
            }
            DestroySelf();
        }

        [DoNotRename]
        private void DestroySelf()
        {
            isCanReuse = true;
            owner = null;
            this.transform.SetParent(ddSystem.coinMgr.transform);
            this.transform.localPosition = farPos;
            transform.gameObject.SetActive(false);
        }

        public void Init(Hero h)
        {
            // With no game UI there is no target, so it goes back to the pool at once.
            if (UIMgr.Instance == null || UIMgr.Instance.gameUI == null)
            {
                DestroySelf();
                return;
            }
            owner = h;
            start_pos = transform.localPosition;

            UICharacterStatus uic = UIMgr.Instance.gameUI.GetCharacterStatus(h.name);
            if (uic != null)
            {
                // The target is stored relative to start_pos, because Update adds this offset to
                // it.
                move_to_money_offset_pos = uic.MoneyImage_pos() - start_pos;
            }
            // Per-coin speed factor that Update uses for the vertical path.
            ratio = UnityEngine.Random.Range(0.8f,1.5f);
        }

        public void ReUse()
        {
            if (ddSystem == null)
            {
                GameObject systemObj = GameObject.Find("system");
                if (systemObj != null)
                {
                    ddSystem = systemObj.GetComponent<DDSystem>();
                }
            }
            isCanReuse = false;
            this.transform.SetParent(UIMgr.Instance.gameUI.transform);
            transform.SetAsFirstSibling();
            this.transform.localScale = Vector3.one;
            transform.gameObject.SetActive(true);

            timer = 0;
        }
    }
}

/*
 * Picks one of four totems from a seeded roll and, on the master client only, spawns it over the
 * network at this position. rnd comes from m_seed, so every client draws the same number. Only the
 * master acts on it. After a successful pick on the master, Update calls DestroySelfDelay(2) every
 * frame.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace Solvenex
{
    public class Skill_Summon_Totem : ExtraObjInNet
    {
        [SerializeField]
        public GameObject[] totem_list;
        private int rnd;
        private bool is_summoned;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            is_summoned = false;
            Random.InitState(m_seed);
            // Integer in 0 to 999, so _rnd is in [0, 0.999].
            rnd = Random.Range(0, 1000);
            SummonTotemByRandom();
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (is_summoned)
            {
                DestroySelfDelay(2);
            }
        }

        private void SummonTotemByRandom()
        {
            // An empty list leaves is_summoned false, so Update never calls DestroySelfDelay from
            // this path.
            if (totem_list.Length <= 0)
                return;

            if (!PhotonNetwork.isMasterClient)
                return;

            // Each quarter of the range picks one slot; for example, rnd 612 gives 0.612 and index
            // 2. The list is indexed 0 to 3, so it is expected to hold four entries.
            float _rnd = rnd / 1000.0f;

            if (_rnd >= 0 && _rnd < 0.25f)
            {
                if (totem_list[0] != null) PhotonNetwork.Instantiate(totem_list[0].name, transform.position, Quaternion.identity, 0);
            }
            else if (_rnd >= 0.25f && _rnd < 0.50f)
            {
                if (totem_list[1] != null) PhotonNetwork.Instantiate(totem_list[1].name, transform.position, Quaternion.identity, 0);
            }
            else if (_rnd >= 0.50f && _rnd < 0.75f)
            {
                if (totem_list[2] != null) PhotonNetwork.Instantiate(totem_list[2].name, transform.position, Quaternion.identity, 0);
            }
            else
            {
                if (totem_list[3] != null) PhotonNetwork.Instantiate(totem_list[3].name, transform.position, Quaternion.identity, 0);
            }

            // Set even when the chosen slot is null and nothing spawned. Non-master clients return
            // earlier and never set it.
            is_summoned = true;
        }
    }
}

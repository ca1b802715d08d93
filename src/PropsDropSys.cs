/*
 * Spawns prop drops into the world on the master client. Each public method asks the system's
 * props manager for one or more props: chosen at random by passive type and condition level, by a
 * treasure or active category, or as random active props. Each prop is passed to DropItem, which
 * places it at the given position, activates it, and launches it with a random direction and speed
 * through its DropEntity. On any other client every method returns null and drops nothing.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Solvenex
{
    public class PropsDropSys : MonoBehaviour
    {
        private DDSystem ddSystem;
        /// <summary>
        /// Threshold for EnemyKilled: a roll from 0 to 99 drops a prop when it is at most this
        /// value.
        /// </summary>
        public int common_props_drop_prob = 10;

        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        public Props EnemyKilled(MonsterValue mv)
        {
            // Only the master client decides drops; other clients get null.
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            // The int overload of Random.Range excludes 100, so r is 0..99. A drop happens for r
            // from 0 up to the threshold, which with 10 is 11 of 100 values, or 11%.
            int r = UnityEngine.Random.Range(0, 100);
            if (r > common_props_drop_prob)
            {
                return null;
            }

            // A winning roll can still yield nothing if the props manager returns null, and the
            // method then returns null.
            var props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, ConditionLevel.StageIndex);
            if (null != props)
            {
                DropItem(props, mv.position);
            }
            return props;
        }

        public Props GetTreaturePropsByType(Vector3 pos, Props.TreasureCategory category)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            var props = ddSystem.propsMgr.getTreasureCloneByType(category);
            if (null != props)
            {
                DropItem(props, pos);
            }
            return props;
        }

        public List<Props> GetActivePropsByType(Vector3 pos, Props.ActiveCategory category)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            // Every prop in the returned list is dropped at the same pos, each with its own random
            // launch, and the list itself is returned.
            var list = ddSystem.propsMgr.GetActivedPropsByType(category);
            for (int i = 0; i < list.Count; i++)
            {
                var prop = list[i];
                DropItem(prop, pos);
            }
            return list;
        }
        public Props GetCommonProps(Vector3 pos, ConditionLevel level = ConditionLevel.StageIndex)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            var props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, level);
            if (null != props)
            {
                DropItem(props, pos);
            }
            Debug.Log(props);
            return props;
        }

        public Props GetElfProps(Vector3 pos, ConditionLevel level = ConditionLevel.StageIndex)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            var props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Elf, level);
            if (null != props)
            {
                DropItem(props, pos);
            }
            return props;
        }

        public Props GetTreasureProps(Vector3 pos, ConditionLevel level = ConditionLevel.StageIndex)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            var props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, level);
            if (null != props)
            {
                DropItem(props, pos);
            }
            return props;
        }

        public List<Props> GetActProps(Vector3 pos)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return null;
            }

            var list = ddSystem.propsMgr.GetActivePropsByRandom();
            for (int i = 0; i < list.Count; i++)
            {
                var prop = list[i];
                DropItem(prop, pos);
            }
            return list;
        }
        [OPS.Obfuscator.Attribute.DoNotRenameAttribute]
        private void DropItem(Item item, Vector3 pos)
        {
            // The position is set as localPosition, so pos is taken relative to the item's parent.
            item.transform.localPosition = pos;
            item.gameObject.SetActive(true);
            var dc = item.GetComponent<DropEntity>();
            // The int overload gives 60..299 degrees, folded into launch angles: 60..90 becomes
            // 30..0, 270..299 becomes 180..151, and 91..269 becomes -1..-179. Upward launches
            // therefore stay within 30 degrees of horizontal, while any downward direction is
            // possible.
            float angle = UnityEngine.Random.Range(60, 300);
            if (angle <= 90f)
            {
                angle = 90f - angle;
            }
            else if (angle >= 270f)
            {
                angle = 180f - (angle - 270f);
            }
            else
            {
                angle = -(angle - 90f);
            }
            // The speed v0 is split into components: a roll of 75 gives 15 degrees, and v0 of 2
            // then gives toX of about 1.93 and toY of about 0.52.
            float v0 = UnityEngine.Random.Range(1f, 3f);
            float toX = v0 * Mathf.Cos(angle * Mathf.Deg2Rad);
            float toY = v0 * Mathf.Sin(angle * Mathf.Deg2Rad);
            dc.Drop(toX, toY, pos);
        }
    }
}

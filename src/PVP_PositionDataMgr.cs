/*
 * Keeps the container transforms whose children mark spawn points for the camera, players,
 * treasure, traps and monsters, and picks positions from them. Start finds the camera and monster
 * containers among this object's children, and other code assigns the remaining containers. Most
 * pickers fall back to the first child or to the container itself when an index is out of range or
 * the container is empty. Reborn picks avoid reusing points through usingPlayerPosition until
 * every point has been used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class PVP_PositionDataMgr : MonoBehaviour
    {
        /// <summary>
        /// Selects which container GetPositonGeneral reads.
        /// </summary>
        public enum PVPPositionType
        {
            Treasure,
            Trap,
            Monster
        }

        //摄像机位置
        [System.NonSerialized]
        public Transform cameraPositionList;
        //玩家重生位置
        [System.NonSerialized]
        public Transform playerRebornPositionList;
        //宝箱位置
        [System.NonSerialized]
        public Transform treasurePositionList;
        //陷阱位置
        [System.NonSerialized]
        public Transform trapPositionList;
        //怪物位置
        [System.NonSerialized]
        public Transform monsterPositionList;


        //玩家位置相关
        [System.NonSerialized]
        public Transform playerBornPositionList;
        /// <summary>
        /// Maps a used reborn point's local position to its child index. Nothing in this class
        /// removes entries, so once every point is recorded, later picks are fully random.
        /// </summary>
        public Dictionary<Vector3, int> usingPlayerPosition = new Dictionary<Vector3, int>();

        // Use this for initialization
        void Start()
        {
            cameraPositionList = transform.Find("CameraPositionList");
            monsterPositionList = transform.Find("MonsterBornPositionList");
        }

        /// <summary>
        /// An empty container returns its own position and an index past the end returns the first
        /// child.
        /// </summary>
        public Vector3 GetCameraPosition(int index)
        {
            if (cameraPositionList.childCount == 0)
            {
                return cameraPositionList.localPosition;
            }
            if (index >= cameraPositionList.childCount)
            {
                return cameraPositionList.GetChild(0).localPosition;
            }
            return cameraPositionList.GetChild(index).localPosition;
        }

        /// <summary>
        /// Places the hero on a reborn point and returns that position. Example: with 4 points and
        /// indices 1 and 3 used, it rerolls until it gets 0 or 2 and records that point. Once all 4
        /// are recorded, any point can be picked and nothing more is recorded.
        /// </summary>
        public Vector3 SetPlayerRebornPosition(Hero h)
        {
            Transform lp;
            if (playerRebornPositionList.childCount == 0)
            {
                lp = playerRebornPositionList;
            }
            else
            {
                int index = Random.Range(0, playerRebornPositionList.childCount);
                //如果出生点已经用完了， 则重随机
                if (playerRebornPositionList.childCount == usingPlayerPosition.Count)
                {
                    lp = playerRebornPositionList.GetChild(index);
                }
                else
                {
                    //如果出生点还有剩余就随机一个没有用过的出生点
                    while (usingPlayerPosition.ContainsValue(index))
                    {
                        index = Random.Range(0, playerRebornPositionList.childCount);
                    }
                    lp = playerRebornPositionList.GetChild(index);
                    //并且在字典里存储出生点的坐标和出生点的索引
                    usingPlayerPosition.Add(lp.localPosition, index);
                }

            }
            h.transform.localPosition = lp.localPosition;
            // A negative x scale on the point marks a left-facing spawn.
            if (lp.localScale.x < 0)
            {
                h.changeDir(-1);
            }
            return lp.localPosition;
        }

        /// <summary>
        /// Uses the given index directly, falling back to the first child when it is out of range
        /// or to the container when it is empty.
        /// </summary>
        public void SetPlayerBornTransfrom(Hero h, int index)
        {
            Transform lp;
            if (playerBornPositionList.childCount == 0)
            {
                lp = playerBornPositionList;
            }
            else if (index >= playerBornPositionList.childCount)
            {
                lp = playerBornPositionList.GetChild(0);
            }
            else
            {
                lp = playerBornPositionList.GetChild(index);
            }
            h.transform.localPosition = lp.localPosition;
            if (lp.localScale.x < 0)
            {
                h.changeDir(-1);
            }
        }

        /// <summary>
        /// Returns null for a missing or empty container. If more positions are asked for than
        /// exist, all children come back in order. Otherwise it returns num distinct random
        /// children, so 5 children and num 3 give three different points, and num &lt;= 0 gives an
        /// empty list.
        /// </summary>
        public List<Vector3> GetPositonGeneral(int num, PVPPositionType posType)
        {
            Transform t = GetTransformByType(posType);
            List<Vector3> poss = new List<Vector3>();

            if (null == t || t.childCount == 0) return null;
            if (num > t.childCount)
            {
                for (int i = 0; i < t.childCount; i++)
                {
                    poss.Add(t.GetChild(i).localPosition);
                }
            }
            else
            {
                List<int> indexs = new List<int>();

                for (int i = 0; i < num; i++)
                {
                    int random = Random.Range(0, t.childCount);
                    while (indexs.Contains(random))
                    {
                        random = Random.Range(0, t.childCount);
                    }
                    indexs.Add(random);
                    poss.Add(t.GetChild(random).localPosition);
                }
            }
            return poss;

        }

        public Transform GetTransformByType(PVPPositionType posType)
        {
            switch (posType)
            {
                case PVPPositionType.Treasure:
                    return treasurePositionList;
                case PVPPositionType.Trap:
                    return trapPositionList;
                case PVPPositionType.Monster:
                    return monsterPositionList;
                // Only reached by a value outside the three defined types; it logs an error and
                // returns null.
                default:
                    Debug.LogError("posType is wrong");
                    break;
            }
            return null;
        }
    }
}

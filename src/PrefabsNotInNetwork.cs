using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 挂在 GM.LookHereNetworkGameGameObject 上，用来挂载预设个人可编辑设置
    /// 用来挂载 无需加入双端物体池的prefab
    /// </summary>
    public class PrefabsNotInNetwork : MonoBehaviour
    {
        /// <summary>
        /// Plain references used locally, kept out of the network object pool on both ends.
        /// </summary>
        public GameObject ImbueFireArrow_prefab;  // #1 火箭
        public GameObject ImbueIceArrow_prefab;  // #2 冰箭
        public GameObject ImbuePoisonArrow_prefab;  // #3 毒箭
        public GameObject ImbueElectricArrow_prefab;  // #4 电箭

        public GameObject ImbueFireBall_prefab;  // #5 火球
        public GameObject ImbueIceBall_prefab;  // #6 冰球
        public GameObject ImbuePoisonBall_prefab;  // #7 毒球
        public GameObject ImbueElectricBall_prefab;  // #8 闪电球

        /// <summary>
        /// Tip text prefab; its numbering restarts from 1, separate from the imbue effects above.
        /// </summary>
        public GameObject FreeToBuyTip_prefab;  // #1 “免费购买 点击解锁” Tip文字，
    }
}

/*
 * Shows another player's equipment as a live copy of the item's GameObject instead of a sprite.
 * Each SetItem destroys the previous copy, shows a count above 1, scales the new copy to fit
 * iconMaxSize, and strips every script from it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

/**
 * @brief 此类用于其他玩家的装备显示
 */
namespace Solvenex
{
    public class UIEquipUnit : UIItemUnit
    {
        public Transform icon_transform;
        public Material material;

        public override void SetItem(Item item, int num)
        {
            // A null item leaves the current icon and count in place.
            if (item == null)
            {
                return;
            }

            this.item = item;

            /* 以下代码负责道具图片的删除和添加（添加实质是Instantiate专门设计的Item对象） */
            //删除图片
            if (icon_transform.childCount > 0)
            {
                Destroy(icon_transform.GetChild(0).gameObject);
            }
            
            //显示叠加层数
            if (num > 1)
            {
                num_text.enabled = true;
                num_text.text = num.ToString();
            }
            else
            {
                num_text.enabled = false;
            }
            //计算比例
            Rect rect = item.icon.rect;
            float scale = 1;
            // Width is checked first: a 140-wide icon with a limit of 70 gives scale 0.5, so the
            // copy is scaled to 40.
            if (rect.width > iconMaxSize)
            {
                scale = iconMaxSize / rect.width;
            }
            else if (rect.height > iconMaxSize)
            {
                scale = iconMaxSize / rect.height;
            }
            //初始化实体
            GameObject icon_item = Instantiate(item.gameObject);
            GameObjectProcessor.ChangeObjectLayer(icon_item, "UI", "UI", material, 2);
            icon_item.transform.parent = icon_transform;
            icon_item.transform.localPosition = new Vector3(0, 0, -1);
            icon_item.transform.localScale = new Vector3(scale * 80, scale * 80, 1);
            // Removing network scripts, then all remaining MonoBehaviours, keeps the copy for
            // display only, running none of the item's logic.
            NetworkBehaviour[] scripts = icon_item.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour script in scripts)
            {
                Destroy(script);
            }
            MonoBehaviour[] mScripts = icon_item.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour script in mScripts)
            {
                Destroy(script);
            }
            /* 以上 */
        }
    }
}

/*
 * Adds one kill icon to a row under this object for each reported kill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class UI_PVPKillerInfo : MonoBehaviour
    {
        public Sprite kill_image;
        private float Image_width = 30;

        // Use this for initialization
        void Start()
        {

        }

        #region PublicMethod
        public void AddKillNum(int kill_num)
        {
            GameObject obj = new GameObject("Kill Image");
            Image img = obj.AddComponent<Image>();
            img.sprite = kill_image;
            img.transform.SetParent(transform);
            // Icons are 30 units wide and placed at kill_num times 30, so kill 2 sits at x 60.
            img.transform.localPosition = new Vector3(kill_num * Image_width, 0, 0);
            img.transform.localScale = Vector3.one;
            img.rectTransform.sizeDelta = new Vector2(Image_width, Image_width);
        }
        #endregion PublicMethod
    }
}

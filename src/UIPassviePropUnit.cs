/*
 * Pops up a passive prop's icon when it fires. PropsTrigger shows the unit at 55% alpha, sets the
 * icon, plays the UIPropsEffect and starts a scale pulse; when the pulse ends, Hide fades the unit
 * out and deactivates it. isTriggering gates the flow: while a pulse runs, PropsTrigger returns
 * false and leaves the icon as is. ReTrigger replays the effect and starts a pulse only when idle,
 * without restoring alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Solvenex
{
    /**
     * @brief 本脚本控制一个被动道具的UI显示和生成逻辑
     */
    public class UIPassviePropUnit : MonoBehaviour
    {
        /*** UI显示的icon ***/
        public Image icon_sprite;
        /*** UI显示的背景 ***/
        public Image bg_image;
        /*** 道具激活效果 ***/
        private UIPropsEffect propsEffect;

        /*** 道具缩放动画的时间 ***/
        private float scaleTime = 0.4f;
        
        /// <summary>
        /// Holds the prop from the latest PropsTrigger call until the pulse ends, even when the
        /// call returned false.
        /// </summary>
        [System.NonSerialized]
        public Props props;
        /*** 是否动画播放中 ***/
        private bool isTriggering;
        /*** 图片的最大尺寸 ***/
        private int iconMaxSize = 100;

        // Use this for initialization
        private void Start()
        {
        }

        /**
         * @brief 刷新被动道具的UI显示
         * @param props 被动道具实例
         */
        private void SetItem(Props props)
        {
            if (props != null)
            {
                icon_sprite.sprite = props.icon;
                Rect rect = props.icon.rect;
                // Shrinks the larger side to the limit, keeping the aspect ratio.
                if (rect.width > iconMaxSize && rect.width >= rect.height)
                {
                    // 200×120 with a limit of 100 becomes 100×60, while 80×150 takes the height
                    // branch and becomes about 53×100.
                    icon_sprite.rectTransform.sizeDelta = new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                }
                else if (rect.height > iconMaxSize)
                {
                    icon_sprite.rectTransform.sizeDelta = new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                }
                else
                {
                    icon_sprite.SetNativeSize();
                }
            }
            else
            {
                // A null prop hides the unit instead of showing an empty icon.
                gameObject.SetActive(false);
            }
        }

        /**
         * @brief 外部使用、触发被动道具的UI显示
         * @param props 被动道具实例
         * @details 返回是否触发播放动画，当有动画正在播放时不会触发
         */
        public bool PropsTrigger(Props props)
        {
            this.props = props;
            if (!isTriggering)
            {
                gameObject.SetActive(true);
                bg_image.color = new Color(bg_image.color.r, bg_image.color.g, bg_image.color.b, 0.55f);
                icon_sprite.color = new Color(icon_sprite.color.r, icon_sprite.color.g, icon_sprite.color.b, 0.55f);
                SetItem(props);

                if (null == propsEffect)
                {
                    propsEffect = this.transform.Find("props_actived").GetComponent<UIPropsEffect>();
                }
                // The effect is found lazily, because this can run before the child effect's own
                // Start.
                propsEffect.Actived();

                StartCoroutine(ScaleEntity(icon_sprite));
                return true;
            }
            return false;
        }

        public void ReTrigger()
        {
            if (null == propsEffect)
            {
                propsEffect = this.transform.Find("props_actived").GetComponent<UIPropsEffect>();
            }
            propsEffect.Actived();

            if (!isTriggering)
            {
                StartCoroutine(ScaleEntity(icon_sprite));
            }
        }

        /**
         * @brief 播放道具图片动画（缩放）
         */
        private IEnumerator ScaleEntity(Image image)
        {
            isTriggering = true;
            float scaleTimer = 0;
            while (true)
            {
                scaleTimer += Time.deltaTime;
                // Scale is 1 + 0.3·sin(πt/0.4): it peaks at 1.3 at 0.2 s and returns toward 1 at
                // 0.4 s; the final frame resets it to exactly one.
                float val = Mathf.Sin(scaleTimer / scaleTime * Mathf.PI);
                float scale = val * 0.3f + 1;
                Vector3 tarScale = new Vector3(scale, scale, 1);
                image.transform.localScale = tarScale;

                if (scaleTimer >= scaleTime)
                {
                    image.transform.localScale = Vector3.one;
                    isTriggering = false;
                    props = null;
                    // Hide starts only after the pulse flag is cleared, so its isTriggering check
                    // sees a new pulse only if one begins later.
                    StartCoroutine(Hide());
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /**
         * @brief 当没有正合在播放动画时，BUFF的UI显示会慢慢消失
         */
        private IEnumerator Hide()
        {
            // After a 0.5 s hold, alpha drops 0.02 per frame, so from 0.55 the fade takes 28
            // frames regardless of frame time. A new pulse stops the fade at its current alpha.
            yield return new WaitForSeconds(0.5f);
            while (true)
            {
                if (isTriggering)
                {
                    break;
                }
                bg_image.color = new Color(bg_image.color.r, bg_image.color.g, bg_image.color.b, bg_image.color.a - 0.02f);
                icon_sprite.color = new Color(icon_sprite.color.r, icon_sprite.color.g, icon_sprite.color.b, icon_sprite.color.a - 0.02f);
                if (bg_image.color.a <= 0.0f)
                {
                    gameObject.SetActive(false);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }

}

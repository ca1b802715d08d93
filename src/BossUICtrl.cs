/*
 * Runs the boss intro sequence and owns the single boss status panel. A stage first calls
 * SetBossPainting, which hides the game HUD and sets the intro and painting sprites, and then
 * SetBossStatus, which builds or reuses the panel. StartBossPainting plays the animator's
 * "actived" state and blurs the camera half a second later. PaintingEnd runs at the end of that
 * sequence, or through StopPainting when it is skipped; it restores the HUD, removes the blur,
 * shows the panel and notifies BossStageCtrl. The panel is shown and hidden by moving its anchored
 * position.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class BossUICtrl : MonoBehaviour
    {
        public RectTransform boss_intro;
        public RectTransform boss_painting;

        private Animator animator;
        private DDSystem ddSystem;
        private BossStatusUI bossStatus;
        private AnimSkip animSkip;

        private void Start()
        {
            animator = GetComponent<Animator>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            animSkip = transform.Find("SkipTips").GetComponent<AnimSkip>();
        }

        //스테이지 시작전 실행됨.
        public void SetBossPainting(Sprite painting, Sprite intro)
        {
            UIMgr.Instance.gameUI.Hide();
            UIMgr.Instance.bloodEdg.Hide();

            Image image_intro = boss_intro.GetComponent<Image>();
            image_intro.sprite = intro;
            image_intro.SetNativeSize();

            Image image_painting = boss_painting.GetComponent<Image>();
            image_painting.sprite = painting;
            image_painting.SetNativeSize();
        }

        //스테이지 시작전 실행됨.
        public void SetBossStatus(System.Collections.Generic.List<Monster> boss, Sprite portrait, Vector2 portrait_pos)
        {
            GameObject ui_prefab = null;
            // Two bosses load BossStatus_1, three load BossStatus_2, and any other count loads the
            // plain BossStatus prefab.
            if (boss.Count == 2)
            {
                ui_prefab = Resources.Load("UI/Game/BossStatus_1") as GameObject;
            }
            else if (boss.Count == 3)
            {
                ui_prefab = Resources.Load("UI/Game/BossStatus_2") as GameObject;
            }
            else
            {
                ui_prefab = Resources.Load("UI/Game/BossStatus") as GameObject;
            }

            // An existing panel is kept only if it was built for the same boss count. Otherwise it
            // is destroyed so the matching prefab can be instantiated.
            if (bossStatus != null && bossStatus.getBossListCount() != boss.Count)
            {
                Destroy(bossStatus.gameObject);
                bossStatus = null;
            }
            if (bossStatus == null)
            {
                GameObject ui_temp = Instantiate(ui_prefab) as GameObject;
                BossStatusUI bossStatusUI = ui_temp.GetComponent<BossStatusUI>();
                bossStatus = bossStatusUI;
            }
            bossStatus.SetBossStatus(boss, portrait, portrait_pos);
            bossStatus.transform.SetParent(transform);
            bossStatus.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

        //대사
        public void ChangeBoss(List<Monster> boss)
        {
            if (bossStatus != null)
            {
                bossStatus.ChangeBoss(boss);
            }
            ShowBossStatus();
        }


        //스테이지 시작시 실행됨.
        public void StartBossPainting()
        {
            animator.CrossFade("actived", 0.1f);
            // Started by name so that StopPainting can cancel it with StopCoroutine using the same
            // string.
            StartCoroutine("BlurCamera");
        }

        private IEnumerator BlurCamera()
        {
            yield return new WaitForSeconds(0.5f);
            ddSystem.camCtrl.blurCamera(true);
        }

        /// <summary>
        /// StopPainting also calls this directly, so every step here runs whether the painting
        /// finishes or is skipped.
        /// </summary>
        [DoNotRename]
        void PaintingEnd()
        {
            UIMgr.Instance.gameUI.Show();
            UIMgr.Instance.bloodEdg.Show();

            ddSystem.camCtrl.blurCamera(false);
            ShowBossStatus();
            GameObject.Find("BossStageCtrl").GetComponent<BossStageCtrl>().PaintingEnd();
        }

        public void HideBossStatus()
        {
            // Deactivating this object also disables the panel, which is parented under it.
            gameObject.SetActive(false);
            if (bossStatus != null)
            {
                bossStatus.GetComponent<RectTransform>().anchoredPosition = new Vector2(-10000, -1000);
            }
        }

        public void HideBossStatusUI()
        {
            if (bossStatus != null)
            {
                // The panel is moved far from its shown position of (-365, 95) but left active, so
                // it keeps refreshing its HP bars.
                bossStatus.GetComponent<RectTransform>().anchoredPosition = new Vector2(-10000, -1000);
            }
        }

        public void ShowBossStatus()
        {
            gameObject.SetActive(true);
            // animSkip is assigned in Start, so a call made before Start skips hiding the tips.
            if (animSkip != null)
            {
                animSkip.HideTips();
            }
            if (bossStatus != null)
            {
                bossStatus.GetComponent<RectTransform>().anchoredPosition = new Vector2(-365, 95);
            }
        }

        public void ShowSkipTips()
        {
            animSkip.ShowTips();
        }

        //for test
        public void StateChange()
        {
            if (bossStatus != null)
            {
                bossStatus.StateChange();
            }
        }

        //중간에 끊기면 실행됨.
        public void StopPainting()
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // If the animator is not in the actived state, or has played less than 90% of it, it
            // jumps to the end of that state before finishing.
            if (stateInfo.fullPathHash != Animator.StringToHash("Base Layer.actived") || stateInfo.normalizedTime < 0.9f)
            {
                animator.Play("actived", 0, 1f);
            }
            // Cancelling the pending blur stops it from blurring the camera again after
            // PaintingEnd has cleared it.
            StopCoroutine("BlurCamera");
            PaintingEnd();
        }
    }
}

/*
 * Drives a per-hero revive overlay with two modes. In tips mode an arrow bobs above the downed
 * hero each frame. In saving mode a marker slides across a progress bar over revive_time seconds,
 * while a randomly placed active window marks when the revive works. Update runs whichever mode is
 * on and hides the tips once the hero is no longer dead. StartRevive seeds the window position
 * from calcul_seed, and the seed it returns reproduces the same window; GetReveiveResult turns the
 * marker's position into a health fraction, and reaching the end of the bar counts as a failure
 * that returns to tips mode.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using OPS.Obfuscator.Attribute;
using Solvenex;

namespace Solvenex
{
    public class ReviveUI : MonoBehaviour
    {
        public GameObject activeArea;
        public GameObject stateArrow;
        float revive_timer;
        bool isSaving;
        public bool IsSaving => isSaving;

        Vector2 active_range;



        Transform tips_ui;
        Transform saving_ui;

        Transform tipsArrow;
        /// <summary>
        /// Bar geometry is in the overlay's local units. The marker starts at x -95 and travels 182
        /// units as progress goes from 0 to 1 over revive_time seconds.
        /// </summary>
        Vector3 arrow_startPos = new Vector3(-95f, 46, 0);
        float progress_length = 182;
        float revive_time = 5;


        /// <summary>
        /// The window centre is drawn between 0.6 and 0.8 of the bar and extends 0.2 on either
        /// side, so the window always lies within 0.4 to 1.0.
        /// </summary>
        Vector2 activeArea_size = new Vector3(.6f, .8f);
        float activeArea_offset = .2f;

        private Hero saver;
        private Hero beSaver;
        /// <summary>
        /// Hidden parts are moved to this off-screen point rather than deactivated.
        /// </summary>
        Vector3 farPos = new Vector3(-10000f, -10000f, 0);
        void Start()
        {
            Init();
        }

        /// <summary>
        /// Caches the child transforms once, then deactivates the overlay. ShowTips, ReviveSucceed
        /// and ReviveFailed all call this, so each first hides the whole object. ShowTips and
        /// ReviveFailed reactivate it right after, while ReviveSucceed leaves it hidden.
        /// </summary>
        void Init()
        {
            if (tips_ui == null)
            {
                tips_ui = this.transform.Find("tips_ui");
            }

            if (saving_ui == null)
            {
                saving_ui = this.transform.Find("saving_ui");
            }

            if (tipsArrow == null)
            {
                tipsArrow = tips_ui.Find("arrow");
            }

            this.gameObject.SetActive(false);
        }

        bool isShowTips;
        float tips_timer;
        bool isShowEffect;




        /// <summary>
        /// Tips are hidden as soon as the hero is set and no longer dead, before UpdateTips can
        /// move them again.
        /// </summary>
        void Update()
        {
            if (beSaver != null && !beSaver.IsDie)
            {
                if (isShowTips)
                {
                    HideTips();
                }
            }

            if (isShowTips)
            {
                UpdateTips();
            }

            if (isSaving)
            {
                UpdatePos();
            }

        }
        /// <summary>
        /// In multiplayer the outline is tinted by the hero's PlayerIndex: 0 red, 1 blue, 2 yellow
        /// and 3 green. Any other index, and single player, keep white. A SpriteOutline child is
        /// required.
        /// </summary>
        public void SetBeSaver(Hero s)
        {
            beSaver = s;

            Color outline_color = Color.white;
            if (GameSettingMgr.singleton.player_num > 1)
            {
                switch (s.PlayerIndex)
                {
                    case 0:
                        outline_color = new Color(1, 0.235f, 0.235f, 1);
                        break;
                    case 1:
                        outline_color = new Color(0.317f, 0.404f, 1, 1);
                        break;
                    case 2:
                        outline_color = new Color(1, 0.882f, 0, 1);
                        break;
                    case 3:
                        outline_color = new Color(0.0745f, 1, 0, 1);
                        break;
                }
            }
            else
            {
                outline_color = new Color(1, 1, 1, 1);
            }


            SpriteOutline sp = GetComponentInChildren<SpriteOutline>();
            sp.outlineColor = outline_color;
            sp.SetOutline();
        }

        /// <summary>
        /// Keeps the tip above the hero each frame: the point 1.5 units above the hero is projected
        /// to the screen by the main camera and back into the UI camera's world space. The arrow
        /// bobs by sin(t / 0.2 * pi) * 5, a 5-unit swing with a 0.4 s period.
        /// </summary>
        void UpdateTips()
        {
            if (beSaver == null)
            {
                HideTips();
                return;
            }
            Vector3 pos = beSaver.transform.localPosition;
            pos.y += 1.5f;
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);

            Vector3 pos1 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPoint);

            tips_ui.transform.position = pos1;

            tips_timer += Time.deltaTime;
            Vector3 arr_pos = Vector3.zero;
            float offset_y = Mathf.Sin(tips_timer / .2f * Mathf.PI) * 5f;
            arr_pos.y += offset_y;
            tipsArrow.transform.localPosition = arr_pos;

        }

        /// <summary>
        /// Advances the revive while saving; a missing hero ends it as a success. Progress is
        /// revive_timer / revive_time, so after 2.5 s of a 5 s revive the marker sits at x -95 +
        /// 0.5 * 182 = -4. Entering the active window turns the hero's revive effect on and passing
        /// its upper end turns it off. At progress 1 the saver gets SaveOver(false) and the overlay
        /// falls back to tips mode.
        /// </summary>
        void UpdatePos()
        {


            if (beSaver == null)
            {
                ReviveSucceed();
                return;
            }
            revive_timer += Time.deltaTime;
            float progress = revive_timer / revive_time;
            Vector3 arr_pos = arrow_startPos;

            arr_pos.x += progress * progress_length;

            float offset_y = Mathf.Sin(revive_timer / .2f * Mathf.PI) * 5f;
            arr_pos.y += offset_y;



            stateArrow.transform.localPosition = arr_pos;

            if (progress >= 1)
            {
                if (saver != null)
                {
                    saver.SaveOver(false);
                }
                ReviveFailed();
            }
            else if (progress >= active_range.y)
            {
                if (isShowEffect)
                {
                    isShowEffect = false;
                    if (beSaver != null)
                    {

                        beSaver.ShowReviveEffect(false);
                    }
                }
            }
            else if (!isShowEffect && progress >= active_range.x)
            {
                isShowEffect = true;

                if (beSaver != null)
                {

                    beSaver.ShowReviveEffect(true);
                }
            }


            Vector3 pos = beSaver.transform.localPosition;
            pos.y += 2;

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);

            Vector3 pos1 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPoint);

            saving_ui.transform.position = pos1;



            // The emergency medical kit adds half a frame's time again, so the bar fills 1.5 times
            // as fast, taking about 3.3 s instead of 5.
            if (saver != null && saver.isEmergencyMedicalKit)
            {
                revive_timer += Time.deltaTime * .5f;
            }
        }

        /// <summary>
        /// 显示提示箭头
        /// </summary>
        [DoNotRename]
        public void ShowTips(Hero die_hero)
        {
            Init();
            this.gameObject.SetActive(true);
            // GetChildIndex sets the drawing order among the downed heroes' overlays, and later
            // siblings draw on top.
            this.transform.SetSiblingIndex(UIMgr.Instance.reviveUIMgr.GetChildIndex(die_hero));

            // Any running revive bar is moved away before tips mode starts.
            HideRevive();
            beSaver = die_hero;

            if (beSaver == null)
            {
                return;
            }

            isShowTips = true;

            Vector3 pos = beSaver.transform.localPosition;
            pos.y += 1.5f;

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);

            Vector3 pos1 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPoint);

            tips_ui.transform.position = pos1;




        }

        /// <summary>
        /// Seed for the next active window. Each StartRevive replaces it with a value drawn from
        /// it, so successive revives get different windows.
        /// </summary>
        [System.NonSerialized]
        public int calcul_seed;
        /// <summary>
        /// 开始复活动画和系统
        /// </summary>
        public int StartRevive(Hero saver)
        {
            // The global Random state is saved and restored around the draws, so other users of
            // UnityEngine.Random see it unchanged afterwards. ShowRevive reseeds with orig_seed,
            // and calling ShowRevive with the returned seed places the same window again.
            UnityEngine.Random.State orig_state = UnityEngine.Random.state;
            int orig_seed = calcul_seed;
            UnityEngine.Random.InitState(calcul_seed);
            calcul_seed = UnityEngine.Random.Range(0,Int32.MaxValue - 1);
            ShowRevive(saver, orig_seed);
            UnityEngine.Random.state = orig_state;
            return orig_seed;
        }

        /// <summary>
        /// 显示复活动画
        /// </summary>
        public void ShowRevive(Hero saver,int seed)
        {

            // Starts saving mode: the timer and effect flag are reset, the tips are hidden and
            // this overlay is drawn above its siblings.
            this.gameObject.SetActive(true);
            this.transform.SetAsLastSibling();
            isShowTips = false;
            isSaving = true;
            isShowEffect = false;
            revive_timer = 0;
            this.saver = saver;
            HideTips();

            stateArrow.transform.localPosition = arrow_startPos;


            // The first draw after seeding fixes the window centre. For example, rand 0.7 puts the
            // window graphic at x -95 + 182 * 0.7 = 32.4 and sets active_range to 0.5 to 0.9.
            UnityEngine.Random.InitState(seed);
            float rand = UnityEngine.Random.Range(activeArea_size.x, activeArea_size.y);
            Vector3 area_pos = arrow_startPos;
            area_pos.x += progress_length * rand;
            area_pos.y = -1;
            activeArea.transform.localPosition = area_pos;





            Vector3 pos = beSaver.transform.localPosition;
            pos.y += 2;

            Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);

            Vector3 pos1 = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPoint);

            saving_ui.transform.position = pos1;


            active_range = new Vector2(rand - activeArea_offset, rand + activeArea_offset);

        }

        /// <summary>
        /// Moves the tip off screen and stops UpdateTips, while the object stays active.
        /// </summary>
        public void HideTips()
        {
            Debug.Log("HideTips");
            tips_ui.transform.position = farPos;
            isShowTips = false;
        }

        /// <summary>
        /// 复活成功
        /// </summary>
        public void ReviveSucceed()
        {
            // Clears both modes and the saver, and through Init this also deactivates the overlay.
            Init();
            HideTips();
            HideRevive();
            saver = null;
        }

        /// <summary>
        /// Returns to tips mode for the same hero, and the saver is kept.
        /// </summary>
        public void ReviveFailed()
        {
            Init();
            ShowTips(beSaver);
        }
        void HideRevive()
        {
            isSaving = false;
            saving_ui.transform.localPosition = farPos;
        }
        float revive_max_hp_percent = .5f;

        /// <summary>
        /// Gives the health fraction earned if the revive stops now. It is 0 outside the active
        /// window; inside, it follows a sine arch across the 0.4-wide window that peaks at
        /// revive_max_hp_percent in the centre. For example, with a window of 0.5 to 0.9, progress
        /// 0.6 gives sin(0.1 / 0.4 * pi) * 0.5 ≈ 0.35, and progress 0.7 gives 0.5. A kit adds 0.1,
        /// capped at 1.
        /// </summary>
        public float GetReveiveResult()
        {


            float f = revive_timer / revive_time;


            if (f >= active_range.x && f <= active_range.y)
            {
                float _f = f - active_range.x;



                float v = Mathf.Sin(_f / .4f * Mathf.PI) * revive_max_hp_percent;
                if (saver != null && saver.isEmergencyMedicalKit)
                {
                    v += 0.1f;
                    if (v >= 1) v = 1;
                }

                return v;
            }

            return 0f;
        }







    }
}

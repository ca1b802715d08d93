/*
 * Measures frame rate while a check is running and raises events when it stays low or when play
 * runs long. StartChecker turns sampling on. Each Update counts frames, and every half second the
 * count becomes an FPS sample that feeds a running average persisted in PlayerPrefs. Samples well
 * below the target rate are counted inside a 300-second window that resets itself. Reaching 100
 * low samples fires FrameRateInstability and stores a flag, so later runs start with that check
 * off. A separate timer fires GamePlayTooLong after every two hours of checked play.
 */
using UnityEngine;
using System;

namespace Solvenex
{
    /// <summary>
    /// 帧数班卡-定时检查是否FPS较低
    /// </summary>
    public class FPSChecker : MonoBehaviour
    {

        /// <summary>
        /// Set in Start, so it stays null until an instance has started. A later instance
        /// overwrites it.
        /// </summary>
        public static FPSChecker Instance { get; protected set; }

        bool isNeedFPSChecker;    //是否需要此检测



        public Action FrameRateInstability;

        /// <summary>
        /// 长时间在线检查的时间间隔
        /// </summary>
        private const float CheckerMaxTime = 300f;

        private float checkerTotalTimer = CheckerMaxTime;
        private bool isStartChecker = false;
        private int lowerFPSTimes = 0;
        private int FPSCheckeTimes;
        public float AverageFPS { get; protected set; }

        void Start()
        {
            Instance = this;

            checkerTotalTimer = CheckerMaxTime;
            lowerFPSTimes = 0;
            // A stored value of 0, or no stored value, means the instability check is on. Update
            // writes 1 after firing, which turns the check off from then on.
            isNeedFPSChecker = PlayerPrefs.GetInt("isNeedFPSChecker", 0) == 0 ? true : false;

            FPSCheckeTimes = PlayerPrefs.GetInt("FPSCheckeTimes", 0);
            AverageFPS = PlayerPrefs.GetFloat("AverageFPS", 55.0f);
            Debug.Log("AverageFPS " + AverageFPS);

            DontDestroyOnLoad(gameObject);

            gamePlayTimer = 0;
        }



        /// <summary>
        /// 每秒显示帧数的刷新间隔
        /// </summary>
        private float m_UpdateShowDeltaTime = 0.5f;

        public void StartChecker()
        {
            isStartChecker = true;
            // Resetting the sample start here keeps the first sample from spanning the time the
            // checker was stopped.
            m_LastUpdateShowTime = Time.realtimeSinceStartup;
        }

        public void StopChecker()
        {
            isStartChecker = false;
        }

        private void OnDestroy()
        {
            PlayerPrefs.SetFloat("AverageFPS", AverageFPS);
            PlayerPrefs.SetInt("FPSCheckeTimes", FPSCheckeTimes);
        }

        /// <summary>
        /// FPS 清除计数和停止
        /// </summary>
        public void StopCheckerAndClear()
        {
            isStartChecker = false;

            checkerTotalTimer = CheckerMaxTime;
            lowerFPSTimes = 0;
        }

        void Update()
        {
            if (isStartChecker == false)
                return;

            checkerTotalTimer -= Time.deltaTime;
            // Every 300 seconds of checked time, the low-sample count goes back to zero. Only a
            // burst of low samples inside one window can trigger the event.
            if (checkerTotalTimer < 0)
            {
                checkerTotalTimer = CheckerMaxTime;
                lowerFPSTimes = 0;
            }

            m_FrameUpdate++;
            if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
            {
                // For example, 31 frames over 0.52 seconds gives about 59.6 FPS.
                var fps = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
                m_FrameUpdate = 0;
                m_LastUpdateShowTime = Time.realtimeSinceStartup;

                // This is a running mean over all samples, including those from earlier runs. For
                // example, an average of 50 over 4 samples plus a new sample of 60 gives
                // (50*4+60)/5 = 52.
                AverageFPS = ((AverageFPS * FPSCheckeTimes) + fps) / (FPSCheckeTimes + 1);
                Debug.Log("AverageFPS " + AverageFPS);
                FPSCheckeTimes++;

                // With targetFrameRate 60, a sample below 40 counts as low. Unity's default
                // targetFrameRate of -1 gives a threshold of -21, which no sample falls below.
                if (fps < Application.targetFrameRate - 20)
                {
                    lowerFPSTimes++;
                }
            }

            // Samples arrive every half second, so reaching 100 low samples takes at least about
            // 50 seconds inside one window.
            if (lowerFPSTimes >= 100 && isNeedFPSChecker)
            {
                Debug.LogError("FrameRateInstability");
                isNeedFPSChecker = false;
                PlayerPrefs.SetInt("isNeedFPSChecker", 1);
                if (FrameRateInstability != null)
                {
                    FrameRateInstability();
                }
            }

            gamePlayTimer += Time.deltaTime;

            // The limit is 7200 seconds of scaled time, counted only while the checker runs.
            if (gamePlayTimer >= 7200.0f)
            {
                gamePlayTimer = 0.0f;

                if (GamePlayTooLong != null)
                {
                    GamePlayTooLong();
                }
            }
        }

        /// <summary>
        /// 设置一个默认的FPS
        /// </summary>
        /// <param name="fps"></param>
        public void SetDefaultFps(float fps)
        {
            // Seeds the average only when no nonzero value has been saved. Once OnDestroy has
            // stored an average, this call changes nothing.
            float f = PlayerPrefs.GetFloat("AverageFPS", 0);
            if (f == 0)
            {
                PlayerPrefs.SetFloat("AverageFPS", fps);
                AverageFPS = fps;
            }
        }
        private int m_FrameUpdate = 0;
        private float m_LastUpdateShowTime = 0f;

        private float gamePlayTimer = 0.0f;

        public Action GamePlayTooLong;
    }
}

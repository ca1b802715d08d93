/*
 * Shows or hides its GameObject depending on whether today's date, Gregorian or lunar, falls
 * inside a month/day window, optionally inverted. Start launches DelayCheck, which waits a few
 * frames, compares the date once and calls SetActive, with no later recheck.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class GameObjectShowWithDate : MonoBehaviour
    {
        public bool isUseLunarCalendar;
        public bool isInvert;
        public int delayCheckFrame = 1;

        public int start_month = 1;
        public int start_day = 1;

        public int end_month = 12;
        public int end_day = 30;
        private void Start()
        {
            StartCoroutine(DelayCheck());
        }


        IEnumerator DelayCheck()
        {
            // Post-decrement waits exactly delayCheckFrame frames and counts the field itself down
            // to -1; zero or less waits none.
            while (delayCheckFrame-- > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            int day = System.DateTime.Now.Day;
            int month = System.DateTime.Now.Month;
            bool isCanShow = true;
            if (isUseLunarCalendar)
            {
                LunarDate lunarTime = new LunarDate(System.DateTime.Now);//阴历
                day = lunarTime.Day;
                month = lunarTime.Month;

            }

            // A start month after the end month wraps over the year end: with 11 to 2, December
            // shows and May hides.
            if (start_month > end_month)
            {
                if (month > end_month && month < start_month)
                {
                    isCanShow = false;
                }
            }
            else if (month < start_month || month > end_month)
            {
                isCanShow = false;
            }
            // Days matter only in the boundary months: for 3/10 to 5/20, March 5 and May 21 hide.
            if (month == start_month && day < start_day)
            {
                isCanShow = false;
            }
            if (month == end_month && day > end_day)
            {
                isCanShow = false;
            }
            if (isInvert)
            {
                isCanShow = !isCanShow;
            }

            if (!isCanShow)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}

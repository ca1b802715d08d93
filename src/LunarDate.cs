using System;
using System.Globalization;

namespace Solvenex
{
    /// <summary>
    /// A day of the Chinese lunar calendar, for the items and scenes shown only around the lunar
    /// new year. Month is 1..12 (a leap month counts as the month it repeats); AnimalIndex is the
    /// year's zodiac animal, 0 for the Rat to 11 for the Pig.
    /// </summary>
    public class LunarDate
    {
        private static readonly ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int Day { get; private set; }
        public int AnimalIndex { get; private set; }

        public LunarDate(DateTime date)
        {
            Year = calendar.GetYear(date);
            int month = calendar.GetMonth(date);
            // In a leap year the calendar numbers 13 months; the leap month (leapMonth) repeats the
            // one before it, and the months from it on are one less.
            int leapMonth = calendar.GetLeapMonth(Year);
            if (leapMonth > 0 && month >= leapMonth)
            {
                month--;
            }
            Month = month;
            Day = calendar.GetDayOfMonth(date);
            AnimalIndex = calendar.GetTerrestrialBranch(calendar.GetSexagenaryYear(date)) - 1;
        }
    }
}

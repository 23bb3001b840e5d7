/*
 * Formats dates as display text, database-style strings and file-name stamps, and derives the
 * season start year used for racing ages. Display forms take month names from a culture, while the
 * database and time forms build zero-padded digits by hand and do not depend on a culture.
 */
using System;
using System.Globalization;

namespace Vitesse.Lib
{
    class DateFormatter
    {
        /// <summary>
        /// A null date gives an empty string. Otherwise the result is the unpadded day, the month
        /// name in the current culture and the year, e.g. 9 September 2011, or 9 Sep 2011 with
        /// shortMonth in an English culture.
        /// </summary>
        public static string Date(DateTime? d, bool shortMonth = false)
        {
            if (d != null)
            {
                string f = shortMonth ? "MMM" : "MMMM";
                return ((DateTime)d).Day.ToString() + " " + ((DateTime)d).ToString(f, CultureInfo.CurrentCulture) + " " + ((DateTime)d).Year.ToString();
            }
            return "";
        }

        /// <summary>
        /// Joins a range as compactly as the dates allow, comparing date parts only, and a null
        /// start or end gives an empty string. Across years both full dates are written, e.g. 30
        /// December 2011 - 2 January 2012.
        /// </summary>
        public static string Dates(DateTime? start, DateTime? end, bool shortMonth = false, bool useLocalized = true)
        {
            if (start != null && end != null)
            {
                string f = shortMonth ? "MMM" : "MMMM";
                // Month names follow the current culture, or the invariant one unless localized.
                CultureInfo culture = useLocalized ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
                string s = "";
                if (((DateTime)start).Date.CompareTo(((DateTime)end).Date) == 0)
                {
                    // same date for start and end
                    s = ((DateTime)start).Day.ToString() + " " + ((DateTime)start).ToString(f, culture) + " " + ((DateTime)start).Year.ToString();
                }
                else
                {
                    // different dates
                    if (((DateTime)start).Year == ((DateTime)end).Year)
                    {
                        // same year
                        if (((DateTime)start).Month == ((DateTime)end).Month)
                        {
                            // same month = "9 - 10 Sep 2011" instead of "9 Sep - 10 Sep 2011"
                            s = ((DateTime)start).Day.ToString() + " - " + ((DateTime)end).Day.ToString() + " " + ((DateTime)start).ToString(f, culture) + " " + ((DateTime)start).Year.ToString();
                        }
                        else
                        {
                            // different month
                            s = ((DateTime)start).Day.ToString() + " " + ((DateTime)start).ToString(f, culture) + " - " + ((DateTime)end).Day.ToString() + " " + ((DateTime)end).ToString(f, culture) + " " + ((DateTime)start).Year.ToString();
                        }
                    }
                    else
                    {
                        // different years
                        s = ((DateTime)start).Day.ToString() + " " + ((DateTime)start).ToString(f, culture) + " " + ((DateTime)start).Year.ToString() + " - " + ((DateTime)end).Day.ToString() + " " + ((DateTime)end).ToString(f, culture) + " " + ((DateTime)end).Year.ToString();
                    }
                }
                return s;
            }
            return "";
        }

        public static string DayAndMonth(DateTime date, bool shortMonth = true)
        {
            string f = shortMonth ? "MMM" : "MMMM";
            return date.Day.ToString() + " " + date.ToString(f, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Pads the year to four digits and month and day to two. For example, 5 March 2011 gives
        /// 2011-03-05, and year 987 gives 0987.
        /// </summary>
        public static string DBDate(DateTime date)
        {
            string dateStr = date.Year.ToString();
            if (date.Year < 10) dateStr = "000" + dateStr;
            else if (date.Year < 100) dateStr = "00" + dateStr;
            else if (date.Year < 1000) dateStr = "0" + dateStr;

            dateStr += "-" + (date.Month < 10 ? "0" : "") + date.Month.ToString();
            dateStr += "-" + (date.Day < 10 ? "0" : "") + date.Day.ToString();
            return dateStr;
        }

        public static string DBDateAndTime(DateTime date)
        {
            // Date followed by the 24-hour time with seconds, e.g. 2011-03-05 14:05:09.
            return DBDate(date) + " " + Time(date);
        }

        public static string Time(DateTime time)
        {
            // DateTime.Hour runs from 0 to 23, so 2:05 pm gives 14:05:00.
            return (time.Hour < 10 ? "0" : "") + time.Hour.ToString() +
                ":" + (time.Minute < 10 ? "0" : "") + time.Minute.ToString() +
                ":" + (time.Second < 10 ? "0" : "") + time.Second.ToString();
        }

        public static string TimeHM(DateTime time)
        {
            return (time.Hour < 10 ? "0" : "") + time.Hour.ToString() +
                ":" + (time.Minute < 10 ? "0" : "") + time.Minute.ToString();
        }

        public static string FileNameDate(DateTime date)
        {
            // Year, month and day run together with no separators and no year padding, e.g.
            // 20110305.
            return date.Year.ToString() +
                (date.Month < 10 ? "0" : "") + date.Month.ToString() +
                (date.Day < 10 ? "0" : "") + date.Day.ToString();
        }

        /// <summary>
        /// A season starts in July and is named by that year: February 2024 belongs to season 2023,
        /// and September 2024 to season 2024.
        /// </summary>
        public static UInt16 SeasonStart(DateTime date)
        {
            UInt16 year = (UInt16)date.Year;
            if (date.Month < 7)
            {
                --year;
            }
            return year;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise only the date parts are compared, so
        /// different times on the same day count as equal.
        /// </summary>
        public static bool DatesEqual(DateTime? d1, DateTime? d2)
        {
            if (
                (d1 == null && d2 != null) ||
                (d1 != null && d2 == null)
            )
            {
                return false;
            }
            if (d1 == null && d2 == null)
            {
                return true;
            }
            return ((DateTime)d1).Date.Equals(((DateTime)d2).Date);
        }
    }
}

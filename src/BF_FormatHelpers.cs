/*
 * Turns integers and second counts into display strings. The time helpers build a TimeSpan from
 * the seconds and read its day, hour, minute and second parts, so the hour part stays within a
 * day; HourForInfo and HourForInfoShort show at most the two largest nonzero units.
 */
using UnityEngine;
using System;
using System.Globalization;

public static class BF_FormatHelpers {
    public static string FormatNumber(int number, string separator = ",") {
        // The "#,#" pattern renders zero as an empty string, so zero is handled first.
        if(number == 0) {
            return "0";
        }

        // InvariantCulture's NumberFormatInfo is read-only, hence the clone before setting the
        // separator; e.g. 1234567 with "." gives "1.234.567".
        NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        format.NumberGroupSeparator = separator;

        return number.ToString("#,#", format);
    }

    public static string FormatGeneralUseTimer(int totalSeconds, string template) {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        // Placeholders are not padded: 90061 seconds with "{d}:{h}:{m}:{s}" gives "1:1:1:1".
        return template.Replace("{d}", ts.Days.ToString())
                       .Replace("{h}", ts.Hours.ToString())
                       .Replace("{m}", ts.Minutes.ToString())
                       .Replace("{s}", ts.Seconds.ToString());
    }

    public static string FormatHour(int totalSeconds) {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);
        string hours;
        string minutes;
        string seconds;
        // Minutes and seconds are padded to two digits: 3725 gives "1:02:05", 125 gives "02:05";
        // days are not shown, so 90000 gives "1:00:00".
        if(ts.Hours > 0) {
            hours = ts.Hours.ToString();
            minutes = ts.Minutes > 9 ? ts.Minutes.ToString() : "0" + ts.Minutes.ToString();
            seconds = ts.Seconds > 9 ? ts.Seconds.ToString() : "0" + ts.Seconds.ToString();

            return string.Format("{0}:{1}:{2}", hours, minutes, seconds);
        }
        else {
            minutes = ts.Minutes > 9 ? ts.Minutes.ToString() : "0" + ts.Minutes.ToString();
            seconds = ts.Seconds > 9 ? ts.Seconds.ToString() : "0" + ts.Seconds.ToString();

            return string.Format("{0}:{1}", minutes, seconds);
        }
    }

    public static string HourForInfo(int totalSeconds) {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        // When the lower unit is zero, a localized template from Localization.Get is formatted
        // with the single value; otherwise two units are joined, e.g. 7260 gives "2h 1m" and 90061
        // gives "1d 1h".
        if(ts.Days != 0) //has days!
        {
            if(ts.Hours == 0)
                return string.Format(Localization.Get("unitInfo_days"), ts.Days);
            else
                return string.Format("{0}d {1}h", ts.Days, ts.Hours);
        }
        else if(ts.Hours != 0) //has hours!
        {
            if(ts.Minutes == 0)
                return string.Format(Localization.Get("unitInfo_hours"), ts.Hours);
            else
                return string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        }
        else if(ts.Minutes != 0) //has minutes!
        {
            if(ts.Seconds == 0)
                return string.Format(Localization.Get("unitInfo_minutes"), ts.Minutes);
            else
                return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }
        else //has seconds only
        {
            return string.Format("{0}s", ts.Seconds);
        }
    }

    /// <summary>
    /// Same unit choice as HourForInfo but with fixed letter suffixes, e.g. 7200 gives "2h" and 0
    /// gives "0s".
    /// </summary>
    public static string HourForInfoShort(int totalSeconds) {
        TimeSpan ts = new TimeSpan(0, 0, totalSeconds);

        if(ts.Days != 0) //has days!
        {
            if(ts.Hours == 0)
                return string.Format("{0}d", ts.Days);
            else
                return string.Format("{0}d {1}h", ts.Days, ts.Hours);
        }
        else if(ts.Hours != 0) //has hours!
        {
            if(ts.Minutes == 0)
                return string.Format("{0}h", ts.Hours);
            else
                return string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        }
        else if(ts.Minutes != 0) //has minutes!
        {
            if(ts.Seconds == 0)
                return string.Format("{0}m", ts.Minutes);
            else
                return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }
        else //has seconds only
        {
            return string.Format("{0}s", ts.Seconds);
        }
    }
}

/*
 * TimeSpan helpers for clock-style text and for picking the larger or smaller of two spans.
 */
using System;

namespace FarmManagement.Core.DotNetExtensions;

public static class TimeExtensions
{
    public static string ToTimeString(this TimeSpan @this, bool addSeconds = false)
    {
        if (addSeconds == false)
        {
            // hh is only the hours within a day, so 1.02:30 formats as "02:30" and the days are
            // lost.
            return @this.ToString(@"hh\:mm");
        }

        return @this.ToString(@"hh\:mm\:ss");
    }

    public static TimeSpan Greatest(this TimeSpan @this, TimeSpan other)
    {
        if (@this < other)
        {
            return other;
        }

        return @this;
    }

    public static TimeSpan Smallest(this TimeSpan @this, TimeSpan other)
    {
        if (@this > other)
        {
            return other;
        }

        return @this;
    }
}

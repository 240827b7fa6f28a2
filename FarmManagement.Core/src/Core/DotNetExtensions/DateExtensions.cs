/*
 * Helpers for DateTime values: picking the earlier or later of two, day and month boundaries, and
 * ISO 8601 week numbers and week starts. The methods do not share state, and only
 * MondayByWeekOffset builds on another helper, GetMonday.
 */
using System;
using System.Globalization;

namespace FarmManagement.Core.DotNetExtensions;

public static class DateExtensions
{
    public static DateTime Max(this DateTime theDate, DateTime other)
    {
        if (theDate > other)
        {
            return theDate;
        }

        return other;
    }

    public static DateTime Min(this DateTime theDate, DateTime other)
    {
        if (theDate < other)
        {
            return theDate;
        }

        return other;
    }

    public static DateTime StartOfDay(this DateTime theDate)
    {
        return theDate.Date;
    }

    public static DateTime EndOfDay(this DateTime theDate)
    {
        // Example: 2024-03-05 14:00 becomes 2024-03-05 23:59:59.9999999, one tick before the next
        // midnight, so an inclusive range ending here covers the whole day.
        return theDate.Date.AddDays(1).AddTicks(-1);
    }

    public static DateTime EndOfMonth(this DateTime theDate)
    {
        var newDateTime = new DateTime(theDate.Date.Year, theDate.Date.Month, 1);
        newDateTime = newDateTime.AddMonths(1);
        // The time of day is dropped and one second is taken off the next month's first day, so
        // 2024-02-10 gives 2024-02-29 23:59:59.
        newDateTime = newDateTime.AddSeconds(-1);
        return newDateTime;
    }

    public static DateTime StartOfMonth(this DateTime theDate)
    {
        return new DateTime(theDate.Date.Year, theDate.Date.Month, 1);
    }

    public static int GetIso8601WeekOfYear(this DateTime @this)
    {
        DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(@this);
        // Monday to Wednesday share their ISO week with the Thursday three days later, so shifting
        // them lets the FirstFourDayWeek rule give the ISO number; Monday 2018-12-31 becomes
        // 2019-01-03, week 1.
        if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
        {
            @this = @this.AddDays(3);
        }

        return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(@this, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
    }

    /// <summary>
    /// Example: Wednesday is 3, (3 + 6) % 7 = 2, so it steps back two days; the time of day is
    /// kept.
    /// </summary>
    public static DateTime GetMonday(this DateTime @this)
    {
        // Sunday is day 0 and ends the week, so it goes back six days.
        return @this.AddDays(-(((int)@this.DayOfWeek + 6) % 7));
    }

    /// <summary>
    /// This is not an extension method. The offset counts whole weeks from the date's Monday, and a
    /// negative offset moves back.
    /// </summary>
    public static DateTime MondayByWeekOffset(DateTime @this, int offset)
    {
        @this = @this.GetMonday();

        var addDays = 7 * offset;
        return @this.AddDays(addDays);
    }

    public static DateTime FirstDateOfWeekISO8601(this DateTime @this, int weekOfYear)
    {
        var returnDate = System.Globalization.ISOWeek.ToDateTime(@this.Year, weekOfYear, DayOfWeek.Monday);

        // Start from the first day of the year
        var jan1 = new DateTime(@this.Year, 1, 1);

        // Move to the first Thursday of the year
        var firstThursday = jan1.AddDays(DayOfWeek.Thursday - jan1.DayOfWeek);

        var weekNumberComponent = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(firstThursday, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

        var weeksToSubtract = weekOfYear;
        // If January 1 is Friday to Sunday, the computed Thursday lies in the previous year's last
        // week and nothing is subtracted; for week 1 of 2021 this gives 2020-12-31 + 7 - 3 =
        // 2021-01-04.
        if (weekNumberComponent == 1)
        {
            weeksToSubtract--;
        }
        return firstThursday.AddDays(weeksToSubtract * 7).AddDays(-3);
    }

    public static int DayNumberOfWeekISO(this DateTime date)
    {
        // Sunday becomes 7, so Monday to Sunday map to 1 to 7.
        return date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
    }
}

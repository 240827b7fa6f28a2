/*
 * Adds date-aware bounds to Firebase ordered queries, turning a DateTime into whichever key form
 * the stored field uses: a yyyy-MM-dd string, UTC ticks, or Unix milliseconds.
 */
using Firebase.Database.Query;

namespace FarmManagement.Firebase;

public static class Extensions
{
    public static FilterQuery StartAt(this ParameterQuery child, DateTime value)
    {
        return child.StartAt(() => value.ToString("yyyy-MM-dd"));
    }

    public static FilterQuery StartAtTime(this ParameterQuery child, DateTime? value)
    {
        // A null bound becomes 0, so the range starts from a tick count of 0.
        return child.StartAt(() => value.HasValue ? value.Value.ToUniversalTime().Ticks : 0);
    }

    public static FilterQuery StartAtUnixTimestamp(this ParameterQuery child, DateTime? value)
    {
        return child.StartAt(() => value.HasValue ? ToUnixTimeMs(value.Value) : 0);
    }

    public static FilterQuery EndAt(this ParameterQuery child, DateTime value)
    {
        return child.EndAt(() => value.ToString("yyyy-MM-dd"));
    }

    public static FilterQuery EndAtTime(this ParameterQuery child, DateTime? value)
    {
        return child.EndAt(() => value.HasValue ? value.Value.ToUniversalTime().Ticks : 0);
    }

    public static FilterQuery EndAtUnixTimestamp(this ParameterQuery child, DateTime? value)
    {
        return child.EndAt(() => value.HasValue ? ToUnixTimeMs(value.Value) : 0);
    }

    /// <summary>
    /// A DateTime whose Kind is Unspecified or Local is shifted by the machine's local offset
    /// during conversion; a Utc value at the epoch instant gives 0.
    /// </summary>
    private static long ToUnixTimeMs(DateTime dateTime)
    {
        return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// Matches only entries whose stored ticks are at or below DateTime.MinValue as converted to
    /// UTC.
    /// </summary>
    public static FilterQuery NullTime(this ParameterQuery child)
    {
        return child.EndAt(() => DateTime.MinValue.ToUniversalTime().Ticks);
    }

    public static FilterQuery EqualTo(this ParameterQuery child, DateTime value)
    {
        return child.EqualTo(() => value.ToString("yyyy-MM-dd"));
    }
}

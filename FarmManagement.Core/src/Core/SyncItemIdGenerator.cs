/*
 * Creates 20-character IDs for syncable records. Eight characters encode the millisecond time in
 * base 64, and twelve random characters follow. The alphabet is in ascending character-code order,
 * so with ordinal comparison IDs made later sort after earlier ones. Within the same millisecond
 * the previous random part is incremented instead of redrawn, which keeps IDs from one process
 * distinct and in order.
 */
using System.Text;

namespace FarmManagement.Core;

public static class SyncItemIdGenerator
{
    private const string PushCharsString = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
    private static readonly char[] PushChars = Encoding.UTF8.GetChars(Encoding.UTF8.GetBytes(PushCharsString));
    private static readonly DateTimeOffset Epoch = new(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);

    private static readonly Random random = new();
    private static readonly byte[] lastRandChars = new byte[12];
    private static long lastPushTime;

    /// <summary>
    /// Assigns an ID only when Id is null or empty, so existing IDs are kept.
    /// </summary>
    public static void EnsureId(this Models.CanBeSyncronized item)
    {
        if (string.IsNullOrEmpty(item.Id))
        {
            item.Id = Next();
        }
    }

    public static string Next()
    {
        var stringBuilder = new StringBuilder(20);
        // Subtracting DateTimeOffset values compares UTC instants, so the count of milliseconds
        // does not depend on the local time zone.
        var now = (long)(DateTimeOffset.Now - Epoch).TotalMilliseconds;
        var duplicateTime = (now == lastPushTime);
        lastPushTime = now;
        var timeStampChars = new char[8];
        // Digits are filled from the right by taking the remainder mod 64. Eight digits hold times
        // below 2^48 ms; a larger time leaves now nonzero and throws below.
        for (int i = 7; i >= 0; i--)
        {
            var index = (int)(now % PushChars.Length);
            timeStampChars[i] = PushChars[index];
            now = (long)Math.Floor((double)now / (double)PushChars.Length);
        }
        if (now != 0)
        {
            throw new Exception("We should have converted the entire timestamp.");
        }
        stringBuilder.Append(timeStampChars);
        if (!duplicateTime)
        {
            // A new millisecond gets twelve fresh values in the range 0 to 63.
            for (int i = 0; i < 12; i++)
            {
                lastRandChars[i] = (byte)random.Next(0, PushChars.Length);
            }
        }
        else
        {
            int i;
            // In the same millisecond, the twelve values are treated as one base-64 number and
            // increased by one: trailing 63s become 0 and the carry moves left, so ...,5,63
            // becomes ...,6,0.
            for (i = 11; (i >= 0) && (lastRandChars[i] == PushChars.Length - 1); i--)
            {
                lastRandChars[i] = 0;
            }
            lastRandChars[i]++;
        }
        for (int i = 0; i < 12; i++)
        {
            // Each stored value from 0 to 63 picks a character from the alphabet.
            stringBuilder.Append(PushChars[lastRandChars[i]]);
        }
        if (stringBuilder.Length != 20)
        {
            throw new Exception("Length should be 20.");
        }
        return stringBuilder.ToString();
    }
}

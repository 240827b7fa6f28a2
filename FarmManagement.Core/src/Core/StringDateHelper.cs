/*
 * Reads date strings in yyyy-MM-dd or day-first form and writes dates back as yyyy-MM-dd.
 */
namespace FarmManagement.Core;

public static class StringDateHelper
{
    private const string Format = "yyyy-MM-dd";

    public static DateTime ToDateTime(string value)
    {
        // Anything after the first space, such as a time, is dropped before parsing.
        if (value.IndexOf(" ") > -1)
        {
            value = value.Split(' ')[0];
        }
        try
        {
            // A null provider means the current culture is used.
            return DateTime.ParseExact(value, Format, null);
        }
        catch
        {
            // Slash-separated dates are handled like dash-separated ones.
            value = value.Replace('/', '-');
            var split = value.Split('-');
            // A two-digit first part selects day-first parsing, and the width of the month part
            // picks dd-M-yyyy or dd-MM-yyyy.
            if (split.Length > 1 && split[0].Length == 2 && (split[1].Length == 1))
            {
                return DateTime.ParseExact(value, "dd-M-yyyy", null);
            }
            else if (split.Length > 1 && split[0].Length == 2 && (split[1].Length == 2))
            {
                return DateTime.ParseExact(value, "dd-MM-yyyy", null);
            }
            // Other shapes give DateTime.MinValue instead of an exception. A matching shape that
            // still fails to parse throws.
            return DateTime.MinValue;
        }
    }

    public static string FromDateTime(DateTime date)
    {
        return date.Date.ToString(Format);
    }
}

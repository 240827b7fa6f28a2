/*
 * Converts dates to and from dd-MM-yyyy text. DateTime.MinValue maps to null, and null or empty
 * text maps back to DateTime.MinValue.
 */
using System.Globalization;

namespace FarmManagement.Core.ViewBuilder;

public static class FirebaseDataExtensions
{
	public static String ToFirebaseDate(this DateTime date)
	{
		if(date == DateTime.MinValue)
		{
			return null;
		}

        return date.ToString("dd-MM-yyyy");
	}

	public static DateTime FromFirebaseDate(this String date)
	{
		if(String.IsNullOrEmpty(date))
		{
			return DateTime.MinValue;
		}

		// Text in any other layout throws a FormatException.
		return DateTime.ParseExact(date, "dd-MM-yyyy", CultureInfo.InvariantCulture);
	}
}

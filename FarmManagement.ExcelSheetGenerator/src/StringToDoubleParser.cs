/*
 * Parses decimal numbers whose separator may be a dot or a comma.
 */
using System;
using System.Globalization;

namespace FarmManagement.ExcelSheetGenerator
{
    public static class StringToDoubleParser
    {
        /// <summary>
        /// Whichever of '.' or ',' appears last becomes the decimal separator of an invariant
        /// culture copy, so for "3,5" the comma is used; strings with neither parse with the
        /// current culture. On failure result stays 0.
        /// </summary>
        public static bool ParseAllCultures(string value, out double result)
        {
            var lastIndexOfDot = value.LastIndexOf(".");
            var lastIndexOfComma = value.LastIndexOf(",");

            result = 0;

            if (lastIndexOfComma == -1 && lastIndexOfDot == -1)
            {
                if (double.TryParse(value, out var parsed))
                {
                    result = parsed;
                    return true;
                }
            }
            else
            {
                CultureInfo? culture = CultureInfo.InvariantCulture!.Clone() as CultureInfo;
                culture!.NumberFormat.NumberDecimalSeparator = lastIndexOfComma > lastIndexOfDot ? "," : ".";
                if (double.TryParse(value, culture, out var parsed))
                {
                    result = parsed;
                    return true;
                }
            }

            return false;
        }
    }
}

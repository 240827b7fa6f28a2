/*
 * Makes Newtonsoft.Json read and write dates as date-only yyyy-MM-dd text, dropping the time.
 */
using Newtonsoft.Json.Converters;

namespace FarmManagement.Firebase.Serialization
{
    public class IsoDateConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Static and writable; a change affects only converters constructed afterwards.
        /// </summary>
        public static string Format = "yyyy-MM-dd";

        public IsoDateConverter()
        {
            DateTimeFormat = Format;
        }
    }
}

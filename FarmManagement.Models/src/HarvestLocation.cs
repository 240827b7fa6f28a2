/*
 * A named harvest location whose abbreviation falls back to the capital letters of its name when
 * none has been set.
 */
namespace FarmManagement.Models
{
    public class HarvestLocation : CanBeSyncronized
    {
        private string abbreviation;

        public string Name { get; set; }
        public string Abbreviation
        {
            get
            {
                if (string.IsNullOrEmpty(abbreviation))
                {
                    try
                    {
                        // Joins the uppercase letters, so "North Field" gives "NF". A null Name
                        // throws inside the try and the error is swallowed; with no capitals, the
                        // stored null or empty value is returned.
                        var upperChars = string.Concat(Name.Where(char.IsUpper));
                        if (!string.IsNullOrEmpty(upperChars))
                        {
                            return upperChars;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return abbreviation;
            }
            set
            {
                abbreviation = value;
            }
        }

    }
}

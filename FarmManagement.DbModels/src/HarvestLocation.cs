/*
 * SQLite row for a harvest location whose abbreviation falls back to the capital letters of its
 * name.
 */
using System;
using System.Linq;
using SQLite;

namespace FarmManagement.DbModels;

[Table("HarvestLocationTable")]
public class HarvestLocation : SyncLocalDbItem
{
    private string? abbreviation = null;
    public string Name { get; set; } = null!;
    /// <summary>
    /// When unset or empty, a name such as "North Field" gives "NF". A name with no capitals, or a
    /// null name, returns the stored value, which may be null. The derived value is not stored.
    /// </summary>
    public string Abbreviation
    {
        get
        {
            if (string.IsNullOrEmpty(abbreviation))
            {
                try
                {
                    var initials = new string(Name.Where(char.IsUpper).ToArray());
                    if (!string.IsNullOrEmpty(initials))
                        return initials;
                }
                catch (Exception) { }
            }
            return abbreviation!;
        }
        set
        {
            abbreviation = value;
        }
    }
}

using System;
using System.Linq;
using SQLite;

namespace FarmManagement.DbModels;

[Table("HarvestLocationTable")]
public class HarvestLocation : SyncLocalDbItem
{
    private string? abbreviation = null;
    public string Name { get; set; } = null!;
    public string Abbreviation
    {
        get
        {
            if (string.IsNullOrEmpty(abbreviation))
            {
                try
                {
                    var test = new string(Name.Where(char.IsUpper).ToArray());
                    if (!string.IsNullOrEmpty(test))
                        return test;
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

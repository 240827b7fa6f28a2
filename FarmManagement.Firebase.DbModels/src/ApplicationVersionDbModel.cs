/*
 * Base type that adds a Version string to records deriving from it.
 */
namespace FarmManagement.Firebase.DbModels;

public class ApplicationVersionDbModel
{
    public string Version { get; set; }
}

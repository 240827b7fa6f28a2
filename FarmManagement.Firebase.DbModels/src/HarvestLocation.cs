/*
 * Stored harvest location with a name.
 */
namespace FarmManagement.Firebase.DbModels;

public class HarvestLocation : FirebaseModel
{
    public string Name { get; set; }
}

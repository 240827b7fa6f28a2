/*
 * Stored relation with a name and a self flag.
 */
namespace FarmManagement.Firebase.DbModels.Plants;

public class Relation : FirebaseModel
{
    public string Name { get; set; }

    public bool IsSelf { get; set; }
}

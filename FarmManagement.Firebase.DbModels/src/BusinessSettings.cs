/*
 * Stored business settings: a display name and the default registration type.
 */
namespace FarmManagement.Firebase.DbModels;

public class BusinessSettings : FirebaseModel
{
    public Models.RegistrationType DefaultRegistrationType { get; set; }

    public string Name { get; set; }
}

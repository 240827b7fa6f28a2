/*
 * Role flags and person id for an account, without the sync metadata that FirebaseModel adds.
 */
namespace FarmManagement.Firebase.DbModels;

public class Security : ApplicationVersionDbModel
{
    public bool IsAdmin { get; set; }

    public bool IsPickerTeamLeader { get; set; }

    public bool IsWarehouseManager { get; set; }

    public bool IsFieldManager { get; set; }

    public string PersonId { get; set; }

    public bool IsHr { get; set; }
}

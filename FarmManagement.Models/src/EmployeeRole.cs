/*
 * Employee roles numbered in steps of ten, from picker team leader up to administrator.
 */
namespace FarmManagement.Models
{
    public enum EmployeeRole
    {
        PickerTeamLeader = 0,
        WarehouseManager = 10,
        FieldManager = 20,
        Administrator = 30
    }
}

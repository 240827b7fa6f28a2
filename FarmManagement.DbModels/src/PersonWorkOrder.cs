/*
 * SQLite row tying a person to a work order on one date, with start and end as TimeSpan values, a
 * team flag, kilograms, hours worked and a score.
 */
using System;
using SQLite;

namespace FarmManagement.DbModels;

[Table("PersonWorkOrderTable")]
public class PersonWorkOrder : SyncLocalDbItem
{
    public string? PersonId { get; set; }
    public string? WorkOrderId { get; set; }
    public DateTime Date { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public bool IsTeam { get; set; }
    public double Kg { get; set; }
    public double HoursWorked { get; set; }
    public double Score { get; set; }
}

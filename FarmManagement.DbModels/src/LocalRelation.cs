/*
 * SQLite row for a relation in RelationTable, with a name and an IsSelf flag.
 */
using SQLite;

namespace FarmManagement.DbModels;

[Table("RelationTable")]
public class LocalRelation : SyncLocalDbItem
{
    public string Name { get; set; } = null!;
    public bool IsSelf { get; set; }
}

/*
 * Base for synced SQLite rows that makes the inherited Id the table key through DatabaseId.
 */
using FarmManagement.Models;
using SQLite;

namespace FarmManagement.DbModels;

public class SyncLocalDbItem :  CanBeSyncronized , ILocalDbItem
{
    [PrimaryKey]
    public string DatabaseId { get => Id; set => Id = value; }
}

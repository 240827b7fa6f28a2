/*
 * Contract for local database items that expose a string DatabaseId.
 */
namespace FarmManagement.DbModels;

public interface ILocalDbItem
{
    string DatabaseId { get; set; }
}

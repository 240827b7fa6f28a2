/*
 * Contract for checking whether an update exists and then applying it.
 */
namespace FarmManagement;

public interface IUpdateHandler
{
    Task<bool> CheckForUpdate();
    Task<bool> Update();
}

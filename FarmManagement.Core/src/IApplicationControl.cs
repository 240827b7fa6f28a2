/*
 * Contract for exiting the running application.
 */
namespace FarmManagement;

public interface IApplicationControl
{
    void Exit();
}

/*
 * Contract for reacting to changes that affect a set of string identifiers.
 */
namespace FarmManagement.Core;

public interface IPageChangeNotificationHandler
{
    void WorkChanges(IEnumerable<string> ids);
}

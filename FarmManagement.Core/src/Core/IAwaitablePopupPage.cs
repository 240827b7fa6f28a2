/*
 * Contract for a popup page whose result can be awaited as type T.
 */
namespace FarmManagement.Core;

public interface IAwaitablePopupPage
{
    Task<T> ShowAsync<T>();
}

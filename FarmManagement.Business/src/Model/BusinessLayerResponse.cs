/*
 * Pairs a result with an optional error; success simply means no error was set.
 */
namespace FarmManagement.Business.Model;

public class BusinessLayerResponse<T>
{
    public T Response { get; set; }
    public Exception Error { get; set; }
    public bool Success => Error == null;
}

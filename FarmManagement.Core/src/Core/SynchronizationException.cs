/*
 * Exception for synchronization failures, with an optional inner exception.
 */
namespace FarmManagement.Core;

public class SynchronizationException(string message, Exception innerException = null): 
    Exception(message, innerException)
{
}

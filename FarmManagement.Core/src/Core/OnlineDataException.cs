/*
 * Exception for failed online data calls that keeps the HTTP status code.
 */
using System.Net;

namespace FarmManagement.Core;

public class OnlineDataException : Exception
{
    private readonly HttpStatusCode statusCode;

    /// <summary>
    /// A failure while the server still answered 200 OK counts as a possible bad connection; any
    /// other status does not.
    /// </summary>
    public bool PossibleBadConnection => statusCode == HttpStatusCode.OK;

    public OnlineDataException(string message, Exception innerException, HttpStatusCode statusCode) : base(message, innerException)
    {
        this.statusCode = statusCode;
    }

    public OnlineDataException(string message, HttpStatusCode statusCode) : base(message)
    {
        this.statusCode = statusCode;
    }
}

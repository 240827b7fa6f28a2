/*
 * Serializes as {".sv":"timestamp"}, which Firebase replaces with server time.
 */
using Newtonsoft.Json;

namespace FarmManagement.Firebase.DbModels;

public class ServerTimeStamp
{
    /// <summary>
    /// Read-only, so it is always "timestamp".
    /// </summary>
    [JsonProperty(".sv")]
    public string TimestampPlaceholder { get; } = "timestamp";
}

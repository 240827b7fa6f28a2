// Stand-in for the Firebase servers behind the client libraries: every database (one per URL host) and every
// project's sign-in users live as JSON files in one local folder, named by FARMMANAGEMENT_CLOUD_DIR.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Local;

internal static class CloudFolder
{
    public const string Variable = "FARMMANAGEMENT_CLOUD_DIR";
    private static readonly object gate = new();

    public static string Folder => Environment.GetEnvironmentVariable(Variable) is { Length: > 0 } dir ? dir
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FarmManagement", "cloud");

    public static string UsersFile(string apiKey) => $"users-{apiKey}.json";

    /// <summary>Reads the file afresh, hands its root to work and writes it back when work says so; the file stays
    /// locked (within this process and against other processes) meanwhile.</summary>
    public static T Use<T>(string fileName, Func<JObject, (T Result, bool Save)> work)
    {
        lock (gate)
        {
            Directory.CreateDirectory(Folder);
            for (int attempt = 0; ; attempt++)
            {
                FileStream stream;
                try { stream = new FileStream(Path.Combine(Folder, fileName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) when (attempt < 100) { Thread.Sleep(20); continue; }
                using (stream)
                {
                    var text = new StreamReader(stream, Encoding.UTF8, false, 4096, true).ReadToEnd();
                    var root = string.IsNullOrWhiteSpace(text) ? new JObject()
                        : JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
                    var (result, save) = work(root);
                    if (save)
                    {
                        stream.SetLength(0);
                        stream.Write(Encoding.UTF8.GetBytes(root.ToString(Formatting.Indented)));
                    }
                    return result;
                }
            }
        }
    }

    public static string IssueToken(string apiKey, string secret, string uid, int seconds)
    {
        var payload = new JObject { ["key"] = apiKey, ["uid"] = uid, ["exp"] = DateTimeOffset.UtcNow.AddSeconds(seconds).ToUnixTimeSeconds() };
        var body = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
        return body + "." + Sign(body, secret);
    }

    /// <summary>True for a token this folder's sign-in issued and that has not expired.</summary>
    public static bool IsValidToken(string? token)
    {
        var parts = token?.Split('.');
        if (parts?.Length != 2)
            return false;
        JObject payload;
        try { payload = JObject.Parse(Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[0]))); }
        catch (Exception) { return false; }
        var file = UsersFile((string?)payload["key"] ?? "");
        if (!File.Exists(Path.Combine(Folder, file)))
            return false;
        var secret = Use(file, root => ((string?)root["secret"], false));
        return secret != null && Sign(parts[0], secret) == parts[1]
            && (long?)payload["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    private static string Sign(string body, string secret) =>
        Base64Url.EncodeToString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(body)));
}

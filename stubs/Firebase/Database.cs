// Stand-in for the Firebase.Database client library (FirebaseClient, queries, FirebaseObject, FirebaseException):
// instead of the network it reads and writes the database file of the URL's host in the cloud folder.
using System.Net;
using Firebase.Database.Query;
using Firebase.Local;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseOptions
    {
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
        public JsonSerializerSettings JsonSerializerSettings { get; set; } = new();
        public Func<Type, string, IDictionary<string, string>> OfflineDatabaseFactory { get; set; }
    }

    public class FirebaseObject<T>
    {
        public FirebaseObject(string key, T obj) { Key = key; Object = obj; }
        public string Key { get; }
        public T Object { get; }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(string requestUrl, string responseData, HttpStatusCode statusCode)
            : base($"Exception occured while processing the request.\nUrl: {requestUrl}\nResponse status code: {statusCode}\nResponse: {responseData}")
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    public class FirebaseClient
    {
        internal readonly Uri BaseUri;
        internal readonly FirebaseOptions Options;

        public FirebaseClient(string baseUrl, FirebaseOptions options)
        {
            BaseUri = new Uri(baseUrl);
            Options = options ?? new FirebaseOptions();
        }

        public ChildQuery Child(string resourceName) => new ChildQuery(this, BaseUri.AbsolutePath.Trim('/') + "/" + resourceName);

        internal JsonSerializer Serializer => JsonSerializer.Create(Options.JsonSerializerSettings);

        internal async Task<string> TokenAsync() => Options.AuthTokenAsyncFactory == null ? null : await Options.AuthTokenAsyncFactory();

        /// <summary>One request on the host's database file; refused as Unauthorized without a valid token.</summary>
        internal async Task<T> Run<T>(FirebaseQuery query, Func<JObject, (T, bool)> work)
        {
            var token = await TokenAsync();
            // This stub refuses every request whose token the cloud folder did not issue or whose
            // token has expired, even where database rules would let it through. The real client
            // sends the request and leaves the answer to the server.
            if (!CloudFolder.IsValidToken(token))
                throw new FirebaseException(query.Url(token), "{\"error\" : \"Permission denied\"}", HttpStatusCode.Unauthorized);
            return CloudFolder.Use(BaseUri.Host + ".json", work);
        }
    }
}

namespace Firebase.Database.Offline
{
    /// <summary>Local cache the options' factory may create; this stand-in never goes offline, so it stays empty.</summary>
    public class OfflineDatabase : Dictionary<string, string>
    {
        /// <summary>
        /// Both arguments are ignored and nothing reaches disk, unlike the library's offline
        /// database, which keeps its entries in a local file.
        /// </summary>
        public OfflineDatabase(Type itemType, string filenameModifier) { }
    }
}

namespace Firebase.Database.Query
{
    public abstract class FirebaseQuery
    {
        internal readonly FirebaseClient Client;
        internal readonly string[] Segments;
        internal string OrderKey;
        internal JToken Start, End, Equal;

        internal FirebaseQuery(FirebaseClient client, string path)
        {
            Client = client;
            Segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        internal FirebaseQuery(FirebaseQuery from) : this(from.Client, string.Join('/', from.Segments))
        {
            (OrderKey, Start, End, Equal) = (from.OrderKey, from.Start, from.End, from.Equal);
        }

        internal string Url(string token)
        {
            var args = new[] { ("auth", token), ("orderBy", OrderKey == null ? null : JsonConvert.ToString(OrderKey)),
                ("startAt", Start?.ToString(Formatting.None)), ("endAt", End?.ToString(Formatting.None)), ("equalTo", Equal?.ToString(Formatting.None)) };
            var query = string.Join("&", args.Where(a => a.Item2 != null).Select(a => a.Item1 + "=" + Uri.EscapeDataString(a.Item2)));
            return $"{Client.BaseUri.GetLeftPart(UriPartial.Authority)}/{string.Join('/', Segments)}/.json" + (query.Length > 0 ? "?" + query : "");
        }

        public async Task<string> BuildUrlAsync() => Url(await Client.TokenAsync());

        public Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>() => Client.Run(this, root =>
        {
            var serializer = Client.Serializer;
            IReadOnlyCollection<FirebaseObject<T>> items = Children(Store.Get(root, Segments))
                .Select(c => new FirebaseObject<T>(c.Key, c.Value.ToObject<T>(serializer))).ToList();
            return (items, false);
        });

        public Task<T> OnceSingleAsync<T>() => Client.Run(this, root =>
        {
            var node = OrderKey == null ? Store.Get(root, Segments) : new JObject(Children(Store.Get(root, Segments)).Select(c => new JProperty(c.Key, c.Value)));
            return (node == null ? default : node.ToObject<T>(Client.Serializer), false);
        });

        public Task<string> OnceAsJsonAsync() => Client.Run(this, root =>
            (Store.Get(root, Segments)?.ToString(Formatting.None) ?? "null", false));

        /// <summary>The children of a node, filtered and sorted on the ordered child's value when ordered.</summary>
        private IEnumerable<KeyValuePair<string, JToken>> Children(JToken node)
        {
            var children = node switch
            {
                JObject o => o.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)),
                JArray a => a.Select((v, i) => new KeyValuePair<string, JToken>(i.ToString(), v)),
                _ => []
            };
            if (OrderKey == null)
                return children.ToList();
            JToken value(KeyValuePair<string, JToken> c) => c.Value is JObject o ? o[OrderKey] : null;
            return children
                .Where(c => (Equal == null || Store.Compare(value(c), Equal) == 0)
                    && (Start == null || Store.Compare(value(c), Start) >= 0)
                    && (End == null || Store.Compare(value(c), End) <= 0))
                .OrderBy(value, Comparer<JToken>.Create(Store.Compare)).ThenBy(c => c.Key, StringComparer.Ordinal)
                .ToList();
        }
    }

    public class ChildQuery : FirebaseQuery
    {
        internal ChildQuery(FirebaseClient client, string path) : base(client, path) { }

        public ChildQuery Child(string path) => new ChildQuery(Client, string.Join('/', Segments) + "/" + path);

        public OrderQuery OrderBy(string propertyName) => new OrderQuery(this) { OrderKey = propertyName };

        public async Task<FirebaseObject<T>> PostAsync<T>(T obj)
        {
            var key = PushIds.Next();
            await Write(obj, (root, value) => Store.Set(root, [.. Segments, key], 0, value));
            return new FirebaseObject<T>(key, obj);
        }

        public Task PutAsync<T>(T obj) => Write(obj, (root, value) => Store.Set(root, Segments, 0, value));

        public Task PatchAsync<T>(T obj) => Write(obj, (root, value) =>
        {
            // Clean has already dropped any property patched as null, so that stored child stays,
            // whereas a Firebase PATCH with a null child deletes it. A patch of only nulls becomes
            // null and changes nothing.
            foreach (var property in (value as JObject)?.Properties().ToList() ?? [])
                Store.Set(root, [.. Segments, property.Name], 0, property.Value);
        });

        public Task DeleteAsync() => Write<object>(null, (root, value) => Store.Set(root, Segments, 0, null));

        private Task Write<T>(T obj, Action<JObject, JToken> change) => Client.Run(this, root =>
        {
            change(root, obj == null ? null : Store.Clean(JToken.FromObject(obj, Client.Serializer)));
            return (true, true);
        });
    }

    public abstract class ParameterQuery : FirebaseQuery
    {
        internal ParameterQuery(FirebaseQuery from) : base(from) { }

        public FilterQuery StartAt(Func<object> value) => new FilterQuery(this) { Start = JToken.FromObject(value()) };

        public FilterQuery EndAt(Func<object> value) => new FilterQuery(this) { End = JToken.FromObject(value()) };

        public FilterQuery EqualTo(Func<object> value) => new FilterQuery(this) { Equal = JToken.FromObject(value()) };

        public FilterQuery EqualTo(string value) => EqualTo(() => value);
    }

    public class OrderQuery : ParameterQuery
    {
        internal OrderQuery(FirebaseQuery from) : base(from) { }
    }

    public class FilterQuery : ParameterQuery
    {
        internal FilterQuery(FirebaseQuery from) : base(from) { }
    }

    internal static class Store
    {
        public static JToken Get(JToken node, string[] segments)
        {
            foreach (var segment in segments)
                node = node switch
                {
                    JObject o => o[segment],
                    JArray a when int.TryParse(segment, out var i) && i >= 0 && i < a.Count => a[i],
                    _ => null
                };
            return node;
        }

        /// <summary>Sets (or with null removes) the value at segments[i..] below node; empty parents vanish.</summary>
        public static JToken Set(JToken node, string[] segments, int i, JToken value)
        {
            if (i == segments.Length)
                return value;
            var obj = node as JObject ?? new JObject();
            var child = Set(obj[segments[i]], segments, i + 1, value);
            if (child == null)
                obj.Remove(segments[i]);
            else
                obj[segments[i]] = child;
            return obj.HasValues ? obj : null;
        }

        /// <summary>As the server stores a value: server timestamps filled in, nulls and empty objects dropped.</summary>
        public static JToken Clean(JToken token)
        {
            if (token is JObject o)
            {
                if (o.Count == 1 && (string)o[".sv"] == "timestamp")
                    return new JValue(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                foreach (var property in o.Properties().ToList())
                {
                    var value = Clean(property.Value);
                    if (value == null) property.Remove(); else property.Value = value;
                }
            }
            else if (token is JArray a)
                for (int i = 0; i < a.Count; i++)
                    a[i] = Clean(a[i]) ?? JValue.CreateNull();
            return token.Type == JTokenType.Null || (token is JContainer c && !c.HasValues) ? null : token;
        }

        /// <summary>The server's order of values: null, false, true, numbers, strings, objects.</summary>
        public static int Compare(JToken a, JToken b)
        {
            int rank(JToken t) => t?.Type switch
            {
                null or JTokenType.Null => 0,
                JTokenType.Boolean => (bool)t ? 2 : 1,
                JTokenType.Integer or JTokenType.Float => 3,
                JTokenType.String or JTokenType.Date => 4,
                _ => 5
            };
            int ra = rank(a), rb = rank(b);
            if (ra != rb)
                return ra.CompareTo(rb);
            return ra switch
            {
                3 => ((double)a).CompareTo((double)b),
                4 => string.CompareOrdinal(a.ToString(), b.ToString()),
                _ => 0
            };
        }
    }

    /// <summary>Unique keys that sort by creation time, as the server's push ids do.</summary>
    internal static class PushIds
    {
        private const string Chars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        private static readonly int[] last = new int[12];
        private static long lastTime;

        public static string Next()
        {
            lock (last)
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                if (now == lastTime)
                {
                    int i = last.Length - 1;
                    for (; i >= 0 && last[i] == 63; i--)
                        last[i] = 0;
                    if (i >= 0)
                        last[i]++;
                }
                else
                {
                    for (int i = 0; i < last.Length; i++)
                        last[i] = Random.Shared.Next(64);
                    lastTime = now;
                }
                var id = new char[20];
                for (int i = 7; i >= 0; i--, now /= 64)
                    id[i] = Chars[(int)(now % 64)];
                for (int i = 0; i < 12; i++)
                    id[8 + i] = Chars[last[i]];
                return new string(id);
            }
        }
    }
}

// Stand-in for the Firebase.Auth client library (e-mail sign-in, refresh token, new users, password reset):
// the users of each API key live in users-<key>.json in the cloud folder, with the key's token secret.
using System.Security.Cryptography;
using System.Text;
using Firebase.Local;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth.Providers
{
    public abstract class FirebaseAuthProvider { }

    public class EmailProvider : FirebaseAuthProvider { }
}

namespace Firebase.Auth
{
    public class FirebaseAuthConfig
    {
        public string ApiKey { get; set; }
        public string AuthDomain { get; set; }
        public Providers.FirebaseAuthProvider[] Providers { get; set; }
    }

    public enum AuthErrorReason { UnknownEmailAddress, WrongPassword, EmailExists, InvalidRefreshToken }

    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string message, AuthErrorReason reason) : base(message) => Reason = reason;

        public AuthErrorReason Reason { get; }
    }

    public class UserInfo
    {
        public string Uid { get; set; }
        public string Email { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoUrl { get; set; }
    }

    public class FirebaseCredential
    {
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
    }

    public class User
    {
        public UserInfo Info { get; set; }
        public FirebaseCredential Credential { get; set; }
        public string Uid => Info.Uid;
    }

    public class UserCredential
    {
        public User User { get; set; }
    }

    /// <summary>
    /// Unlike the library's client, which keeps the signed-in user and raises an event when it
    /// changes, this one only returns each credential and keeps nothing between calls.
    /// </summary>
    public class FirebaseAuthClient
    {
        private readonly FirebaseAuthConfig config;

        public FirebaseAuthClient(FirebaseAuthConfig config) => this.config = config;

        public Task<UserCredential> SignInWithEmailAndPasswordAsync(string email, string password) =>
            Task.FromResult(AuthStore.Change(config.ApiKey, users =>
            {
                var (uid, user) = AuthStore.Find(users, email) ?? throw new FirebaseAuthException("EMAIL_NOT_FOUND", AuthErrorReason.UnknownEmailAddress);
                if ((string)user["passwordHash"] != AuthStore.Hash(uid, password))
                    throw new FirebaseAuthException("INVALID_PASSWORD", AuthErrorReason.WrongPassword);
                return AuthStore.SignIn(config.ApiKey, users, uid);
            }));

        public Task<UserCredential> CreateUserWithEmailAndPasswordAsync(string email, string password, string displayName = null) =>
            Task.FromResult(AuthStore.Change(config.ApiKey, users =>
            {
                // Neither the e-mail's form nor the password's length is checked here, unlike
                // Firebase, which turns down passwords under six characters with WEAK_PASSWORD.
                if (AuthStore.Find(users, email) != null)
                    throw new FirebaseAuthException("EMAIL_EXISTS", AuthErrorReason.EmailExists);
                var uid = Guid.NewGuid().ToString("N")[..28];
                ((JObject)users["users"])[uid] = new JObject
                {
                    ["email"] = email.ToLowerInvariant(), ["displayName"] = displayName, ["passwordHash"] = AuthStore.Hash(uid, password)
                };
                return AuthStore.SignIn(config.ApiKey, users, uid);
            }));

        /// <summary>The server would mail a reset link; the stand-in records the request with the user.</summary>
        public Task ResetEmailPasswordAsync(string email) =>
            Task.FromResult(AuthStore.Change(config.ApiKey, users =>
            {
                var (_, user) = AuthStore.Find(users, email) ?? throw new FirebaseAuthException("EMAIL_NOT_FOUND", AuthErrorReason.UnknownEmailAddress);
                ((JArray)(user["passwordResetRequests"] ??= new JArray())).Add(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                return true;
            }));
    }

    internal static class AuthStore
    {
        public const int Lifetime = 3600;

        /// <summary>Runs change on the key's users file (made with its token secret if new) and saves it.</summary>
        public static T Change<T>(string apiKey, Func<JObject, T> change) => CloudFolder.Use(CloudFolder.UsersFile(apiKey), root =>
        {
            root["secret"] ??= Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            root["users"] ??= new JObject();
            return (change(root), true);
        });

        public static (string Uid, JObject User)? Find(JObject root, string email) =>
            ((JObject)root["users"]).Properties()
                .Where(p => string.Equals((string)p.Value["email"], email, StringComparison.OrdinalIgnoreCase))
                .Select(p => ((string, JObject)?)(p.Name, (JObject)p.Value)).FirstOrDefault();

        public static string Hash(string uid, string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(uid + ":" + password))).ToLowerInvariant();

        /// <summary>A fresh id token for the user; the refresh token stays the user's until it is replaced.</summary>
        public static UserCredential SignIn(string apiKey, JObject root, string uid)
        {
            var user = (JObject)root["users"][uid];
            user["refreshToken"] ??= Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            return new UserCredential
            {
                User = new User
                {
                    Info = new UserInfo
                    {
                        Uid = uid, Email = (string)user["email"], DisplayName = (string)user["displayName"],
                        FirstName = (string)user["firstName"], LastName = (string)user["lastName"], PhotoUrl = (string)user["photoUrl"]
                    },
                    Credential = new FirebaseCredential
                    {
                        IdToken = CloudFolder.IssueToken(apiKey, (string)root["secret"], uid, Lifetime),
                        RefreshToken = (string)user["refreshToken"],
                        ExpiresIn = Lifetime
                    }
                }
            };
        }
    }
}

namespace Firebase.Auth.Requests
{
    public class RefreshTokenRequest
    {
        public string GrantType { get; set; }
        public string RefreshToken { get; set; }
    }

    public class RefreshTokenResponse
    {
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public int ExpiresIn { get; set; }
        public string UserId { get; set; }
    }

    public class RefreshToken
    {
        private readonly FirebaseAuthConfig config;

        public RefreshToken(FirebaseAuthConfig config) => this.config = config;

        public Task<RefreshTokenResponse> ExecuteAsync(RefreshTokenRequest request) =>
            Task.FromResult(AuthStore.Change(config.ApiKey, users =>
            {
                // A grant type other than refresh_token fails here as an invalid refresh token,
                // where the Firebase token service answers INVALID_GRANT_TYPE.
                var user = ((JObject)users["users"]).Properties().FirstOrDefault(p => request.GrantType == "refresh_token"
                    && (string)p.Value["refreshToken"] == request.RefreshToken)
                    ?? throw new FirebaseAuthException("INVALID_REFRESH_TOKEN", AuthErrorReason.InvalidRefreshToken);
                var credential = AuthStore.SignIn(config.ApiKey, users, user.Name).User.Credential;
                return new RefreshTokenResponse
                {
                    IdToken = credential.IdToken, RefreshToken = credential.RefreshToken, ExpiresIn = credential.ExpiresIn, UserId = user.Name
                };
            }));
    }
}

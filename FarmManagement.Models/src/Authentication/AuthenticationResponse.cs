/*
 * Carries the result of a sign-in attempt: identity, profile details, tokens and any exception
 * raised.
 */
namespace FarmManagement.Models.Authentication
{
    public class AuthenticationResponse
    {
        /// <summary>
        /// True only when no exception is set and Email, AuthId and AuthToken are all non-empty;
        /// RefreshToken and the name fields are not checked.
        /// </summary>
        public bool Ok => Exception == null && !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(AuthId) && !string.IsNullOrEmpty(AuthToken);
        public string Email { get; set; }
        public string DisplayName { get; set; }
        public string Photo { get; set; }
        public string AuthToken { get; set; }
        public string RefreshToken { get; set; }
        public Exception Exception { get; set; }
        public string AuthId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}

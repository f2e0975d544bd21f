// Stand-in for Firebase Authentication (Firebase.Auth). Only the anonymous sign-in works: it gives
// a user with a new id. Credentials of other providers are refused, so nobody else signs in.
using System;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; }
        public string DisplayName => "";
        internal FirebaseUser(string userId) { UserId = userId; }
    }

    public class Credential
    {
        internal readonly string Provider;
        internal Credential(string provider) { Provider = provider; }
    }

    public static class OAuthProvider
    {
        /// <summary>
        /// The tokens and nonce are dropped here and only the provider id is kept; Firebase builds
        /// the credential from them, for the provider to check at sign-in.
        /// </summary>
        public static Credential GetCredential(string providerId, string idToken, string rawNonce, string accessToken) => new Credential(providerId);
    }

    public class FirebaseAuth
    {
        private static FirebaseAuth _default;
        public static FirebaseAuth DefaultInstance => _default ?? (_default = new FirebaseAuth());

        public event EventHandler StateChanged;
        public FirebaseUser CurrentUser { get; private set; }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            if (CurrentUser == null)
            {
                CurrentUser = new FirebaseUser(Guid.NewGuid().ToString("N").Substring(0, 28));
                Console.WriteLine("[Firebase.Auth] signed in anonymously as " + CurrentUser.UserId);
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
            return Task.FromResult(CurrentUser);
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            Console.WriteLine("[Firebase.Auth] sign-in with " + credential?.Provider + " refused: no provider here");
            return Task.FromException<FirebaseUser>(new InvalidOperationException("Sign-in with " + credential?.Provider + " is not available"));
        }
    }
}

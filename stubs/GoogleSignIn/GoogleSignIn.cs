// Stand-in for Google sign-in (Google.GoogleSignIn): there is no Google account here, so an attempt
// ends not signed in and no Google id is connected.
namespace Google
{
    public static class GoogleSignIn
    {
        public static bool GoogleIdConnected => false;

        public static void AttemptSignIn() => System.Console.WriteLine("[GoogleSignIn] sign-in not available: not signed in");
    }
}

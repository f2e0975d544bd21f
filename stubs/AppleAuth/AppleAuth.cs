// Stand-in for the Sign in with Apple plugin (AppleAuth and its Interfaces and Native namespaces).
// The game keeps an AppleAuthManager field but never creates one or calls it; nobody signs in.
namespace AppleAuth.Interfaces
{
    public interface IAppleAuthManager { }
}

namespace AppleAuth.Native
{
    // The namespace is imported by the game's scripts (FirebaseAuthManager); nothing creates one.
    public class PayloadDeserializer { }
}

namespace AppleAuth
{
    public class AppleAuthManager : Interfaces.IAppleAuthManager { }
}

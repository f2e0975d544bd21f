// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): there is no push service, so no token
// is issued and no message arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage msg) { Message = msg; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static Task<string> GetTokenAsync() =>
            Task.FromException<string>(new InvalidOperationException("No push service: no registration token"));
    }
}

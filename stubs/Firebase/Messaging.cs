// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the app's registration token is issued
// on the first ask and kept for the run, as the service gives it at start; no message arrives.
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

        private static readonly string Token = "standin-fcm-" + Guid.NewGuid().ToString("N");

        public static Task<string> GetTokenAsync() => Task.FromResult(Token);
    }
}

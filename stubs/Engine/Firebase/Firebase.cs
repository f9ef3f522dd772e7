// Stand-in for Firebase (Firebase.Analytics, Firebase.Messaging): analytics prints each event with its
// parameters, prefixed [analytics]; messaging raises nothing.
using System;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }
        public override string ToString() => $"{name}={Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)}";
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => Debug.Log($"[analytics] {name}");
        public static void LogEvent(string name, string parameterName, string parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
        /// <summary>
        /// No event or parameter name is checked here, whereas Firebase Analytics drops events
        /// whose names break its naming rules.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Debug.Log($"[analytics] {name} {string.Join(" ", parameters.Select(p => p.ToString()))}");
        public static void SetUserId(string userId) => Debug.Log($"[analytics] user id {userId}");
        public static void SetUserProperty(string name, string property) => Debug.Log($"[analytics] user property {name}={property}");
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs { }
    public sealed class MessageReceivedEventArgs : EventArgs { }

#pragma warning disable CS0067 // raised by the real service only
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}

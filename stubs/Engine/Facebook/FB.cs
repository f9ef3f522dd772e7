// Stand-in for the Facebook SDK (Facebook.Unity): a plain sign-in service. Init completes at once; a login
// succeeds for the test account whose id is the setting FACEBOOK_TEST_USER_ID (default "100000000000001").
// Each call prints one line prefixed [facebook].
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult { string RawResult { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppInviteResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
    }

    class LoginResult : ILoginResult
    {
        public AccessToken AccessToken { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// Init completes and calls back at once in this stub, whereas the Facebook SDK initializes
        /// asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            Debug.Log("[facebook] init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[facebook] activate app");

        public static void LogOut()
        {
            Debug.Log("[facebook] log out");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// No login dialog is shown and no cancelled or error result is ever given, unlike the SDK,
        /// which asks the user.
        /// </summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
        {
            var id = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER_ID");
            if (string.IsNullOrEmpty(id)) id = "100000000000001";
            AccessToken.CurrentAccessToken = new AccessToken
            {
                UserId = id,
                TokenString = "token-" + id,
                ExpirationTime = DateTime.Now.AddDays(60),
            };
            Debug.Log($"[facebook] login {id} ({string.Join(",", permissions)})");
            callback?.Invoke(new LoginResult { AccessToken = AccessToken.CurrentAccessToken, RawResult = "{\"user_id\":\"" + id + "\"}" });
        }

        /// <summary>Clears the stand-in's state for a new run.</summary>
        public static void Reset() { IsInitialized = false; AccessToken.CurrentAccessToken = null; }

        public static class Mobile
        {
            /// <summary>
            /// The callback is never called here, unlike the SDK, which passes it the invite
            /// result.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) =>
                Debug.Log($"[facebook] app invite {appLinkUrl} preview {previewImageUrl}");
        }
    }
}

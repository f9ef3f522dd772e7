/*
 * Wraps Facebook SDK login and app-invite sharing in a singleton component. Login and ShareLink
 * call InitializeFacebook, then start LoginCoroutine, which requests login with publish permission
 * once the SDK is initialized. ShareLink passes PublishImage as the login callback, so the invite
 * follows login; when already logged in it invites at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

namespace Facebook.Unity.Example
{
    class FacebookManager : Singleton<FacebookManager>
    {
        public void Login(FacebookDelegate<ILoginResult> onComplete)
        {
            if (!FB.IsLoggedIn)
            {
                InitializeFacebook();
                StartCoroutine(LoginCoroutine(onComplete));
            }
            else
            {
                // Logged in with an expired token: log in again; a still-valid token leaves
                // onComplete uncalled.
                if (AccessToken.CurrentAccessToken.ExpirationTime < DateTime.Now)
                {
                    InitializeFacebook();
                    StartCoroutine(LoginCoroutine(onComplete));
                }
            }
        }

        public void ShareLink()
        {
            if (FB.IsLoggedIn)
            {
                PublishImage(null);
            }
            else
            {
                InitializeFacebook();
                StartCoroutine(LoginCoroutine(PublishImage));
            }
        }

        IEnumerator LoginCoroutine(FacebookDelegate<ILoginResult> onComplete)
        {
            // Yields one frame at a time, so the login request only starts after FB.IsInitialized
            // turns true.
            while (!FB.IsInitialized)
            {
                yield return null;
            }

            FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, onComplete);
        }

        /// <summary>
        /// The login result is ignored; AppInvite is called whether or not login succeeded.
        /// </summary>
        void PublishImage(ILoginResult loginResult = null)
        {
            FB.Mobile.AppInvite(new Uri("https://play.google.com/store/apps/details?id=com.example.valvirex"), new Uri("https://images.example/app-invite.png"));
        }

        void OnScreenShareGraphResult(IGraphResult graphResult)
        {
        }

        public void InitializeFacebook()
        {
            // Guarded so repeated Login or ShareLink calls skip FB.Init once the SDK is
            // initialized.
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init();
            }
        }
    }
}

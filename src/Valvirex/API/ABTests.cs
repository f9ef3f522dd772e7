/*
 * Models the server's A/B test list and fetches it, or the entry for one id, with a GET through
 * ServerAPI. Both requests expect a reply shaped as ABTests, and failures go to an OnFail that
 * does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Valvirex.API
{

    public class ABTests {
        [System.Serializable]
        public class ABTest{
            public string testid;
            public string name;
            public bool enabled;
            public bool active;
            public string end_date;
            public int maximum_users;
            public int current_users;
            public float test_group_ratio;
        }
        public List<ABTest> tests;
        /// <summary>
        /// A public mutable field; GetURL returns whatever value it holds when called.
        /// </summary>
        public static string URL = "tests";
        public static string GetURL ()
        {
            return URL;
        }
        public static void Get (UnityAction<ABTests> onSuccess)
        {
            Singleton<ServerAPI>.Instance.SendGet<ABTests> (GetURL(), onSuccess, OnFail);
        }

        public static void Get (string id, UnityAction<ABTests> onSuccess)
        { 
            // The id is appended after a slash, so "abc" requests "tests/abc".
            Singleton<ServerAPI>.Instance.SendGet<ABTests> (string.Format("{0}/{1}", GetURL(), id), onSuccess, OnFail);
        }

        /// <summary>
        /// Its three parameters match ServerAPI's failure callback; the body is empty, so errors
        /// are dropped here.
        /// </summary>
        public static void OnFail (long errorCode, string param, string errorMessage)
        {
        }
    }
}

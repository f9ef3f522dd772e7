/*
 * Request and response shapes for the server's users resource, plus static wrappers that serialize
 * a request with Newtonsoft and send it through the ServerAPI singleton. Paths are built from URL
 * as "users/{id}/", and Post targets the collection itself. Each wrapper passes the caller's
 * success and failure callbacks straight through, except Delete, which reports failures to OnFail.
 * Users itself is the shape of a Get response and holds one User.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Valvirex.API
{
    [Serializable]
    public class Users
    {
        /// <summary>
        /// Public and static, so changing it redirects every wrapper at once.
        /// </summary>
        public static string URL = "users";

        // Response
        //---------------------
        public User user;
        [Serializable]
        public class Difficulty
        {
        }

        [Serializable]
        public class Credential
        {
            /// <summary>
            /// Null fields are left out of the JSON, so each credential sends only what its creator
            /// set; a local credential built by Authentication carries just type, user_name and
            /// password.
            /// </summary>
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string type;

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string facebook_id;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string access_token;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string id_token;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string player_id;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string bundle_id;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string public_key_url;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string signature;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string salt;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string timestamp;

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string user_name;
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public string password;
        }
        
        [System.Serializable]
        public class User
        {
            public string user_id;
            public string created;
            public string updated;
            public int gems;
            public int shards;

            public bool premium;
            public Difficulty difficulties;
            public string google_id;
            public string facebook_id;
            public string apple_id;
            public string user_name;
            public string advertiser_id;
            
            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public bool app_tracking_enabled;

            [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
            public bool ad_tracking_enabled;
            public string play_games_id;
            
            public string config;
            
            /// <summary>
            /// The JSON key lootbox_ids is read into OpenedBoxes.
            /// </summary>
            [JsonProperty("lootbox_ids")]
            public List<string> OpenedBoxes;
        }

        // Request
        //-------------
        public class UsersRequest
        {
            /// <summary>
            /// UsersRequest is used for user creation, session creation and credential updates. Its
            /// tracking flags and advertiser_id are always written, so a request that leaves them
            /// unset sends false and null.
            /// </summary>
            public List<Credential> credentials;
            public string advertiser_id;

            public bool app_tracking_enabled;

            public bool ad_tracking_enabled;
            /// <summary>
            /// A play_games_id of 0 equals the int default and is therefore omitted from the JSON.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public int play_games_id;
            
        }
        
        /// <summary>
        /// These are the bodies for the Put overloads. The compile-time request type picks the
        /// overload, and each body sends only its own fields; GetGemsRequest, for example, sends
        /// credentials and gems.
        /// </summary>
        public class LootBoxRequest
        {
            public List<Credential> credentials;
            public string opened_lootbox_id;
        }

        public class GetGemsRequest
        {
            public List<Credential> credentials;
            public int gems;
        }
        
        public class GetShardsRequest
        {
            public List<Credential> credentials;
            public int shards;
        }
        
        public class UpdateUserRequest
        {
            public List<Credential> credentials;
            public int gems;
            public int shards;
        }
        public static string GetURL()
        {
            return URL;
        }
        
        /// <summary>
        /// Success delivers a Sessions object; Authentication reads the new user and its token from
        /// that object's session.
        /// </summary>
        public static void Post(UsersRequest request, UnityAction<Sessions> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPost(GetURL(), JsonConvert.SerializeObject(request), onSuccess, onFail);
        }
        

        /// <summary>
        /// Sends the serialized request to the user's own path, and the success callback receives a
        /// User.
        /// </summary>
        public static void Put(string userid, UsersRequest request, UnityAction<User> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPut(
                $"{GetURL()}/{userid}/",
                JsonConvert.SerializeObject(request),
                onSuccess,
                onFail);
        }
        
        public static void Put(string userid, LootBoxRequest request, UnityAction<User> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPut(
                $"{GetURL()}/{userid}/",
                JsonConvert.SerializeObject(request),
                onSuccess,
                onFail);
        }
        
        public static void Put(string userid, GetGemsRequest request, UnityAction<User> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPut(
                $"{GetURL()}/{userid}/",
                JsonConvert.SerializeObject(request),
                onSuccess,
                onFail);
        }
        
        public static void Put(string userid, GetShardsRequest request, UnityAction<User> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPut(
                $"{GetURL()}/{userid}/",
                JsonConvert.SerializeObject(request),
                onSuccess,
                onFail);
        }

        
        public static void Put(string userid, UpdateUserRequest request, UnityAction<User> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendPut(
                $"{GetURL()}/{userid}",
                JsonConvert.SerializeObject(request),
                onSuccess,
                onFail);
        }
        
        /// <summary>
        /// Success delivers the Users wrapper, whose user field Authentication.Login caches.
        /// </summary>
        public static void Get(string userid, UnityAction<Users> onSuccess, UnityAction<long, string, string> onFail)
        {
            Singleton<ServerAPI>.Instance.SendGet(
                $"{GetURL()}/{userid}/",
                onSuccess,
                onFail
            );
        }
        
        public static void Delete(string userid, UsersRequest request, UnityAction<User> onSuccess)
        {
            Singleton<ServerAPI>.Instance.SendDelete(
                $"{GetURL()}/{userid}/",
                onSuccess,
                OnFail
            );
        }

        /// <summary>
        /// Only logs a message. The switch gives 400, 401, 403, 404 and 409 their own text, 500 is
        /// set after the switch, and any other code logs the plain "Error".
        /// </summary>
        public static void OnFail(long errorCode, string param, string errorMessage)
        {
            var errorMsg = "Error";
            switch (errorCode)
            {
                case 400:
                    errorMsg = "Invalid/malformatted request";
                    break;
                case 401:
                    errorMsg = "Invalid credentials. This means the returned credentials failed to validate.";
                    break;
                case 403:
                    errorMsg = "Authentication failed, or trying to fetch another User than your own.";
                    break;
                case 404:
                    errorMsg = "User does not exist";
                    break;
                case 409:
                    errorMsg = "Conflict, a user with the given credentials already exist.";
                    break;
            }

            if (errorCode == 500)
            {
                errorMsg = "Problem with JSON";
            }

            Debug.Log(errorMsg);
        }
    }
    
}

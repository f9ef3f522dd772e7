/*
 * Holds the API path prefix and reads the current server address on every access.
 */
using UnityEngine;

public class APIHelper {
    public const string API_BASE = "/api/v1/";

    public static string API_URL {
        get{
            return Singleton<GlobalController>.Instance.GetCurrentServer();
        }
    }
}

/*
 * Logs a response text, or an error on failure; Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class APITester : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    void OnSuccess(string response)
    {
        Debug.Log(response);
    }
    void OnFail()
    {
        Debug.LogError("fail");
    }
}

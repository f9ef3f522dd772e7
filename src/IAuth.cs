using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Sign-in scheme that ServerAPI uses to authorize its requests.
/// </summary>
public interface IAuth
{
    void Init(UnityAction action);

    bool CheckIfLocalUser();

    void SetAuth(ref UnityWebRequest request);
}

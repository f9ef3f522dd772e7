/*
 * Generic base that gives a MonoBehaviour type one shared Instance, found lazily in the scene and
 * then cached. Awake destroys the GameObject of any copy that starts while a different instance is
 * already set.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = FindObjectOfType(typeof(T)) as T;
        }
    }

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;
            }

            return instance;
        }
    }
}

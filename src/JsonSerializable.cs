/*
 * Base for types that write themselves to JSON with Newtonsoft and read back as T; reference loops
 * are skipped during writing instead of throwing.
 */
using Newtonsoft.Json;
using UnityEngine;

public class JsonSerializable<T>
{
    public virtual string Write()
    {
        return JsonConvert.SerializeObject(this, new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });
    }

    public static T Read(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}

/*
 * Newtonsoft converter that writes a Vector2 as an object with number fields x and y and reads
 * that shape back. CanConvert claims only the exact Vector2 type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class Vector2JsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        if (objectType == typeof(Vector2))
        {
            return true;
        }
        return false;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        Vector2 v;
        // Any other value type throws here, even though CanConvert routes only Vector2 to this
        // method.
        if (value is Vector2)
            v = (Vector2)value;
        else
            throw new Exception("Expected Vector2 object value.");

        writer.WriteStartObject();
        writer.WritePropertyName("x");
        writer.WriteValue(v.x);
        writer.WritePropertyName("y");
        writer.WriteValue(v.y);
        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        Vector2 v = new Vector2(0, 0);

        var jt = JToken.Load(reader);
        // A token that is not an object, such as null or an array, yields (0,0) instead of
        // throwing.
        if (jt.Type == JTokenType.Object)
        {
            var jo = (JObject)jt;
            v.x = jo["x"].Value<float>();
            v.y = jo["y"].Value<float>();
        }

        return v;
    }
}

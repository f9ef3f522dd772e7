/*
 * One word of a board: its start position, read through a Vector2 converter, its direction code
 * and its letters.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public class Word : JsonSerializable<Word> {
    [JsonProperty("p")]
    [JsonConverter(typeof(Vector2JsonConverter))]
    public Vector2 position;

    [JsonProperty("d")]
    public int direction;

    [JsonProperty("c")]
    public String[] characters;
}

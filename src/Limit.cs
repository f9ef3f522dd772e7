/*
 * Move and time limits for a board, under JSON keys m and t.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class Limit : JsonSerializable<Limit> {
    [JsonProperty("m")]
    public int move;

    [JsonProperty("t")]
    public int time;
}

/*
 * One letter of a piece, with its offset inside that piece.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class Letter {
    [JsonProperty("c")]
    public String character;

    [JsonProperty("o")]
    public GridPosition offset;
}

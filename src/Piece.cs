/*
 * A piece placed at an origin and made of letters at offsets.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class Piece : JsonSerializable<Piece> {
    [JsonProperty("o")]
    public GridPosition origin;

    [JsonProperty("c")]
    public Letter[] characters;
}

/*
 * Holds one puzzle board as read from JSON under short keys: its topic, level, words, move and
 * time limits, and letter pieces. Boards sort by topic but count as equal by crozzle_id alone.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class CrozzleBoard : JsonSerializable<CrozzleBoard>, IComparable<CrozzleBoard> {
    [JsonProperty("t")]
    public String topic;

    [JsonProperty("t_id")]
    public long topic_id;

    [JsonProperty("lvl_id")]
    public String level_id;

    [JsonProperty("w")]
    public Word[] words;

    [JsonProperty("l")]
    public Limit limits;

    [JsonProperty("p")]
    public Piece[] pieces;

    [JsonProperty("cr_id")]
    public long crozzle_id;

    [JsonProperty("d_lvl")]
    public int display_level;

    [JsonProperty("h_cr")]
    public bool isHardCrozzle;

    public override string ToString() {
        return "CrozzleBoard[topic='" + topic + '\'' +
                " topic_id=" + topic_id +
                " level_id=" + level_id +
                " words=" + words +
                " limits=" + limits +
                " pieces=" + pieces +
                " crozzle_id=" + crozzle_id +
                ']';
    }

    /// <summary>
    /// Orders by topic through string comparison, so two different boards with the same topic
    /// compare as 0 while Equals still tells them apart.
    /// </summary>
    public int CompareTo(CrozzleBoard other) {
        return topic.CompareTo(other.topic);
    }

    public override bool Equals(System.Object obj) {
        //Check for null and compare run-time types.
        if (ReferenceEquals(this, obj)) return true;

        if ((obj == null) || (this.GetType() != obj.GetType())) {
            return false;
        }

        CrozzleBoard crozzleBoard = (CrozzleBoard)obj;
        // Identity is crozzle_id only; GetHashCode hashes the same field, so boards behave
        // consistently as dictionary or set keys.
        return crozzle_id == crozzleBoard.crozzle_id;
    }

    public override int GetHashCode() {
        return crozzle_id.GetHashCode();
    }
}

/*
 * Identifies a level as map, level and sublevel numbers, built from numbers or dash-separated text
 * and printed back in that form. The comparison operators order IDs by map, then level, then
 * sublevel, and AddOne and Add step through sublevels 1 to 3 before moving on to the next level.
 */
using System;
using System.Linq;

[Serializable]
public class LevelID {
    public int map, level, sublevel;

    public LevelID(params int[] parts) {
        if (parts.Length > 0) map = parts[0];
        if (parts.Length > 1) level = parts[1];
        if (parts.Length > 2) sublevel = parts[2];
    }

    public LevelID(String text) {
        if (text == null) return;
        // Splits on dashes and parses each part as an integer: "3-7" gives (3,7,0), and text with
        // fewer than two parts or a non-numeric part throws. Null text leaves all three numbers at
        // 0.
        int[] parts = text.Split('-').Select(int.Parse).ToArray();
        map = parts[0];
        level = parts[1];
        if (parts.Length > 2) sublevel = parts[2];
    }

    public override bool Equals(object obj) {
        if (!(obj is LevelID)) return false;
        if ((obj as LevelID).map != map) return false;
        if ((obj as LevelID).level != level) return false;
        if ((obj as LevelID).sublevel != sublevel) return false;
        return true;
    }

    public LevelID SetMap(int newMap) {
        return new LevelID(newMap, level, sublevel);
    }

    public LevelID SetLevel(int newLevel) {
        return new LevelID(map, newLevel, sublevel);
    }

    public LevelID SetSubLevel(int newSublevel) {
        return new LevelID(map, level, newSublevel);
    }

    /// <summary>
    /// Drops the sublevel and pads to two digits, so (1,2,3) gives "01-02"; MapController uses this
    /// form as the key for one level button.
    /// </summary>
    public string ToStringWithoutSub() {
        string format = "{0}-{1}";

        return string.Format(format, map.ToString("d2"), level.ToString("d2"));
    }

    /// <summary>
    /// Pads each number to two digits: (1,2,3) prints "01-02-03", and a sublevel of 0 leaves out
    /// the third part to give "01-02".
    /// </summary>
    public override string ToString() {
        string format = "{0}-{1}";

        if (sublevel != 0)
            format += "-{2}";

        return string.Format(format, map.ToString("d2"), level.ToString("d2"), sublevel.ToString("d2"));
    }

    public LevelID AddOne() {
        // LevelID is a class, so id is this same object and the call changes this instance.
        // Sublevel 3 wraps to 1 and advances the level, so (1,1,3) becomes (1,2,1); the map never
        // changes.
        LevelID id = this;

        if (id.sublevel < 3)
            id.sublevel++;
        else {
            id.sublevel = 1;
            id.level++;
        }

        return id;
    }

    /// <summary>
    /// Changes this instance in place; Add(4) on (1,1,1) gives (1,2,2). Zero or negative steps
    /// leave it unchanged.
    /// </summary>
    public LevelID Add(int steps) {
        LevelID id = this;   
        for (; steps > 0; steps--)
        {
            if (id.sublevel < 3)
                id.sublevel++;
            else
            {
                id.sublevel = 1;
                id.level++;
            }
        }

        return id;
    }

    /// <summary>
    /// Identical IDs make both &gt; and &lt; return false.
    /// </summary>
    public static bool operator >(LevelID left, LevelID right) {
        return
            (left.map != right.map) ? left.map > right.map :
            (left.level != right.level) ? left.level > right.level :
            (left.sublevel != right.sublevel) ? left.sublevel > right.sublevel : false;
    }

    public static bool operator <(LevelID left, LevelID right) {
        return
            (left.map != right.map) ? left.map < right.map :
            (left.level != right.level) ? left.level < right.level :
            (left.sublevel != right.sublevel) ? left.sublevel < right.sublevel : false;
    }
}

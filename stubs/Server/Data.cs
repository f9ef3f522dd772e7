// Stand-in for the game's server: the puzzle sets and language sheet it serves, read from src/Data at start.
using System.Text;
using System.Text.Json.Nodes;

sealed class Board
{
    public long Id, Tid;
    public int Map, Level;
    public bool Hard, Reroll;
    public string Locale, Json;
}

sealed class Data
{
    public readonly List<Board> Boards = new();
    public readonly List<string[]> Sheet = new();   // row 0: Key, languages...

    public Data(string dir)
    {
        foreach (var loc in Directory.GetDirectories(Path.Combine(dir, "Valvirex")).OrderBy(d => d))
            foreach (var kind in new[] { "Offline", "Reroll" })
            {
                var f = Path.Combine(loc, kind + ".json");
                if (!File.Exists(f)) continue;
                foreach (var n in JsonNode.Parse(File.ReadAllText(f)).AsArray())
                {
                    var lvl = ((string)n["lvl_id"] ?? "0-0").Split('-');
                    Boards.Add(new Board
                    {
                        Id = (long)n["cr_id"], Tid = (long)n["t_id"], Hard = (bool?)n["h_cr"] ?? false,
                        Map = int.Parse(lvl[0]), Level = int.Parse(lvl[1]), Reroll = kind == "Reroll",
                        Locale = Path.GetFileName(loc), Json = n.ToJsonString(Api.O),
                    });
                }
            }
        var csv = Path.Combine(dir, "Languages.csv");
        if (File.Exists(csv)) Sheet.AddRange(ReadCsv(File.ReadAllText(csv)));
    }

    static IEnumerable<string[]> ReadCsv(string text)
    {
        var row = new List<string>(); var cell = new StringBuilder(); bool q = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (q)
            {
                if (c != '"') cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else q = false;
            }
            else if (c == '"') q = true;
            else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString()); cell.Clear();
                if (row.Count > 1 || row[0] != "") yield return row.ToArray();
                row = new List<string>();
            }
            else cell.Append(c);
        }
        if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); yield return row.ToArray(); }
    }

    /// <summary>Sheet column for a locale: en_GB / en-GB, sv_SE / sv-SE, pl / pl_PL; -1 if none.</summary>
    public int Column(string locale)
    {
        if (Sheet.Count == 0 || locale == null) return -1;
        var l = locale.Replace('_', '-').ToLowerInvariant();
        for (int i = 1; i < Sheet[0].Length; i++)
        {
            var h = Sheet[0][i]; int a = h.LastIndexOf('['), b = h.LastIndexOf(']');
            if (a < 0 || b < a) continue;
            var code = h.Substring(a + 1, b - a - 1).ToLowerInvariant();
            if (code == l || code == l.Split('-')[0] || code.Split('-')[0] == l) return i;
        }
        return -1;
    }
}

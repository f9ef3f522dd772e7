// Stand-in for I2 Localization (I2.Loc): languages and terms come from the game's language sheet
// (Data/Languages.csv, header "Key,<Language> [<code>],..."); the current language is kept in
// PlayerPrefs "I2 Language", as I2 keeps it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<(string Name, string Code)> languages;
        static Dictionary<string, string[]> terms;

        static void Load()
        {
            if (languages != null) return;
            var lines = ParseCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Languages.csv")));
            languages = lines[0].Skip(1).Select(h =>
            {
                int open = h.LastIndexOf('[');
                return (h.Substring(0, open).Trim(), h.Substring(open + 1).TrimEnd(']', ' '));
            }).ToList();
            terms = lines.Skip(1).Where(l => l.Count > 1).ToDictionary(l => l[0], l => l.Skip(1).ToArray());
        }

        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
            return rows.Where(r => r.Count > 1 || r[0].Length > 0).ToList();
        }

        public static List<string> GetAllLanguages() { Load(); return languages.Select(l => l.Name).ToList(); }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                var saved = PlayerPrefs.GetString("I2 Language", "");
                // With nothing or an unknown name saved, the sheet's first language is used here,
                // whereas I2 picks the device's language at startup when the sheet has it.
                return languages.Any(l => l.Name == saved) ? saved : languages[0].Name;
            }
            set
            {
                Load();
                if (languages.Any(l => l.Name == value)) PlayerPrefs.SetString("I2 Language", value);
            }
        }

        public static string CurrentLanguageCode { get { var name = CurrentLanguage; return languages.First(l => l.Name == name).Code; } }

        /// <summary>The term in the current language; null for an unknown term, as I2 gives.</summary>
        public static string GetTermTranslation(string term)
        {
            var name = CurrentLanguage;
            int index = languages.FindIndex(l => l.Name == name);
            return term != null && terms.TryGetValue(term, out var values) && index < values.Length ? values[index] : null;
        }
    }

    /// <summary>Sets the text beside it to its term's translation.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        public void SetTerm(string primary)
        {
            Term = primary;
            OnLocalize();
        }

        void OnEnable() => OnLocalize();

        /// <summary>
        /// Only a UnityEngine.UI.Text on this object is set in this stub, whereas I2's Localize
        /// also drives other targets, such as images.
        /// </summary>
        public void OnLocalize()
        {
            var text = GetComponent<UnityEngine.UI.Text>();
            var translation = LocalizationManager.GetTermTranslation(Term);
            if (text != null && translation != null) text.text = translation;
        }
    }
}

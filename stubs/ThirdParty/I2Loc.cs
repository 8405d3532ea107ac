// Stands in for I2 Localization's LocalizationManager: terms come from Application.dataPath/localization.csv.
// Format: CSV (quoted fields may hold commas, "" and newlines); header "Key,English|en,Russian|ru,..." (SystemLanguage name|code per column); one term a row; an empty cell is no translation.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> names, codes;
        static Dictionary<string, List<string>> terms;
        static int current;

        public static string CurrentLanguage
        {
            get { Load(); return current < names.Count ? names[current] : null; }
            set { Load(); if (names.IndexOf(value) >= 0) current = names.IndexOf(value); }
        }

        public static string CurrentLanguageCode
        {
            get { Load(); return current < codes.Count ? codes[current] : null; }
            // Only the language index changes here; I2 Localization also relocalizes every
            // Localize component when the language changes.
            set { Load(); if (codes.IndexOf(value) >= 0) current = codes.IndexOf(value); }
        }

        /// <summary>
        /// The RTL arguments are ignored here, while I2 Localization reshapes right-to-left text
        /// when FixForRTL is set.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            Load();
            if (Term == null || !terms.TryGetValue(Term, out var row) || current + 1 >= row.Count || row[current + 1] == "")
                return null;
            return row[current + 1];
        }

        static void Load()
        {
            if (terms != null) return;
            names = new List<string>(); codes = new List<string>(); terms = new Dictionary<string, List<string>>();
            string path = Application.dataPath + "/localization.csv";
            if (!File.Exists(path)) return;
            var rows = ParseCsv(File.ReadAllText(path));
            for (int i = 1; rows.Count > 0 && i < rows[0].Count; i++)
            {
                var cell = rows[0][i].Split('|');
                names.Add(cell[0].Trim());
                codes.Add(cell.Length > 1 ? cell[1].Trim() : "");
            }
            for (int r = 1; r < rows.Count; r++)
                if (rows[r][0] != "") terms[rows[r][0]] = rows[r];
        }

        static List<List<string>> ParseCsv(string s)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < s.Length && s[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
            return rows;
        }
    }
}

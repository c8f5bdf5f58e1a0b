// Stand-in for NGUI's Localization (Tasharen), with the project's extra globalLanguage field.
// Texts come from Resources/Localization.csv beside the running assembly (header "KEY,English,Spanish";
// quoted fields may hold commas, line breaks and "" escapes; a literal \n becomes a line break).
// language picks the column by name and is kept in PlayerPrefs "Language", as NGUI does; until set it is
// read from there, default English. A name without a column is kept but the previous column stays in use.
// Get returns the key when the current column has no text for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
    public static string globalLanguage = "English";

    private static List<string> sLanguages;
    private static Dictionary<string, string[]> sTexts;
    private static string sLanguage;
    private static int sColumn;

    public static string language
    {
        get
        {
            Load();
            return sLanguage;
        }
        set
        {
            Load();
            sLanguage = value;
            int column = sLanguages.IndexOf(value ?? "");
            if (column >= 0)
            {
                sColumn = column;
                PlayerPrefs.SetString("Language", value);
            }
            else
            {
                Debug.LogWarning("Localization: no texts for language " + value);
            }
        }
    }

    public static string Get(string key)
    {
        Load();
        string[] texts;
        if (key != null && sTexts.TryGetValue(key, out texts) && sColumn < texts.Length && texts[sColumn].Length > 0)
            return texts[sColumn];
        return key;
    }

    // For StandIn.Reset: forget the chosen language, so it is read from PlayerPrefs again.
    internal static void StandInReset()
    {
        sLanguage = null;
        sColumn = 0;
    }

    private static void Load()
    {
        if (sTexts == null)
        {
            sTexts = new Dictionary<string, string[]>();
            sLanguages = new List<string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
            if (File.Exists(path))
                Parse(File.ReadAllText(path));
            else
                Debug.LogWarning("Localization: " + path + " not found");
        }
        if (sLanguage == null)
        {
            sLanguage = PlayerPrefs.GetString("Language", "English");
            sColumn = Math.Max(0, sLanguages.IndexOf(sLanguage));
        }
    }

    private static void Parse(string csv)
    {
        List<List<string>> rows = ReadRows(csv);
        if (rows.Count == 0)
            return;
        for (int i = 1; i < rows[0].Count; ++i)
            sLanguages.Add(rows[0][i].Trim());
        for (int r = 1; r < rows.Count; ++r)
        {
            List<string> row = rows[r];
            if (row.Count < 2 || row[0].Length == 0)
                continue;
            string[] texts = new string[row.Count - 1];
            for (int i = 1; i < row.Count; ++i)
                texts[i - 1] = row[i].Replace("\\n", "\n");
            sTexts[row[0]] = texts;
        }
    }

    // Records of fields; a line break inside quotes stays in the field, blank lines are skipped.
    private static List<List<string>> ReadRows(string csv)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= csv.Length; ++i)
        {
            char c = i < csv.Length ? csv[i] : '\n';
            quoted &= i < csv.Length;
            if (quoted && c == '"' && i + 1 < csv.Length && csv[i + 1] == '"')
                field.Append(csv[++i]);
            else if (c == '"')
                quoted = !quoted;
            else if (quoted || (c != ',' && c != '\n' && c != '\r'))
                field.Append(c);
            else if (c != '\r')
            {
                row.Add(field.ToString());
                field.Length = 0;
                if (c == '\n')
                {
                    if (row.Count > 1 || row[0].Length > 0)
                        rows.Add(row);
                    row = new List<string>();
                }
            }
        }
        return rows;
    }
}

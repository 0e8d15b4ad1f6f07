using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    const string TABLE = "Localization";

    public static string language = "English";

    static string[] m_languages;
    static Dictionary<string, string[]> m_table;

    public static string Get(string key)
    {
        if (m_table == null)
        {
            Load();
        }

        string[] values;
        if (!m_table.TryGetValue(key, out values))
        {
            return key;
        }

        int column = System.Array.IndexOf(m_languages, language);
        if (column < 1 || column >= values.Length || string.IsNullOrEmpty(values[column]))
        {
            column = 1;
        }
        return column < values.Length ? values[column] : key;
    }

    static void Load()
    {
        m_table = new Dictionary<string, string[]>();
        m_languages = new string[0];

        TextAsset asset = Resources.Load<TextAsset>(TABLE);
        if (asset == null)
        {
            return;
        }

        string[] rows = asset.text.Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);
        m_languages = CSVReader.SplitCsvLine(rows[0]);
        for (int i = 1; i < rows.Length; i++)
        {
            string[] columns = CSVReader.SplitCsvLine(rows[i]);
            m_table[columns[0]] = columns;
        }
    }
}

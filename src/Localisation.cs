using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks English UI text up in Resources/Localisation: tab-separated, first line the language
/// names in Lang order, then one row per string with the English text in the first column.
/// </summary>
public static class Localisation
{
    /// <summary>
    /// Stored in PlayerPrefs as an int, so English must stay 0 (the default).
    /// </summary>
    public enum Lang
    {
        English,
        Arabic,
        Chinese,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portugese,
        Russian,
        Spanish,
        Thai,
        TradititionalChinese
    }

    static Dictionary<string, string[]> table;

    /// <summary>
    /// The text in GameManager.Language, or the English text where the table has no row or an
    /// empty cell for it.
    /// </summary>
    public static string GetLocalisedString(string english)
    {
        if (table == null)
        {
            TextAsset asset = Resources.Load<TextAsset>("Localisation");

            if (asset == null)
            {
                return english;
            }

            table = new Dictionary<string, string[]>();
            string[] lines = asset.text.Split('\n');

            // The first line only names the columns.
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].TrimEnd('\r').Split('\t');
                table[cells[0]] = cells;
            }
        }

        string[] row;
        int column = (int)GameManager.Language;

        if (table.TryGetValue(english, out row) && column < row.Length && row[column] != string.Empty)
        {
            return row[column];
        }

        return english;
    }
}

/*
 * Provides nickname text by ID from Config/Nickname.csv, in the language currently set on
 * LocalizationCfg.
 */
using System.Collections.Generic;
using Base;

public static class NicknameCfg
{
    public enum Key
    {
        ID,
        English,
        Simplified_Chinese,
        Traditional_Chinese
    }

    static string ConfigFile = "Config/Nickname.csv";
    static List<List<string>> _content;

    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    /// <summary>
    /// Returns IDs in row order from row 2. int.Parse throws on a non-numeric ID cell.
    /// </summary>
    public static List<int> GetIDs()
    {
        List<int> ids = new List<int>();
        for (int i = 2; i < _content.Count; i++)
        {
            int id = int.Parse(_content[i][(int)Key.ID]);
            ids.Add(id);
        }

        return ids;
    }

    public static string GetContent(int id)
    {
        string content = string.Empty;
        for (int i = 0; i < _content.Count; i++)
        {
            int curRowID;
            int.TryParse(_content[i][(int)Key.ID], out curRowID);
            if (id == curRowID)
            {
                // The column index comes from LocalizationCfg.CurrentLanguage, so this file's
                // language columns must follow that enum's order. The scan starts at row 0, and a
                // missing ID yields an empty string.
                content = _content[i][(int)LocalizationCfg.CurrentLanguage];
                break;
            }
        }

        return content;
    }
}

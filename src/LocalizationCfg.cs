/*
 * Looks up localized text by ID in Config/Localization.csv. The column comes from the static
 * CurrentLanguage, which LocalData.RefreshLanguage updates; the enum value is the column index.
 */
using System.Collections.Generic;
using Base;

public static class LocalizationCfg
{
    public enum Key
    {
        ID,
        English,
        Simplified_Chinese,
        Traditional_Chinese
    }

    public static Key CurrentLanguage = Key.English;

    static string ConfigFile = "Config/Localization.csv";
    static List<List<string>> _content;

    public static void Init()
    {
		_content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    /// <summary>
    /// Unlike the other tables, this scan starts at row 0. A missing ID gives an empty string.
    /// </summary>
    public static string GetContent(int id)
    {
        string content = string.Empty;
        for (int i = 0; i < _content.Count; i++)
        {
            int curRowID;
            int.TryParse(_content[i][(int)Key.ID], out curRowID);
            if (id == curRowID)
            {
                content = _content[i][(int)CurrentLanguage];
                break;
            }
        }

        return content;
    }
}

/*
 * Reads Config/DailyReward.csv from the app data script path and looks up reward rows by ID. Init
 * must run before GetIDs or GetCfg.
 */
using System.Collections;
using System.Collections.Generic;
using Base;

public static class DailyRewardCfg
{
    public enum Key
    {
        ID,
        RewardType,
        RewardCount
    }

    static string ConfigFile = "Config/DailyReward.csv";
    static List<List<string>> _content;

    public static void Init()
    {
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    /// <summary>
    /// Returns IDs in row order from row 2 on. int.Parse throws on a non-numeric ID cell.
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

    /// <summary>
    /// Yields an empty dictionary when the ID is absent. Otherwise it holds ID, RewardType and
    /// RewardCount as ints, and each parse throws on a malformed cell. During the search, an
    /// unparsable ID cell reads as 0.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int id)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();
        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            int curRowID;
            int.TryParse(_content[i][(int)Key.ID], out curRowID);
            if (id == curRowID)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            cfg[(int)Key.ID] = int.Parse(_content[index][(int)Key.ID]);
            cfg[(int)Key.RewardType] = int.Parse(_content[index][(int)Key.RewardType]);
            cfg[(int)Key.RewardCount] = int.Parse(_content[index][(int)Key.RewardCount]);
        }

        return cfg;
    }
}

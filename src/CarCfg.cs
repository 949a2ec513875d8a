/*
 * Loads the car table from Config/Car.csv and turns its rows into typed settings for the rest of
 * the game. Init must run first. It caches the raw rows and the configs of the first and last data
 * rows, and GetRating uses those two as the bounds of its scale. GetCfg finds a row by asset ID
 * with a linear search and parses each column into an int, a string or a list. The player setting
 * and rating helpers all build on GetCfg and cast its boxed values back to their list types.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;

public static class CarCfg
{
    /// <summary>
    /// Member order is the column order in the CSV. Each member cast to int is both the column
    /// index read and the key in the dictionaries GetCfg returns, so inserting or reordering
    /// members shifts every column read.
    /// </summary>
    public enum Key 
    {
        AssetID,
        AssetName,
        Desc,
        UnlockPlayerLevel,
        UnlockCurrencyType,
        UnlockCurrencyCount,
        BuyCurrencyType,
        BuyCurrencyCount,
        PaintColor,
        PaintColor_CurrencyType,
        PaintColor_CurrencyCount,
        Count,
        Count_CurrencyType,
        Count_CurrencyCount,
        TopSpeed,
        TopSpeed_CurrencyType,
        TopSpeed_CurrencyCount
    }

    public static float AttributeLimit_Count = 200;
    public static float AttributeLimit_TopSpeed = 300;

    static string ConfigFile = "Config/Car.csv";
    static IDictionary<int, object> _firstCarCfg;
    static IDictionary<int, object> _lastCarCfg;

    /// <summary>
    /// Raw cells, indexed as _content[row][column]. Every data loop here starts at row 2 and skips
    /// rows 0 and 1.
    /// </summary>
    static List<List<string>> _content;

    public static void Init()
    {
        _content = CSVHelper.ReadCSVCache(ConfigFile);

        // First and last come from CSV row order, not from the smallest and largest ID, so the
        // rating scale depends on how rows are sorted in the file. If there are no data rows,
        // indexing assetIDs[0] throws.
        List<int> assetIDs = GetAssetIDs();
        _firstCarCfg = GetCfg(assetIDs[0]);
        _lastCarCfg = GetCfg(assetIDs[assetIDs.Count - 1]);
    }

    /// <summary>
    /// Returns an empty dictionary, never null, when no row has the ID, and callers detect that
    /// with Count == 0. Only the first matching row is used.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int assetID)
    {
        IDictionary<int, object> cfg = new Dictionary<int, object>();
        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            int curRowCarID;
            // TryParse leaves curRowCarID at 0 when a cell does not parse, so such a row matches
            // asset ID 0.
            int.TryParse(_content[i][(int)CarCfg.Key.AssetID], out curRowCarID);
            if (assetID == curRowCarID)
            {
                index = i;
                break;
            }
        }
        if (index >= 0)
        {
            // The scalar columns use int.Parse, which throws on a malformed cell, unlike the
            // tolerant ID search above.
            cfg[(int)Key.AssetID] = int.Parse(_content[index][(int)Key.AssetID]);
            cfg[(int)Key.AssetName] = _content[index][(int)Key.AssetName];
            cfg[(int)Key.Desc] = _content[index][(int)Key.Desc];
            cfg[(int)Key.UnlockPlayerLevel] = int.Parse(_content[index][(int)Key.UnlockPlayerLevel]);
            cfg[(int)Key.UnlockCurrencyType] = int.Parse(_content[index][(int)Key.UnlockCurrencyType]);
            cfg[(int)Key.UnlockCurrencyCount] = int.Parse(_content[index][(int)Key.UnlockCurrencyCount]);
            cfg[(int)Key.BuyCurrencyType] = int.Parse(_content[index][(int)Key.BuyCurrencyType]);
            cfg[(int)Key.BuyCurrencyCount] = int.Parse(_content[index][(int)Key.BuyCurrencyCount]);

            // Paint colours are '|'-separated "r-g-b" triples in the range 0 to 255. They are
            // scaled to Unity's 0 to 1 range with alpha 1, so "255-0-0|0-51-255" yields (1,0,0,1)
            // and (0,0.2,1,1). Empty segments, such as the one after a trailing '|', are skipped.
            string[] colorStrs = _content[index][(int)Key.PaintColor].Split('|');
			List<Color> paintColors = new List<Color>();
            for (int i = 0; i < colorStrs.Length; i++)
            {
                if(!string.IsNullOrEmpty(colorStrs[i]))
                {
                    string[] colors = colorStrs[i].Split('-');
                    paintColors.Add(new Color(int.Parse(colors[0]) / 255f, int.Parse(colors[1]) / 255f, int.Parse(colors[2]) / 255f, 1));
                }
            }
            cfg[(int)Key.PaintColor] = paintColors;

            cfg[(int)Key.PaintColor_CurrencyType] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyType]);
            cfg[(int)Key.PaintColor_CurrencyCount] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyCount]);

            // The per-level lists below share one format: values separated by '|', with empty
            // segments dropped, so "100|150|" gives [100, 150]. GetPlayerSetting and GetRating
            // index the Count and TopSpeed lists with the archive's level indices.
            List<int> counts = new List<int>();
            string countStr = _content[index][(int)Key.Count];
            string[] countStrs = countStr.Split('|');
            for (int i = 0; i < countStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(countStrs[i]))
                {
                    counts.Add(int.Parse(countStrs[i]));
                }
            }
            cfg[(int)Key.Count] = counts;


            List<int> countCurrencyTypes = new List<int>();
            string countCurrencyTypeStr = _content[index][(int)Key.Count_CurrencyType];
            string[] countCurrencyTypeStrs = countCurrencyTypeStr.Split('|');
            for (int i = 0; i < countCurrencyTypeStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(countCurrencyTypeStrs[i]))
                {
                    countCurrencyTypes.Add(int.Parse(countCurrencyTypeStrs[i]));
                }
            }
            cfg[(int)Key.Count_CurrencyType] = countCurrencyTypes;


            List<int> countCurrencyCounts = new List<int>();
            string countCurrencyCountStr = _content[index][(int)Key.Count_CurrencyCount];
            string[] countCurrencyCountStrs = countCurrencyCountStr.Split('|');
            for (int i = 0; i < countCurrencyCountStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(countCurrencyCountStrs[i]))
                {
                    countCurrencyCounts.Add(int.Parse(countCurrencyCountStrs[i]));
                }
            }
            cfg[(int)Key.Count_CurrencyCount] = countCurrencyCounts;


            // Top speeds are parsed as float, so readers must cast this entry to List<float>, not
            // List<int>.
            List<float> topSpeeds = new List<float>();
            string topSpeedStr = _content[index][(int)Key.TopSpeed];
            string[] topSpeedStrs = topSpeedStr.Split('|');
            for (int i = 0; i < topSpeedStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(topSpeedStrs[i]))
                {
                    topSpeeds.Add(float.Parse(topSpeedStrs[i]));
                }
            }
            cfg[(int)Key.TopSpeed] = topSpeeds;


            List<int> topSpeedCurrencyTypes = new List<int>();
            string topSpeedCurrencyTypeStr = _content[index][(int)Key.TopSpeed_CurrencyType];
            string[] topSpeedCurrencyTypeStrs = topSpeedCurrencyTypeStr.Split('|');
            for (int i = 0; i < topSpeedCurrencyTypeStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(topSpeedCurrencyTypeStrs[i]))
                {
                    topSpeedCurrencyTypes.Add(int.Parse(topSpeedCurrencyTypeStrs[i]));
                }
            }
            cfg[(int)Key.TopSpeed_CurrencyType] = topSpeedCurrencyTypes;


            List<int> topSpeedCurrencyCounts = new List<int>();
            string topSpeedCurrencyCountStr = _content[index][(int)Key.TopSpeed_CurrencyCount];
            string[] topSpeedCurrencyCountStrs = topSpeedCurrencyCountStr.Split('|');
            for (int i = 0; i < topSpeedCurrencyCountStrs.Length; i++)
            {
                if (!string.IsNullOrEmpty(topSpeedCurrencyCountStrs[i]))
                {
                    topSpeedCurrencyCounts.Add(int.Parse(topSpeedCurrencyCountStrs[i]));
                }
            }
            cfg[(int)Key.TopSpeed_CurrencyCount] = topSpeedCurrencyCounts;
        }
        
        
        return cfg;
    }

    /// <summary>
    /// Lists IDs in row order. int.Parse throws if any data row's ID cell is not an integer.
    /// </summary>
    public static List<int> GetAssetIDs()
    {
        List<int> ids = new List<int>();
        for (int i = 2; i < _content.Count; i++)
        {
            int id = int.Parse(_content[i][(int)CarCfg.Key.AssetID]);
            ids.Add(id);
        }

        return ids;
    }

    /// <summary>
    /// Combines the config row with the saved archive's colour choice and upgrade levels.
    /// </summary>
    public static CharacterSetting GetPlayerSetting(CarArchive carArchive)
    {
        IDictionary<int, object> cfg = GetCfg(carArchive.AssetID);
        if (cfg == null || cfg.Count == 0)
        {
            Debug.LogError("[GameState:GetUsersetting] Can't get carCfg from CarCfg ! (carName : " + carArchive.AssetID + ")");
            return null;
        }
        else
        {
            CharacterSetting setting = new CharacterSetting();
            setting.AssetName = "Character/Player/" + cfg[(int)CarCfg.Key.AssetName];

            List<Color> paintColors = cfg[(int)Key.PaintColor] as List<Color>;
            // When all three saved components are zero, the car is treated as having no custom
            // colour and the palette entry at PaintColorIndex is used. As a result, a custom pure
            // black cannot be told apart from a palette choice.
            if (carArchive.PaintColor_r == 0 && carArchive.PaintColor_g == 0 && carArchive.PaintColor_b == 0)
            {
                setting.PaintColor = paintColors[carArchive.PaintColorIndex];
            }
            else
            {
                setting.PaintColor = new Color(carArchive.PaintColor_r, carArchive.PaintColor_g, carArchive.PaintColor_b, 1);
            }

            List<float> topSpeeds = cfg[(int)Key.TopSpeed] as List<float>;
            // An index past the end clamps to the last entry. With three speeds and TopSpeedIndex
            // 5, topSpeeds[2] is used.
            if (topSpeeds.Count - 1 < carArchive.TopSpeedIndex)
            {
                setting.Attribute.TopSpeed = topSpeeds[topSpeeds.Count - 1];
            }
            else
            {
                setting.Attribute.TopSpeed = topSpeeds[carArchive.TopSpeedIndex];
            }

            // Count uses the same clamp to its last entry.
            List<int> counts = cfg[(int)Key.Count] as List<int>;
            if (counts.Count - 1 < carArchive.CountIndex)
            {
                setting.Attribute.Count = counts[counts.Count - 1];
            }
            else 
            {
                setting.Attribute.Count = counts[carArchive.CountIndex];
            }

            return setting;
        }
    }

    /// <summary>
    /// Default setting for an asset ID with no save: the first palette colour and the first top
    /// speed. Attribute.Count is left as CharacterSetting initialises it.
    /// </summary>
    public static CharacterSetting GetPlayerSetting(int assetID)
    {
        IDictionary<int, object> cfg = GetCfg(assetID);
        if (cfg == null || cfg.Count == 0)
        {
            Debug.LogError("[GameState:GetUsersetting] Can't get carCfg from CarCfg ! (carName : " + assetID + ")");
            return null;
        }
        else
        {
            CharacterSetting setting = new CharacterSetting();
            setting.AssetName = "Character/Player/" + cfg[(int)CarCfg.Key.AssetName];

            List<Color> paintColors = cfg[(int)Key.PaintColor] as List<Color>;
            setting.PaintColor = paintColors[0];

            List<float> topSpeeds = cfg[(int)Key.TopSpeed] as List<float>;
            setting.Attribute.TopSpeed = topSpeeds[0];

            return setting;
        }
    }

    /// <summary>
    /// NPCs need no CSV row. The asset path is built from the name, the speed comes from
    /// GlobalSetting.NPCTopSpeed, and the paint is white.
    /// </summary>
    public static CharacterSetting GetNPCSetting(string assetName)
    {
        CharacterSetting setting = new CharacterSetting();
        setting.AssetName = "Character/NPC/" + assetName;
        setting.Attribute.TopSpeed = GlobalSetting.NPCTopSpeed;
        setting.PaintColor = Color.white;
        setting.ControlType = CharacterSetting.CharacterControlType.NPC;
        return setting;
    }

    /// <summary>
    /// Places the car's current count and top speed between the first row's lowest and the last
    /// row's highest values, then maps the result onto a scale that starts at 1. It returns 1, the
    /// bottom of that scale, when the car has no config.
    /// </summary>
    public static float GetRating(CarArchive carArchive)
    {
        IDictionary<int, object> cfg = GetCfg(carArchive.AssetID);
        if (cfg == null || cfg.Count == 0)
        {   
            Debug.LogErrorFormat("[CarCfg:GetRating] Can't get carCfg from CarCfg ! (carAssetID : {0})", carArchive.AssetID);
            return 1;
        }
        else
        {
            List<int> counts = cfg[(int)CarCfg.Key.Count] as List<int>;
            int carCount = counts[Mathf.Min(carArchive.CountIndex, counts.Count - 1)];
            // Normalised position: with the first car's first count 10, the last car's last count
            // 110 and carCount 60, countRating is (60 - 10) / 100 = 0.5. The cast makes this a
            // float division.
            float countRating = (float)(carCount - (_firstCarCfg[(int)Key.Count] as List<int>)[0]) / ((_lastCarCfg[(int)Key.Count] as List<int>)[(_lastCarCfg[(int)Key.Count] as List<int>).Count - 1] - (_firstCarCfg[(int)Key.Count] as List<int>)[0]);

            List<float> topSpeeds = cfg[(int)CarCfg.Key.TopSpeed] as List<float>;
            float carTopSpeed = topSpeeds[Mathf.Min(carArchive.TopSpeedIndex, topSpeeds.Count - 1)];
            float topSpeedRating = (carTopSpeed - (_firstCarCfg[(int)Key.TopSpeed] as List<float>)[0]) / ((_lastCarCfg[(int)Key.TopSpeed] as List<float>)[(_lastCarCfg[(int)Key.TopSpeed] as List<float>).Count - 1] - (_firstCarCfg[(int)Key.TopSpeed] as List<float>)[0]);

            // The two top-speed terms add up to a weight of 0.5, matching the count's. Ratings of
            // 0.5 and 1 give 0.25 + 0.3 + 0.2 = 0.75, then 1 + 0.75 * 5 = 4.75. Ratings of 0 and 1
            // map to 1 and 6.
            float rating = countRating * 0.5f + topSpeedRating * 0.3f + topSpeedRating * 0.2f;
            rating = 1 + rating * 5;

            return rating;
        }
    }
}
